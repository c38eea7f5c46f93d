using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Loads and shows the interstitial and the rewarded video; the reward revives the player the way
/// a bought life does in PurchaseManager.OnSuccessC.
/// </summary>
public class AddManager : MonoBehaviour
{
    public string appId;
    public string interstitialId;
    public string rewardedVideoId;
    public RewardBasedVideoAd rewardBasedVideo;
    private InterstitialAd interstitial;

    void Awake()
    {
        MobileAds.Initialize(appId);
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        RequestInterstitial();
        RequestRewardBasedVideo();
    }

    /// <summary>
    /// The video instance outlives the scene, so the handler of this scene's manager must go.
    /// </summary>
    void OnDestroy()
    {
        rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
    }

    private void RequestInterstitial()
    {
        interstitial = new InterstitialAd(interstitialId);
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    public void RequestRewardBasedVideo()
    {
        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), rewardedVideoId);
    }

    public void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            RequestInterstitial();
        }
    }

    public void ShowRewardedVideo()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        Globals.OnMenu = false;
        Link.Game_.StartCoroutine("ReviveFloorDownCor");
        Link.Game_.StartCoroutine("FloorUpCor");
        Link.CanvasUI_.PauseButton.interactable = true;
    }
}
