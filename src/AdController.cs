/*
 * Shows Unity Ads rewarded videos and interstitials through a static instance set in Awake. In
 * development builds both kinds are replaced by the in-game ad window. Interstitials are
 * rate-limited by _lastNonRewardedAdShowedTime. Rewarded ads also update that time, so a rewarded
 * video delays the next interstitial too.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SocialPlatforms;
using System;

using UnityEngine.Advertisements;

public class AdController : MonoBehaviour {

	public static AdController instance;

	// Use this for initialization
	void Awake () {
		instance = this;
		InitializeUnityAds ();

		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject> ("getContentResolver");
			AndroidJavaClass secure = new AndroidJavaClass ("android.provider.Settings$Secure");
			_androidID = secure.CallStatic <string> ("getString", contentResolver, "android_id");
		}

		_googleSwitch = (UnityEngine.Random.Range(0,2) == 1);
	}

	public void InitializeUnityAds () 
	{
		Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID");
	}

	string _androidID = "";


	public const string appId = "YOUR_ADMOB_APP_ID";
	public const string bannerAdId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
	public const string rewardVideoAdId = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";
	public const string nonRewardVideoAdId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

    private Action _rewardAdCallback;
    private bool _googleSwitch;
    private float _lastNonRewardedAdShowedTime = 0;

	/// <summary>
	/// The callback runs once the video reports any result, finished or skipped alike. When the
	/// placement is not ready nothing is shown and the callback never runs.
	/// </summary>
	public void ShowRewardAd (Action callback) 
    {
        if (__Config.env == Data.ENVIRONMENT.DEVELOPMENT)
        {
            UIController.instance.ShowAdWindow(callback);
            return;
        }

        if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo", new ShowOptions()
            {
                resultCallback = result => {
                    AnalyticsController.instance.Track("reward_ad_finished");
                    _lastNonRewardedAdShowedTime = Time.time;

                    if(callback != null)
                    {
                        callback.Invoke();
                    }
                }
            });
        }
        else
        {
            Debug.Log("rewardedVideo not ready!");
        }
    }

    /// <summary>
    /// Skipped when ads are removed, before four campaign wins, or within 140 seconds of the last
    /// ad. The timer starts at 0, so nothing shows in the first 140 seconds of play; for example,
    /// an ad at 100 s blocks calls until after 240 s. If the placement isn't ready the time is not
    /// updated, so the next call tries again.
    /// </summary>
    public void ShowNonRewardAd()
    {
        Debug.Log("ShowNonRewardAd");
        if (LocalStore.instance.popAdsRemoved)
            return;

        if (LocalStore.instance.campaignWins < 4)
            return;
        
        if (Time.time - _lastNonRewardedAdShowedTime > 140)
        {
            if (__Config.env == Data.ENVIRONMENT.DEVELOPMENT)
            {
                UIController.instance.ShowAdWindow(null);
                _lastNonRewardedAdShowedTime = Time.time;
                return;
            }

			if (Advertisement.IsReady ("nonrewarded"))
            {
				Advertisement.Show ("nonrewarded", new ShowOptions () { });
				_lastNonRewardedAdShowedTime = Time.time;
			}
        }
    }
}
