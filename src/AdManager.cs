using System;
using UnityEngine.Advertisements;

public class AdManager
{
    // The bought ad-free version: while it is set, no ad shows.
    public bool PRO_VERSION;

    // Raised when a video ends, whatever its result.
    public static event Action OnVideoEnd;

    ShowResult videoState = ShowResult.Failed;

    public void ShowBanner()
    {
        if (!PRO_VERSION)
            Advertisement.Banner.Show("banner");
    }

    public void HideBanner()
    {
        Advertisement.Banner.Hide();
    }

    public void mostrar_interstitial()
    {
        if (!PRO_VERSION)
            Advertisement.Show("video");
    }

    // A rewarded video; the skippable one is the plain "video" placement.
    public void mostrar_video(bool skippable)
    {
        if (PRO_VERSION)
            return;

        ShowOptions options = new ShowOptions { resultCallback = HandleVideoResult };
        Advertisement.Show(skippable ? "video" : "rewardedVideo", options);
    }

    public ShowResult get_video_state()
    {
        return videoState;
    }

    void HandleVideoResult(ShowResult result)
    {
        videoState = result;
        if (OnVideoEnd != null)
            OnVideoEnd();
    }
}
