// Stand-in for the TypeReferences library (TypeReferences.ClassGrouping): the rest of it is in
// src/TypeReferences/ClassTypeConstraintAttribute.cs.
namespace TypeReferences
{
    public enum ClassGrouping
    {
        ByNamespaceFlat,
    }
}
