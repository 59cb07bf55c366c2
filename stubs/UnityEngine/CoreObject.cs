// Stands in for Unity's engine: Object (fake null, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal string m_name;
        [NonSerialized] internal int m_instanceId = Lifecycle.NextId();
        [NonSerialized] internal bool m_destroyed;

        public string name
        {
            get { Component c = this as Component; return c != null ? c.gameObject.m_name : m_name; }
            set { Component c = this as Component; if (c != null) { c.gameObject.m_name = value; } else { m_name = value; } }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if ((object)original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject || original is Component)
            {
                return (T)Lifecycle.Clone(original);
            }
            // This makes only a shallow copy with a new instance id, so reference fields such as
            // lists stay shared with the original. Unity copies the serialized data of such
            // objects, for example a ScriptableObject.
            T copy = (T)original.MemberwiseClone();
            copy.m_instanceId = Lifecycle.NextId();
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Lifecycle.s_pendingDestroy.Add(obj);
            }
        }

        /// <summary>
        /// This does nothing here, whereas Unity moves the target's root GameObject out of the
        /// current scene so that loading a new scene keeps it.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        // The array's runtime type is type[], so `as T[]` works as in Unity.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Lifecycle.s_objects)
            {
                if (go.m_destroyed || !go.activeInHierarchy || go.IsAsset)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_components)
                {
                    if (!c.m_destroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null;
            bool bNull = (object)b == null;
            if (aNull && bNull)
            {
                return true;
            }
            if (aNull)
            {
                return b.m_destroyed;
            }
            if (bNull)
            {
                return a.m_destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return obj != null;
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }
}
