// Stands in for Unity's engine: Time, Input, Screen, Application.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Time
    {
        internal const float k_frame = 1f / 60f;
        internal static float s_time;
        internal static float s_realtime;
        internal static float s_timeScale = 1f;
        internal static float s_fixedDeltaTime = 0.02f;
        internal static bool s_inFixedStep;

        /// <summary>
        /// Every frame here lasts exactly 1/60 s before scaling, and unscaledDeltaTime is always
        /// 1/60, where Unity measures the real length of each frame.
        /// </summary>
        public static float deltaTime { get { return s_inFixedStep ? s_fixedDeltaTime : k_frame * s_timeScale; } }
        public static float unscaledDeltaTime { get { return k_frame; } }
        public static float fixedDeltaTime { get { return s_fixedDeltaTime; } set { s_fixedDeltaTime = value; } }
        public static float time { get { return s_time; } }
        public static float timeSinceLevelLoad { get { return s_time; } }
        public static float realtimeSinceStartup { get { return s_realtime; } }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }

        internal static void Reset()
        {
            s_time = 0f;
            s_realtime = 0f;
            s_timeScale = 1f;
            s_fixedDeltaTime = 0.02f;
            s_inFixedStep = false;
        }
    }

    public sealed class Input
    {
        internal static Vector3 s_mousePosition;
        internal static bool s_held;
        internal static bool s_down;
        internal static bool s_up;
        internal static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static bool s_multiTouch = true;

        public static Vector3 mousePosition { get { return s_mousePosition; } }
        public static bool multiTouchEnabled { get { return s_multiTouch; } set { s_multiTouch = value; } }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_down;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        internal static void Reset()
        {
            s_mousePosition = new Vector3(0f, 0f, 0f);
            s_held = s_down = s_up = false;
            s_keysDown.Clear();
            s_multiTouch = true;
        }
    }

    public sealed class Screen
    {
        /// <summary>
        /// The screen is fixed at 640 by 1136 pixels, where Unity reports the real screen size.
        /// </summary>
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
    }

    public sealed class Application
    {
        internal static bool s_quit;
        internal static NetworkReachability s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        static int s_targetFrameRate = -1;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isWebPlayer { get { return false; } }
        public static string absoluteURL { get { return ""; } }
        public static string srcValue { get { return ""; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get { return s_targetFrameRate; } set { s_targetFrameRate = value; } }
        public static NetworkReachability internetReachability { get { return s_reachability; } }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }

        /// <summary>
        /// This only logs and sets s_quit, which stops Host's command loop and Advance; unlike
        /// Unity, the process keeps running.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            s_quit = true;
        }
    }
}
