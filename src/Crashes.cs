/*
 * Starts Unity crash reporting with the game's analytics project id and application version.
 */
using UnityEngine;
using UnityEngine.CrashLog;
using DarkTonic.MasterAudio;

public static class Crashes {

  static public void Init() {
    CrashReporting.Init( Game.Instance.AnalyticsProjectId, Application.version, string.Empty );
  }

}
