// Stand-ins for the ad service (UnityEngine.Advertisements) and the analytics service
// (UnityEngine.Analytics) that AdsManager and AnalyticsManager call. Once initialised an ad is
// always ready, and every ad shown is watched to the end; an analytics event is printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;

        public static void Initialize(string gameId)
        {
            initialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return initialized;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("[ad] " + placementId + " shown and watched to the end");
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine($"[analytics] {customEventName} " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
