/*
 * Offers a reward for sharing the app. On opening, it reads the reward amount from the game config
 * item and shows it. The share button starts a coroutine that opens the Android share chooser
 * and waits until the app reports focus again (both skipped in the editor). It then credits the
 * reward through SceneController, refreshes the main menu and closes. Close always stores the
 * "shared_app" flag and notifies the local store, so the flag is also set when the window is
 * closed without sharing.
 */
using static Data;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;


public class ShareAppWindowOptions : ClosableWindowOptions {

}

public class ShareAppWindowCtrl : ClosableWindowCtrl {

    public static ShareAppWindowCtrl instance;

    public TextMeshProUGUI RewardCountText;
    /// <summary>
    /// Amount credited after a share. It stays 0 when the config item is missing.
    /// </summary>
    int _rewardCount = 0;
    /// <summary>
    /// Reset as a share starts, updated by OnApplicationFocus and polled by the share coroutine to
    /// detect the return to the app.
    /// </summary>
    bool isFocus = false;
    /// <summary>
    /// Blocks a second share coroutine while one is still waiting for focus.
    /// </summary>
    bool isProcessing = false;

    void Awake() {
        instance = this;
    }

    private void OnApplicationFocus(bool focus) {
        isFocus = focus;
    }

    public override void SetOptions(ClosableWindowOptions options) {
        base.SetOptions(options);

        _SetOptions(options as ShareAppWindowOptions);
    }

    void _SetOptions(ShareAppWindowOptions options) {

        ItemData itemData = Items.instance.GetItemByName("GAME_CONFIGS", "SHARE_APP_REWARD");

        if (itemData != null) {
            // Reads the integer at data → C → v in the item's data, falling back to 0 when the
            // path does not resolve.
            _rewardCount = Utils.GetInt(itemData.data, new List<string>() { "data", "C", "v" }, 0);
        }

        RewardCountText.text = _rewardCount.ToString();
    }

    public void OnClickShareButton() {

        AnalyticsController.instance.Track(
            "share_button_inside_window"
        );
        ShareText();
    }

    public override void Close() {
        base.Close();
        LocalStore.instance.SetData("shared_app", true);
        LocalStore.instance.OnChangedUserData();
    }


    public void ShareText() {
        // Extra taps while a share is pending are dropped, so the reward cannot be credited twice
        // by overlapping coroutines.
        if (!isProcessing) {
            StartCoroutine(ShareTextInAndroid());
        }
    }

    public IEnumerator ShareTextInAndroid() {
        string subject = "Best Military strategy game!";
        string body = "Play this strategic military game for free. Get WarTroops from the link below. \n\nEnjoy! \nhttps://play.google.com/store/apps/details?id=com.dralevia.wartroops&hl=en";
        isProcessing = true;
        isFocus = Application.isEditor;

        // In the editor no intent is sent and no focus is lost, so the reward is granted at once.
        if (!Application.isEditor) {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
            AndroidJavaObject unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share your high score");
            currentActivity.Call("startActivity", chooser);
        }

        // WaitUntil checks isFocus every frame. On a device the coroutine resumes only after
        // OnApplicationFocus has reported true, meaning the player came back from the chooser.
        yield return new WaitUntil(() => {
            return isFocus;
        });

        isProcessing = false;

        Dictionary<int, int> earnedRewards = new Dictionary<int, int>();
        // The reward is keyed by the coin id with _rewardCount as the amount; SceneController
        // applies it in the next call.
        earnedRewards.Add((int)ResourceItemIDs.COIN, _rewardCount);
        
        SceneController.instance.AddToEarnedRewards(earnedRewards);
        SceneController.instance.CheckAndUpdateEarnedRewards();

        // Close stores "shared_app" first, so the refreshed menu hides its share button.
        Close();

        MainMenuWindowCtrl.instance.Refresh();
    }
}
