// Stands in for Unity's player loop: frames, input, and the command loop the start hands its commands to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly List<string> Errors = new List<string>();

        enum Pointer { Press, Drag, Release }

        static readonly Queue<KeyValuePair<Pointer, Vector2>> s_pointer = new Queue<KeyValuePair<Pointer, Vector2>>();
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static float s_fixedAccumulator;
        static GameObject s_mouseTarget;

        // Plug-in stand-ins that keep static state start afresh, as on a new app start.
        internal static event Action Resetting;

        public static void Reset(string prefsPath = null)
        {
            if (Resetting != null)
            {
                Resetting();
            }
            Lifecycle.Clear();
            Time.Reset();
            Input.Reset();
            s_pointer.Clear();
            s_keys.Clear();
            s_fixedAccumulator = 0f;
            s_mouseTarget = null;
            Application.s_quit = false;
            Errors.Clear();
            string env = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
            PlayerPrefs.Load(prefsPath ?? (string.IsNullOrEmpty(env) ? "PlayerPrefs.json" : env));
        }

        // A prefab root: it and everything parented under it get no messages and are not found.
        public static GameObject Asset(string name)
        {
            GameObject go = new GameObject(name);
            go.m_assetRoot = true;
            return go;
        }

        internal static bool IsAsset(GameObject go)
        {
            return go.IsAsset;
        }

        public static void RunLoadMethods(Assembly assembly)
        {
            // Every static method marked with the attribute runs here, in type and declaration
            // order, whenever the host calls this and whatever load type the attribute names,
            // where Unity schedules each one by its load type.
            foreach (Type t in assembly.GetTypes())
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                    {
                        try
                        {
                            m.Invoke(null, null);
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                        }
                    }
                }
            }
        }

        // One frame of 1/60 s.
        public static void Frame()
        {
            // Time advances by exactly 1/60 s per frame, scaled by timeScale, however long the
            // frame really took, where Unity measures each frame.
            Time.s_time += Time.k_frame * Time.s_timeScale;
            Time.s_realtime += Time.k_frame;
            ApplyInput();
            Lifecycle.RunStarts();
            s_fixedAccumulator += Time.k_frame * Time.s_timeScale;
            int steps = 0;
            // At most 8 fixed steps run per frame, and after 8, or when fixedDeltaTime is not
            // positive, the leftover time is dropped. With timeScale 1 and fixedDeltaTime 0.02,
            // the first frame adds about 0.0167 s and runs no step, and the second reaches about
            // 0.0333 s, runs one step and keeps about 0.0133 s.
            while (Time.s_fixedDeltaTime > 0f && Time.s_timeScale > 0f && s_fixedAccumulator >= Time.s_fixedDeltaTime && steps < 8)
            {
                s_fixedAccumulator -= Time.s_fixedDeltaTime;
                steps++;
                Time.s_inFixedStep = true;
                Lifecycle.Broadcast("FixedUpdate", true);
                Physics2D.Simulate(Time.s_fixedDeltaTime);
                Time.s_inFixedStep = false;
            }
            if (steps == 8 || Time.s_fixedDeltaTime <= 0f)
            {
                s_fixedAccumulator = 0f;
            }
            SendMouseEvents();
            Lifecycle.Broadcast("Update", true);
            Lifecycle.Broadcast("LateUpdate", true);
            Lifecycle.FlushDestroys();
        }

        public static void Advance(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.k_frame - 0.001f);
            for (int i = 0; i < frames && !Application.s_quit; i++)
            {
                Frame();
            }
        }

        public static void Press(Vector2 screenPixels)
        {
            s_pointer.Enqueue(new KeyValuePair<Pointer, Vector2>(Pointer.Press, screenPixels));
        }

        public static void Drag(Vector2 screenPixels)
        {
            s_pointer.Enqueue(new KeyValuePair<Pointer, Vector2>(Pointer.Drag, screenPixels));
        }

        public static void Release()
        {
            s_pointer.Enqueue(new KeyValuePair<Pointer, Vector2>(Pointer.Release, default(Vector2)));
        }

        public static void Key(KeyCode key)
        {
            s_keys.Add(key);
        }

        // One queued pointer change a frame, so a press, a drag and a release are three frames.
        static void ApplyInput()
        {
            Input.s_down = false;
            Input.s_up = false;
            Input.s_keysDown.Clear();
            Input.s_keysDown.UnionWith(s_keys);
            s_keys.Clear();
            if (s_pointer.Count == 0)
            {
                return;
            }
            KeyValuePair<Pointer, Vector2> e = s_pointer.Dequeue();
            if (e.Key == Pointer.Release)
            {
                Input.s_up = Input.s_held;
                Input.s_held = false;
                return;
            }
            Input.s_mousePosition = new Vector3(e.Value.x, e.Value.y, 0f);
            if (e.Key == Pointer.Press)
            {
                Input.s_down = true;
                Input.s_held = true;
            }
        }

        // OnMouseDown to the GameObject of the collider under the pointer, then OnMouseDrag each held frame, OnMouseUp on release.
        static void SendMouseEvents()
        {
            if (Input.s_down)
            {
                s_mouseTarget = null;
                Camera cam = Camera.main;
                if (cam != null)
                {
                    Vector3 w = cam.ScreenToWorldPoint(Input.s_mousePosition);
                    // Only the main camera and a 2D collider at its world point are tried, where
                    // Unity's mouse events raycast from cameras against both 3D and 2D colliders.
                    Collider2D hit = Physics2D.ColliderAtPoint(new Vector2(w.x, w.y));
                    if (hit != null)
                    {
                        s_mouseTarget = hit.gameObject;
                        s_mouseTarget.SendMessage("OnMouseDown", null);
                    }
                }
            }
            else if (Input.s_held && s_mouseTarget != null)
            {
                s_mouseTarget.SendMessage("OnMouseDrag", null);
            }
            if (Input.s_up && s_mouseTarget != null)
            {
                s_mouseTarget.SendMessage("OnMouseUp", null);
                s_mouseTarget = null;
            }
        }

        static GameObject FindActive(string name, Predicate<GameObject> match)
        {
            foreach (GameObject go in Lifecycle.s_objects.ToArray())
            {
                if (!go.m_destroyed && go.m_name == name && go.activeInHierarchy && !go.IsAsset && match(go))
                {
                    return go;
                }
            }
            return null;
        }

        public static Vector2 ScreenPointOf(string name)
        {
            GameObject go = FindActive(name, g => true);
            if (go == null)
            {
                throw new ArgumentException("no active object named " + name);
            }
            Camera cam = Camera.main;
            if (cam == null)
            {
                throw new InvalidOperationException("no main camera");
            }
            Vector3 s = cam.WorldToScreenPoint(go.transform.position);
            return new Vector2(s.x, s.y);
        }

        public static bool Click(string name)
        {
            GameObject go = FindActive(name, g => { Button b = g.GetComponent<Button>(); return b != null && b.enabled; });
            if (go == null)
            {
                return false;
            }
            try
            {
                // The click sends the submit event straight to the named button, with no pointer
                // raycast, so an overlay that would catch a real tap in Unity does not block it
                // here.
                ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        public static bool Slide(string name, float value)
        {
            GameObject go = FindActive(name, g => { Slider s = g.GetComponent<Slider>(); return s != null && s.enabled; });
            if (go == null)
            {
                return false;
            }
            try
            {
                go.GetComponent<Slider>().value = value;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        // Each active direct child of a top canvas is a screen; its active texts and buttons follow.
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Canvas canvas in (Canvas[])Object.FindObjectsOfType(typeof(Canvas)))
            {
                Transform up = canvas.transform.parent;
                if (!canvas.enabled || (up != null && up.GetComponentInParent<Canvas>() != null))
                {
                    continue;
                }
                foreach (Transform screen in canvas.transform)
                {
                    if (screen.gameObject.activeInHierarchy)
                    {
                        sb.Append("screen ").Append(screen.name).Append('\n');
                        Describe(screen, sb);
                    }
                }
            }
            // Then what the camera sees: each sprite named after what it stands for, at its screen point.
            Camera cam = Camera.main;
            foreach (SpriteRenderer r in cam != null ? (SpriteRenderer[])Object.FindObjectsOfType(typeof(SpriteRenderer)) : new SpriteRenderer[0])
            {
                Vector3 s = cam.WorldToScreenPoint(r.transform.position);
                if (r.enabled && r.sprite != null && !string.IsNullOrEmpty(r.sprite.name) && s.x >= 0f && s.x <= Screen.width && s.y >= 0f && s.y <= Screen.height)
                {
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "world {0} at {1:0} {2:0}\n", r.sprite.name, s.x, s.y));
                }
            }
            return sb.ToString();
        }

        static void Describe(Transform t, StringBuilder sb)
        {
            foreach (Transform child in t)
            {
                if (!child.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Text text = child.GetComponent<Text>();
                if (text != null && text.enabled)
                {
                    sb.Append("  text ").Append(child.name).Append(": \"").Append((text.text ?? "").Replace("\n", "\\n")).Append("\"\n");
                }
                Button button = child.GetComponent<Button>();
                if (button != null && button.enabled)
                {
                    sb.Append("  button ").Append(child.name).Append(button.IsInteractable() ? "" : " (disabled)").Append('\n');
                }
                Describe(child, sb);
            }
        }

        public static void Pause()
        {
            Lifecycle.Broadcast("OnApplicationPause", false, true, true);
            Lifecycle.Broadcast("OnApplicationFocus", false, false, true);
        }

        public static void Resume()
        {
            Lifecycle.Broadcast("OnApplicationPause", false, false, true);
            Lifecycle.Broadcast("OnApplicationFocus", false, true, true);
        }

        // As the player does when the application quits, PlayerPrefs are written after OnApplicationQuit.
        public static void Quit()
        {
            Lifecycle.Broadcast("OnApplicationQuit", false);
            PlayerPrefs.Save();
        }

        // One command a line, each echoed as "> command". Input commands (and click, slide) take one frame.
        public static void Run(TextReader commands, TextWriter output)
        {
            string line;
            while (!Application.s_quit && (line = commands.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                output.WriteLine("> " + line);
                output.Flush();
                string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                string rest = line.Substring(p[0].Length).Trim();
                try
                {
                    switch (p[0])
                    {
                        case "wait":
                            Advance(float.Parse(rest, CultureInfo.InvariantCulture));
                            break;
                        case "press":
                            Press(Point(p, rest));
                            Frame();
                            break;
                        case "drag":
                            Drag(Point(p, rest));
                            Frame();
                            break;
                        case "release":
                            Release();
                            Frame();
                            break;
                        case "click":
                            if (!Click(rest))
                            {
                                output.WriteLine("no active button " + rest);
                            }
                            Frame();
                            break;
                        case "slide":
                            string slider = rest.Substring(0, rest.LastIndexOf(' ')).Trim();
                            if (!Slide(slider, float.Parse(p[p.Length - 1], CultureInfo.InvariantCulture)))
                            {
                                output.WriteLine("no active slider " + slider);
                            }
                            Frame();
                            break;
                        case "key":
                            Key(Enum.Parse<KeyCode>(rest, true));
                            Frame();
                            break;
                        case "pause":
                            Pause();
                            break;
                        case "resume":
                            Resume();
                            break;
                        case "show":
                            output.Write(Show());
                            break;
                        case "quit":
                            Application.s_quit = true;
                            break;
                        default:
                            output.WriteLine("unknown command " + p[0]);
                            break;
                    }
                }
                catch (Exception e)
                {
                    output.WriteLine("error: " + e.Message);
                }
                output.Flush();
            }
            Quit();
            output.Flush();
        }

        static Vector2 Point(string[] p, string rest)
        {
            float x, y;
            if (p.Length == 3 && float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                return new Vector2(x, y);
            }
            return ScreenPointOf(rest);
        }
    }
}
