// A plain stand-in for the ad network (UnityEngine.Advertisements), which is not rebuilt: it says on
// the console which ad it shows. A video ends at once, Finished unless a test sets another result.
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
        public static ShowResult videoResult = ShowResult.Finished;

        public static void Show(string placementId)
        {
            Show(placementId, null);
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Ad: video \"" + placementId + "\"");
            if (options != null && options.resultCallback != null)
                options.resultCallback(videoResult);
        }

        public static class Banner
        {
            public static void Show(string placementId)
            {
                Debug.Log("Ad: banner \"" + placementId + "\" shown");
            }

            public static void Hide()
            {
                Debug.Log("Ad: banner hidden");
            }
        }
    }
}
