// Stands in for Unity's engine: UnityEvent and the EventSystem's events, handlers and ExecuteEvents.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners added in code are runtime calls: like Unity, Instantiate does not copy them. The
    // persistent calls are the ones wired in the editor: serialized, so a copy keeps them.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> m_Calls;
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

        protected void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                call.Invoke();
            }
        }
    }

    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal string m_StringArgument;
        [SerializeField] internal bool m_BoolArgument;
        // The argument type's name (String, Boolean), empty for none: a name survives Instantiate.
        [SerializeField] internal string m_ArgumentType;

        internal void Invoke()
        {
            if (m_Target == null)
            {
                return;
            }
            // Only string and bool arguments, or none, are rebuilt here. Unity's persistent calls
            // also carry int, float and Object arguments.
            Type type = m_ArgumentType == typeof(string).Name ? typeof(string) : m_ArgumentType == typeof(bool).Name ? typeof(bool) : null;
            Type[] types = type == null ? Type.EmptyTypes : new[] { type };
            object[] args = type == null ? null : new object[] { type == typeof(string) ? (object)m_StringArgument : m_BoolArgument };
            m_Target.GetType().GetMethod(m_MethodName, types).Invoke(m_Target, args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Calls.Add(call); }

        /// <summary>
        /// Runtime listeners run before the persistent calls here, while Unity invokes the
        /// persistent, editor-wired calls first.
        /// </summary>
        public void Invoke()
        {
            foreach (Delegate d in Calls.ToArray())
            {
                ((UnityAction)d)();
            }
            InvokePersistent();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        protected UnityEvent()
        {
        }

        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls.ToArray())
            {
                ((UnityAction<T0>)d)(arg0);
            }
            InvokePersistent();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is dropped here, while Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static readonly EventFunction<ISubmitHandler> s_submit = (h, d) => h.OnSubmit(d);

        public static EventFunction<ISubmitHandler> submitHandler { get { return s_submit; } }

        // Calls functor on each component of target that implements T (behaviours only when active and enabled).
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            bool handled = false;
            foreach (Component c in target.m_components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (c is T && !c.m_destroyed && (b == null || b.isActiveAndEnabled))
                {
                    functor((T)(object)c, eventData);
                    handled = true;
                }
            }
            return handled;
        }
    }
}
