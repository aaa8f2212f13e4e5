/*
 * Loads and shows AdMob interstitial and rewarded video ads, and reloads each kind after it is
 * closed. Awake keeps the first copy as Instance. Start initializes the SDK and then requests both
 * ad kinds. The show methods display an ad that is already loaded, or else only start a new
 * request. A finished rewarded video adds coins in PlayerPrefs and asks GameController to refresh
 * its coin texts.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

public class AdsController : MonoBehaviour
{
    /// <summary>
    /// Set only by the first copy to wake; GameController and its Die and EarnMoney paths call ads
    /// through it.
    /// </summary>
    public static AdsController Instance;

    InterstitialAd interstitial;
    RewardBasedVideoAd rewardBasedVideo;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        MobileAds.Initialize("ADMOB_APP_ID_PLACEHOLDER");

        RequestInterstitial();
        RequestRewardedVideo();
    }

    private void RequestInterstitial()
    {
        // Each request builds a new InterstitialAd, so the previous one is destroyed before it is
        // replaced.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        interstitial = new InterstitialAd(Constants.ADMOB_INTERSTITIAL_ID);

        // Called when the ad is closed.
        interstitial.OnAdClosed += HandleOnAdClosed;

        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// Closing an interstitial starts the next load, so a later ShowInterstitial can find one
    /// ready.
    /// </summary>
    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        RequestInterstitial();
    }

    /// <summary>
    /// When no ad is loaded, this call shows nothing and only starts a load, so the player sees an
    /// ad only on a later call.
    /// </summary>
    public void ShowInterstitial()
    {
        if (interstitial != null)
        {
            if (interstitial.IsLoaded())
            {
                interstitial.Show();
            }
            else
            {
                RequestInterstitial();
            }
        }
        else
        {
            RequestInterstitial();
        }
    }

    private void RequestRewardedVideo()
    {
        // A shared singleton, so the handlers below stay attached across requests.
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        AdRequest request = new AdRequest.Builder().Build();

        // The singleton keeps its handlers, so each is removed before it is added again.
        rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

        rewardBasedVideo.LoadAd(request, Constants.ADMOB_REWARDED_VIDEO_ID);
    }

    public void ShowRewardedVideo()
    {
        if (rewardBasedVideo != null)
        {
            if (rewardBasedVideo.IsLoaded())
            {
                rewardBasedVideo.Show();
            }
            else
            {
                RequestRewardedVideo();
            }
        }
        else
        {
            RequestRewardedVideo();
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Adds to the stored total, not to GameController's in-memory count: 120 stored plus 50
        // gives 170, which UpdateCoinText then reads back.
        PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") + Constants.REWARDED_VIDEO_COIN);
        PlayerPrefs.Save();

        GameController.Instance.UpdateCoinText();
    }
    /// <summary>
    /// Reloads after closing so the next ShowRewardedVideo has a video ready.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        RequestRewardedVideo();
    }
}
