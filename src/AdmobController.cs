/*
 * Wraps the ads library for a bottom banner and a rewarded video. ShowBanner and HideBanner only
 * record the wanted state in isBannerShown when no banner exists, and Init reads it after creating
 * the banner. Init attaches the reward and close handlers and loads the first video.
 * ShowRewardBasedVideo stores the callbacks those handlers read and resets isRewarded for each
 * showing.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// The banner at the bottom of the screen and the reward video (B1d). Banner calls made before
/// Init are remembered and applied when the banner is created.
/// </summary>
public class AdmobController
{
    private static string BANNER_ID = "banner";
    private static string REWARD_VIDEO_ID = "reward_video";

    public static AdmobController instance = new AdmobController();

    private BannerView bannerView;
    private bool isBannerShown;
    private RewardBasedVideoAd rewardBasedVideo;
    private bool isRewarded;
    private Action<string> onRewarded;
    private Action<string> onCloseWithoutRewarded;

    private AdmobController() { }

    public void Init()
    {
        // A second call returns here, so the banner is not recreated and the video handlers are
        // not attached twice.
        if (bannerView != null)
        {
            return;
        }
        bannerView = new BannerView(BANNER_ID, AdSize.SmartBanner, AdPosition.Bottom);
        bannerView.LoadAd(new AdRequest.Builder().Build());
        if (isBannerShown)
        {
            bannerView.Show();
        }
        else
        {
            bannerView.Hide();
        }

        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdRewarded += (sender, reward) => {
            // OnAdClosed reads this flag to decide whether onCloseWithoutRewarded runs.
            isRewarded = true;
            if (onRewarded != null)
            {
                onRewarded(reward.Type + " " + reward.Amount);
            }
        };
        rewardBasedVideo.OnAdClosed += (sender, args) => {
            if (!isRewarded && onCloseWithoutRewarded != null)
            {
                onCloseWithoutRewarded("closed");
            }
            // Reloading after each close keeps a video ready for the next ShowRewardBasedVideo.
            LoadRewardBasedVideo();
        };
        LoadRewardBasedVideo();
    }

    private void LoadRewardBasedVideo()
    {
        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), REWARD_VIDEO_ID);
    }

    public void ShowBanner()
    {
        isBannerShown = true;
        if (bannerView != null)
        {
            bannerView.Show();
        }
    }

    public void HideBanner()
    {
        isBannerShown = false;
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }

    /// <summary>
    /// Shows the loaded video; each callback gets a message. Without a loaded video onFailed gets
    /// the notice text.
    /// </summary>
    public void ShowRewardBasedVideo(Action<string> onFailed, Action<string> onRewarded, Action<string> onCloseWithoutRewarded)
    {
        if (rewardBasedVideo == null || !rewardBasedVideo.IsLoaded())
        {
            onFailed(MyI18n.instance.__(MyI18n.VIDEO_IS_NOT_READY));
            return;
        }
        this.onRewarded = onRewarded;
        this.onCloseWithoutRewarded = onCloseWithoutRewarded;
        // Cleared for each showing, so a reward from the previous video does not suppress this
        // one's close callback.
        isRewarded = false;
        rewardBasedVideo.Show();
    }
}
