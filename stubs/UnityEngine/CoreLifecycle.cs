// Stands in for Unity's engine: the scene's objects, the lifecycle messages, serialization defaults and Instantiate's clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_pendingDestroy = new List<Object>();

        const BindingFlags k_declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Nesting of [Serializable] classes stops at 7 levels here with no message, whereas
        /// Unity's serializer goes 10 levels deep and warns when a type goes past that.
        /// </summary>
        const int k_maxDepth = 7;
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_messages = new Dictionary<(Type, string, bool), MethodInfo>();
        static readonly Dictionary<(Type, bool), FieldInfo[]> s_fields = new Dictionary<(Type, bool), FieldInfo[]>();
        static int s_nextId;

        internal static int NextId()
        {
            return ++s_nextId;
        }

        internal static void Clear()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                {
                    c.m_destroyed = true;
                }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_pendingDestroy.Clear();
        }

        // ---- messages

        // The most-derived declaration of the name (any access, any base class), taking no parameter or, with an argument, one.
        static MethodInfo FindMessage(Type type, string name, bool withArg)
        {
            MethodInfo found;
            if (!s_messages.TryGetValue((type, name, withArg), out found))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(k_declared))
                    {
                        int n = m.GetParameters().Length;
                        if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && (n == 0 || (withArg && n == 1)))
                        {
                            found = m;
                            break;
                        }
                    }
                }
                s_messages[(type, name, withArg)] = found;
            }
            return found;
        }

        internal static void Send(MonoBehaviour b, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = FindMessage(b.GetType(), name, withArg);
            if (m == null)
            {
                return;
            }
            try
            {
                // A message written as an iterator, such as IEnumerator Start, only returns its
                // enumerator here, and the stub drops it, so none of the body runs. Unity runs
                // such a Start as a coroutine.
                m.Invoke(b, m.GetParameters().Length == 1 ? new object[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
        }

        // Every live (OnEnable sent) behaviour; with started, only those whose Start has run.
        internal static void Broadcast(string name, bool started, object arg = null, bool withArg = false)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
            {
                if (b.m_live && !b.m_destroyed && (!started || b.m_started))
                {
                    Send(b, name, arg, withArg);
                }
            }
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in s_behaviours.ToArray())
                {
                    if (b.m_live && !b.m_started && !b.m_destroyed)
                    {
                        b.m_started = true;
                        any = true;
                        Send(b, "Start");
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        // Brings a behaviour's messages in step with its state: Awake once when first active, OnEnable/OnDisable as it goes live or not.
        internal static void UpdateState(MonoBehaviour b)
        {
            GameObject go = b.m_gameObject;
            if (b.m_destroyed || go.m_destroyed || go.IsAsset)
            {
                return;
            }
            if (!b.m_awoken && go.activeInHierarchy)
            {
                b.m_awoken = true;
                Send(b, "Awake");
            }
            bool live = b.m_awoken && b.m_enabled && !b.m_destroyed && go.activeInHierarchy;
            if (live && !b.m_live)
            {
                b.m_live = true;
                Send(b, "OnEnable");
            }
            else if (!live && b.m_live)
            {
                b.m_live = false;
                Send(b, "OnDisable");
            }
        }

        // After an activation or parent change: the tree's behaviours, parent before child.
        internal static void Refresh(GameObject root)
        {
            if (root.m_destroyed || root.IsAsset)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            Collect(root.m_transform, tree);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null)
                    {
                        UpdateState(b);
                    }
                    else if (c is Collider2D && !go.activeInHierarchy)
                    {
                        // A collider leaving the scene loses its contacts: back in, it enters afresh.
                        Physics2D.Forget((Collider2D)c);
                    }
                }
            }
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.m_gameObject);
            foreach (Transform child in t.m_children)
            {
                Collect(child, list);
            }
        }

        // ---- end of frame destroys

        internal static void FlushDestroys()
        {
            if (s_pendingDestroy.Count == 0)
            {
                return;
            }
            for (int pass = 0; pass < 10 && s_pendingDestroy.Count > 0; pass++)
            {
                Object[] list = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in list)
                {
                    DestroyNow(o);
                }
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_objects.RemoveAll(go => go.m_destroyed);
        }

        static void DestroyNow(Object o)
        {
            if (o.m_destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(go.m_transform, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_components.ToArray())
                    {
                        Retire(c);
                    }
                }
                if (go.m_transform.m_parent != null)
                {
                    go.m_transform.m_parent.m_children.Remove(go.m_transform);
                }
                foreach (GameObject g in tree)
                {
                    g.m_destroyed = true;
                    foreach (Component c in g.m_components)
                    {
                        c.m_destroyed = true;
                    }
                }
                return;
            }
            Component comp = o as Component;
            if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (comp != null)
            {
                Retire(comp);
                comp.m_gameObject.m_components.Remove(comp);
            }
            o.m_destroyed = true;
        }

        static void Retire(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b.m_destroyed)
            {
                return;
            }
            if (b.m_live)
            {
                b.m_live = false;
                Send(b, "OnDisable");
            }
            if (b.m_awoken)
            {
                Send(b, "OnDestroy");
            }
            b.m_destroyed = true;
        }

        // ---- serialization

        static bool IsEngine(Type t)
        {
            string ns = t.Namespace;
            return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal));
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsSerializableClass(Type t)
        {
            string ns = t.Namespace ?? "";
            return t.IsClass && !t.IsAbstract && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !ns.StartsWith("System", StringComparison.Ordinal);
        }

        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // Declared on game types: Unity's serialized fields. With engineToo, also every field of engine types not [NonSerialized].
        static FieldInfo[] Fields(Type type, bool engineToo)
        {
            FieldInfo[] result;
            if (!s_fields.TryGetValue((type, engineToo), out result))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    bool engine = IsEngine(t);
                    if (engine && !engineToo)
                    {
                        continue;
                    }
                    foreach (FieldInfo f in t.GetFields(k_declared))
                    {
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        {
                            list.Add(f);
                        }
                    }
                }
                result = list.ToArray();
                s_fields[(type, engineToo)] = result;
            }
            return result;
        }

        // Unity never leaves a serialized string, array, List or [Serializable] class null.
        internal static void ApplyDefaults(object o, int depth)
        {
            foreach (FieldInfo f in Fields(o.GetType(), false))
            {
                object v = f.GetValue(o);
                object d = Defaulted(v, f.FieldType, depth);
                if (!ReferenceEquals(v, d))
                {
                    f.SetValue(o, d);
                }
            }
        }

        static object Defaulted(object v, Type t, int depth)
        {
            if (t == typeof(string))
            {
                return v ?? "";
            }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array a = (Array)v ?? Array.CreateInstance(t.GetElementType(), 0);
                for (int i = 0; i < a.Length && !t.GetElementType().IsValueType; i++)
                {
                    a.SetValue(Defaulted(a.GetValue(i), t.GetElementType(), depth), i);
                }
                return a;
            }
            if (IsList(t))
            {
                IList l = (IList)(v ?? Activator.CreateInstance(t));
                Type et = t.GetGenericArguments()[0];
                for (int i = 0; i < l.Count; i++)
                {
                    l[i] = Defaulted(l[i], et, depth);
                }
                return l;
            }
            if (IsSerializableClass(t) && depth < k_maxDepth)
            {
                object o = v ?? New(t);
                ApplyDefaults(o, depth + 1);
                return o;
            }
            return v;
        }

        // Whether a value of this declared type is copied by Instantiate.
        static bool Copyable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t))
            {
                return true;
            }
            // A rank-one array or a List whose elements are themselves arrays or Lists counts as
            // copyable here, and Defaulted fills such nested collections too, whereas Unity does
            // not serialize nested collections.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            }
            return IsList(t) && Copyable(t.GetGenericArguments()[0]);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType(), true))
            {
                object v;
                if (Copy(f.GetValue(src), f.FieldType, map, depth, out v))
                {
                    f.SetValue(dst, v);
                }
            }
        }

        static bool Copy(object v, Type t, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (!Copyable(t))
            {
                return false;
            }
            if (v == null || t.IsValueType || t == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                Object mapped;
                if (map.TryGetValue((Object)v, out mapped))
                {
                    result = mapped;
                }
                return true;
            }
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                Array a = (Array)v;
                if (et.IsValueType || et == typeof(string))
                {
                    result = a.Clone();
                    return true;
                }
                Array na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e;
                    Copy(a.GetValue(i), et, map, depth, out e);
                    na.SetValue(e, i);
                }
                result = na;
                return true;
            }
            if (IsList(t))
            {
                Type et = t.GetGenericArguments()[0];
                IList l = (IList)v;
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object item in l)
                {
                    object e;
                    Copy(item, et, map, depth, out e);
                    nl.Add(e);
                }
                result = nl;
                return true;
            }
            if (depth >= k_maxDepth)
            {
                return false;
            }
            // The clone keeps the value's runtime type, so a derived instance in a field of base
            // type stays derived. Unity's serializer stores a plain [Serializable] field by its
            // declared type, so there a derived value comes back as the base type.
            object n = New(v.GetType());
            CopyFields(v, n, map, depth + 1);
            result = n;
            return true;
        }

        // Instantiate: the whole tree of original's GameObject, built, filled, then woken.
        internal static Object Clone(Object original)
        {
            GameObject srcRoot = original as GameObject ?? ((Component)original).m_gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> src = new List<GameObject>();
            Collect(srcRoot.m_transform, src);
            List<Component[]> pairs = new List<Component[]>();
            foreach (GameObject s in src)
            {
                GameObject d = new GameObject(s.m_name, false);
                d.m_activeSelf = s.m_activeSelf;
                d.m_layer = s.m_layer;
                d.m_tag = s.m_tag;
                map[s] = d;
                foreach (Component c in s.m_components)
                {
                    if (!c.m_destroyed)
                    {
                        Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                        d.Attach(cc);
                        map[c] = cc;
                        pairs.Add(new Component[] { c, cc });
                    }
                }
                if (s != srcRoot)
                {
                    Transform parent = (Transform)map[s.m_transform.m_parent];
                    d.m_transform.m_parent = parent;
                    parent.m_children.Add(d.m_transform);
                }
            }
            GameObject root = (GameObject)map[srcRoot];
            root.m_name = srcRoot.m_name + "(Clone)";
            foreach (Component[] p in pairs)
            {
                CopyFields(p[0], p[1], map, 0);
                ApplyDefaults(p[1], 0);
            }
            foreach (Component[] p in pairs)
            {
                MonoBehaviour b = p[1] as MonoBehaviour;
                if (b != null)
                {
                    s_behaviours.Add(b);
                }
            }
            Refresh(root);
            return map[original];
        }
    }
}
