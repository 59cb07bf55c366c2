// Stands in for Unity's engine: GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_assetRoot;
        internal int m_layer;
        internal string m_tag = "Untagged";

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) < 0)
        {
            if (m_transform == null)
            {
                Attach(new RectTransform());
            }
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool withTransform)
        {
            m_name = name;
            Lifecycle.s_objects.Add(this);
            if (withTransform)
            {
                Attach(new Transform());
            }
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is Transform)
            {
                m_transform = (Transform)c;
            }
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal bool IsAsset
        {
            get
            {
                Transform t = m_transform;
                while (t.m_parent != null)
                {
                    t = t.m_parent;
                }
                return t.m_gameObject.m_assetRoot;
            }
        }

        /// <summary>
        /// Any int is stored here, whereas Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get { return m_layer; } set { m_layer = value; } }
        /// <summary>
        /// Any string is stored as the tag here, whereas Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }

        /// <summary>
        /// Any string is just compared here, whereas Unity logs an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return m_tag == tag;
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf != value)
            {
                m_activeSelf = value;
                Lifecycle.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null)
                {
                    AddComponent(r.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Lifecycle.ApplyDefaults(c, 0);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                Lifecycle.s_behaviours.Add(b);
                Lifecycle.UpdateState(b);
            }
            return c;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        // Unity 5: only components on active GameObjects are found.
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (t.m_gameObject.activeInHierarchy)
                {
                    T c = t.m_gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default(T);
        }

        // Calls the method on every enabled MonoBehaviour here (with value when it takes one parameter).
        internal void SendMessage(string methodName, object value)
        {
            if (m_destroyed || IsAsset)
            {
                return;
            }
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.m_destroyed && b.m_enabled)
                {
                    Lifecycle.Send(b, methodName, value, true);
                }
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.m_transform; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        public bool CompareTag(string tag)
        {
            return m_gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }

        // Depth first, self first, active GameObjects only.
        public T GetComponentInChildren<T>()
        {
            return FindInChildren<T>(transform);
        }

        static T FindInChildren<T>(Transform t)
        {
            if (!t.m_gameObject.activeInHierarchy)
            {
                return default(T);
            }
            T c = t.m_gameObject.GetComponent<T>();
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in t.m_children)
            {
                c = FindInChildren<T>(child);
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    MonoBehaviour b = this as MonoBehaviour;
                    if (b != null)
                    {
                        Lifecycle.UpdateState(b);
                    }
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_live;
        [NonSerialized] internal bool m_started;
    }
}
