// Stand-in for Unity Ads (UnityEngine.Advertisements). No ad service is reachable, so no
// placement is ever ready and Show reports Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static void Initialize(string gameId) { isInitialized = false; }
        public static bool IsReady(string placementId) { return false; }
        public static void Show(string placementId, ShowOptions showOptions) { showOptions?.resultCallback?.Invoke(ShowResult.Failed); }
    }
}
