// Stand-in for Unity Analytics (UnityEngine.Analytics). No analytics service is reachable, so
// events are not sent and the answer is NotInitialized.
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName) { return AnalyticsResult.NotInitialized; }
    }
}
