// Stand-in for Unity Ads (UnityEngine.Advertisements): a rewarded video is always ready, and Show prints
// a line and hands back the result held here, Finished unless a test sets another.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady(string placementId) { return true; }

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("[ad] rewarded video shown: " + result);
            options.resultCallback(result);
        }
    }
}
