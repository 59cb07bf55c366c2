// Stands in for Unity's engine services: Analytics, Advertisements and CrashReporting log what they are given.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        InvalidData
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics event " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Debug.Log("Analytics transaction " + productId + " " + amount + " " + currency);
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static bool s_initialized;

        public static bool isSupported { get { return true; } }
        public static bool isShowing { get { return false; } }
        public static bool UnityDeveloperInternalTestMode { get; set; }

        public static void Initialize(string appId, bool testMode)
        {
            s_initialized = true;
            Debug.Log("Advertisement.Initialize " + appId + " test " + testMode);
        }

        public static bool IsReady()
        {
            return s_initialized;
        }

        /// <summary>
        /// This never calls options.resultCallback, so no ShowResult ever arrives, whereas Unity
        /// Ads reports Finished, Skipped or Failed through it.
        /// </summary>
        public static void Show(string zoneId, ShowOptions options)
        {
            Debug.Log("Advertisement.Show " + zoneId);
        }
    }

    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string cloudProjectId, string appVersion = "", string userId = "")
        {
            Debug.Log("CrashReporting.Init " + cloudProjectId + " " + appVersion + " " + userId);
        }
    }
}
