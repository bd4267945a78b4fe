/*
 * Runs the settings window. Each time the window opens, SetOptions repaints the sound, music and
 * Play Games sign-in buttons from the current state held by SoundController and
 * PlayServicesController. It also shows the right-hand panel only in the development environment
 * and resets the click counter used by OnClickHackGPGButton. The toggle handlers flip a setting,
 * repaint its button and send an analytics event only when the setting turns off. The other
 * handlers pass work to other singletons: the local store, Main's restart, the UI controller's
 * feedback and login windows, and the leaderboard UI.
 */
using static Data;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class SettingsWindowCtrl : ClosableWindowCtrl {

    /// <summary>
    /// Assigned in Awake, so it points to whichever settings window woke most recently.
    /// </summary>
    public static SettingsWindowCtrl instance;

    public Image SoundEffectsButtonBG;
    public TextMeshProUGUI SoundEffectsButtonLabel;

    public Image MusicButtonBG;
    public TextMeshProUGUI MusicButtonLabel;


    public GameObject GPGSignInButton;
    public Image GPGSignInButtonBG;
    public TextMeshProUGUI GPGSignInButtonLabel;

    public GameObject RightContainer;

    /// <summary>
    /// Background colour captured from the sound button in Awake. The toggles use it as the "on"
    /// colour, so a button switched back on returns to its prefab look instead of staying red.
    /// </summary>
    Color _buttonColor;

    void Awake() {
        instance = this;

        _buttonColor = SoundEffectsButtonBG.color;
    }

    public override void SetOptions(ClosableWindowOptions options) {
        base.SetOptions(options);

        _SetOptions(options as SettingsWindowOptions);

        _RefreshMusicButton();
        _RefreshSoundEffectsButton();
        _RefreshGPGSignInButton();

        // The right-hand container is visible only when __Config.env is DEVELOPMENT and hidden in
        // every other environment.
        RightContainer.SetActive(__Config.env == Data.ENVIRONMENT.DEVELOPMENT);

        // Resetting the counter here means the eleven clicks that OnClickHackGPGButton needs start
        // over each time the window opens.
        _hackGPGClickCount = 0;

    }

    void _SetOptions(SettingsWindowOptions options) {

    }

    public void OnClickMainMenuButton() {
        
    }

    public void OnClickSoundEffectsButton() {
        // Passes the negation of the current state, so each click flips sound effects. The refresh
        // below then reads the new state back for the label and colour.
        SoundController.instance.SoundEffectsOn(!SoundController.instance.isSoundEffectsOn);
  
        _RefreshSoundEffectsButton();

        // Only the switch to off is tracked; turning sound effects back on sends no event.
        if (!SoundController.instance.isSoundEffectsOn) {
            AnalyticsController.instance.Track(
                "sound_fx_off"
            );
        }

    }

    void _RefreshSoundEffectsButton() {
        // "On" keeps the captured button colour and "Off" turns red; the music button below uses
        // the same rule.
        SoundEffectsButtonBG.color = SoundController.instance.isSoundEffectsOn ? _buttonColor : Color.red;
        SoundEffectsButtonLabel.text = SoundController.instance.isSoundEffectsOn ? "On" : "Off";
    }

    public void OnClickMusicButton() {
        SoundController.instance.MusicOn(!SoundController.instance.isMusicOn);

        _RefreshMusicButton();

        if (!SoundController.instance.isMusicOn) {
            AnalyticsController.instance.Track(
                "music_button_off"
            );
        }

    }

    void _RefreshMusicButton() {
        MusicButtonBG.color = SoundController.instance.isMusicOn ? _buttonColor : Color.red;
        MusicButtonLabel.text = SoundController.instance.isMusicOn ? "On" : "Off";
    }

    void _RefreshGPGSignInButton() {
        // Green only when CONNECTED. The label reads "Connecting" for CONNECTING, "Connected" for
        // CONNECTED and "Connect" for any other status.
        GPGSignInButtonBG.color = PlayServicesController.instance.connectionStatus == PlayServicesController.ConnectionStatus.CONNECTED ? Color.green : _buttonColor;
        string txt = "Connect";
        if (PlayServicesController.instance.connectionStatus == PlayServicesController.ConnectionStatus.CONNECTING) {
            txt = "Connecting";
        } else if (PlayServicesController.instance.connectionStatus == PlayServicesController.ConnectionStatus.CONNECTED) {
            txt = "Connected";
        }
        GPGSignInButtonLabel.text = txt;
    }

    public void OnClickGPGSignInButton() {
        // A CONNECTING status is shown as "Connecting", and clicks during it do nothing.
        if (PlayServicesController.instance.connectionStatus == PlayServicesController.ConnectionStatus.CONNECTING) {
            return;
        }

        if (PlayServicesController.instance.connectionStatus == PlayServicesController.ConnectionStatus.NOT_CONNECTED) {
            // NOT_CONNECTED starts a login and any other non-NULL status starts a logout. Each
            // callback repaints the button when its call reports back, and the refresh at the end
            // of this method repaints at once with the status that holds right after the call.
            PlayServicesController.instance.Login(delegate (bool success) {
                _RefreshGPGSignInButton();
            }, true);
        } else {
            PlayServicesController.instance.Logout(delegate () {
                _RefreshGPGSignInButton();
            });
        }

        _RefreshGPGSignInButton();
    }

    public void OnClickPrivacyPolicyButton() {
        Application.OpenURL("https://policies.example/PrivacyPolicy.rtf");
    }

    public void OnClickFeedbackButton() {
        Close();
        UIController.instance.ShowFeedbackWindow();
    }

    public void OnClickResetButton() {
        LocalStore.instance.ResetLocalStore();
    }

    public override void Close() {
        base.Close();
    }


    public void OnClickSaveButton() {
        // Links the local store with the fixed test UID from __Config, not with a signed-in
        // account.
        LocalStore.instance.LinkWithGooglePlayGames(__Config.TEST_GPG_UID);
    }

    public void OnClickRestartAppButton() {
        Main.instance.Restart(false);
    }

    public void OnClickSimulateButton() {
        
        Close();
        UIController.instance.ShowLoginWindow();
    }

    public void OnClickTestSignInGPGButton() {

    }

    public void OnClickTestButton() {
    }

    public void OnClickTest2Button() {
        DateTime startTime;
        if (!DateTime.TryParse(PlayerPrefs.GetString("test_time"), out startTime)) startTime = System.DateTime.Now;
        
        // Logs the seconds component (0–59) of the elapsed time taken mod 10; for example, 1
        // minute 37 seconds logs 7.
        Debug.Log((System.DateTime.Now.Subtract(startTime)).Seconds % 10);
        PlayServicesController.instance.ShowLeaderboardUI();
    }

    public void OnClickHackGPGButton() {
        _hackGPGClickCount++;

        // Opens the leaderboard on the eleventh click and on every click after it, until
        // SetOptions resets the counter.
        if (_hackGPGClickCount > 10) {
            PlayServicesController.instance.ShowLeaderboardUI();
        }
    }

    int _hackGPGClickCount = 0;
}
