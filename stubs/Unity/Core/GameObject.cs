// Stand-in for the Unity engine (UnityEngine.GameObject): plain, enough for the project's code to run.
// A new GameObject joins the scene being built or the active scene; an asset (prefab) belongs to no scene and gets no messages.
using System;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        internal int m_Layer;
        // The scene of a root object; null for an asset. Children belong to the scene of their root.
        internal Engine.SceneData m_Scene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Engine.Attach(this, rect ? new RectTransform() : new Transform());
            m_Scene = Engine.NewObjectScene;
            Engine.AddGameObject(this);
            foreach (var type in components)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform))
                    AddComponent(type);
            }
        }

        // A bare object for clones and assets: not in any scene.
        internal GameObject(string name, Transform transform)
        {
            m_Name = name;
            Engine.Attach(this, transform);
            Engine.AddGameObject(this);
        }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored here, unlike Unity, which accepts only layers 0 to 31 and reports
            // an error for others.
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored here, unlike Unity, which throws when the tag is not defined in
            // the project's tag list.
            set { m_Tag = value; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf)
                    return false;
                var parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            var before = Engine.LiveSet(this);
            m_ActiveSelf = value;
            Engine.LiveChanged(this, before);
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (var component in m_Components)
            {
                if (component is T)
                    return (T)(object)component;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in m_Components)
            {
                if (type.IsInstanceOfType(component))
                    return component;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var component in m_Components)
            {
                if (component is T)
                    found.Add((T)(object)component);
            }
            return found.ToArray();
        }

        // Depth first from this object; inactive objects only when asked.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            foreach (var go in Engine.Hierarchy(this))
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                foreach (var component in go.m_Components)
                {
                    if (component is T)
                        found.Add((T)(object)component);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                var component = t.gameObject.GetComponent<T>();
                if (component != null)
                    return component;
            }
            return default(T);
        }

        // To every MonoBehaviour of the object (an error is logged when none has the method, as Unity's default).
        public void SendMessage(string methodName)
        {
            Engine.SendMessage(new[] { this }, methodName);
        }

        public void SendMessageUpwards(string methodName)
        {
            var targets = new List<GameObject>();
            for (var t = transform; t != null; t = t.parent)
                targets.Add(t.gameObject);
            Engine.SendMessage(targets, methodName);
        }

        public void BroadcastMessage(string methodName)
        {
            Engine.SendMessage(Engine.Hierarchy(this), methodName);
        }

        // Active objects of the loaded scenes with this tag.
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, unlike Unity, which
            // throws.
            var found = new List<GameObject>();
            foreach (var o in Engine.FindObjects(typeof(GameObject)))
            {
                var go = (GameObject)o;
                if (go.m_Tag == tag)
                    found.Add(go);
            }
            return found.ToArray();
        }
    }
}
