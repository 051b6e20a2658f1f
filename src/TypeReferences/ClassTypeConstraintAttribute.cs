/*
 * Provides field attributes that decide whether a type is acceptable. The abstract base rejects
 * abstract types unless AllowAbstract is set, and each subclass narrows that check by a base class
 * or an interface. Both subclasses call the base check first, so the abstract rule applies to
 * every constraint.
 */
using System;
using UnityEngine;

namespace TypeReferences
{
	#region Contraints
	
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class ClassExtendsAttribute : ClassTypeConstraintAttribute
	{
		public Type BaseType { get; private set; }

		public ClassExtendsAttribute () { }

		public ClassExtendsAttribute (Type baseType) { BaseType = baseType; }

		public override bool IsConstraintSatisfied (Type type)
		{
			// Requires the type to derive from or implement BaseType, excluding BaseType itself;
			// with BaseType Animal, Dog passes and Animal fails.
			return base.IsConstraintSatisfied(type) && BaseType.IsAssignableFrom(type) && (type != BaseType);
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class ClassImplementsAttribute : ClassTypeConstraintAttribute
	{
		public Type InterfaceType { get; private set; }

		public ClassImplementsAttribute () { }

		public ClassImplementsAttribute (Type interfaceType) { InterfaceType = interfaceType; }

		public override bool IsConstraintSatisfied (Type type)
		{
			if (base.IsConstraintSatisfied(type))
			{
				// GetInterfaces includes interfaces inherited from base types, but the match uses
				// exact equality, so a closed generic such as IList<int> never equals an open
				// IList<> definition.
				var interfaceTypes = type.GetInterfaces();

				foreach (var currInterface in interfaceTypes)
				{
					if (currInterface == InterfaceType)
						return true;
				}
			}
			return false;
		}
	}

	#endregion
	public abstract class ClassTypeConstraintAttribute : PropertyAttribute
    {
        public ClassGrouping Grouping
        {
            get
            {
                return _grouping;
            }
            set
            {
                _grouping = value;
            }
        }

        public bool AllowAbstract
        {
            get
            {
                return _allowAbstract;
            }

            set
            {
                _allowAbstract = value;
            }
        }

        private bool _allowAbstract = false;
        private ClassGrouping _grouping = ClassGrouping.ByNamespaceFlat;

        public virtual bool IsConstraintSatisfied (Type type)
		{
			return AllowAbstract || !type.IsAbstract;
		}
	}
	
}
