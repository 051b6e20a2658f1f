// Stand-in for the Unity engine (UnityEngine.Object, HideFlags): plain, enough for the project's code to run.
// A destroyed object compares equal to null and is false, as in Unity.
using System;
using UnityHost;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        static int lastInstanceID;

        readonly int m_InstanceID;
        internal string m_Name = "";
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceID = ++lastInstanceID;
        }

        // A component answers with the name of its GameObject.
        public string name
        {
            get
            {
                var component = this as Component;
                return component != null && component.m_GameObject != null ? component.m_GameObject.m_Name : m_Name;
            }
            set
            {
                var component = this as Component;
                if (component != null && component.m_GameObject != null)
                    component.m_GameObject.m_Name = value;
                else
                    m_Name = value;
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (other != null && o == null)
                return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        // The clone of a GameObject (or of a component's GameObject) is a deep copy of its hierarchy: see Engine.Clone.
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Engine.Instantiate(original, parent, true, position, rotation);
        }

        // At the end of the frame (or t seconds of game time later).
        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Engine.DontDestroyOnLoad(target);
        }

        // Over the active GameObjects of the loaded scenes (assets and inactive objects are not found).
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var found in Engine.FindObjects(typeof(T)))
                return (T)found;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = Engine.FindObjects(typeof(T));
            var result = new T[found.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = (T)found[i];
            return result;
        }
    }
}
