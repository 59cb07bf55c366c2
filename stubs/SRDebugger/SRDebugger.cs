// Stands in for the SRDebugger plug-in: its settings (disabled, not auto-loaded) and its entry point.
using UnityEngine;

namespace SRDebugger
{
    public class Settings
    {
        private static readonly Settings s_instance = new Settings();

        public static Settings Instance
        {
            get { return s_instance; }
        }

        public bool IsEnabled
        {
            get { return false; }
        }

        public bool AutoLoad
        {
            get { return false; }
        }
    }
}

public static class SRDebug
{
    public static void Init()
    {
        Debug.Log("SRDebug.Init: the debug panel is not available");
    }
}
