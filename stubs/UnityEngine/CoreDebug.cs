// Stands in for Unity's engine: Debug (to standard output) and the script attributes.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            string text = Text(message);
            Console.WriteLine("Error: " + text);
            Host.Errors.Add(text);
        }

        public static void LogError(object message, Object context)
        {
            // The context is ignored here, whereas Unity uses it to link the message to that
            // object in the editor console.
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine(exception.ToString());
            Host.Errors.Add(exception.ToString());
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
