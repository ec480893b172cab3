// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements): a video "plays" at once and reports
// Finished, or the result a test picks.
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
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady() => true;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Ads: video " + placementId + " " + result);
            showOptions.resultCallback?.Invoke(result);
        }
    }
}
