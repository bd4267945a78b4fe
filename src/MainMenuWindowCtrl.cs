/*
 * Main menu window. Refresh runs on SetOptions and after a Play Games login attempt; it sets
 * button visibility from campaign wins, stored flags, fuel count and sign-in status. The daily
 * rewards button counts rewards unlocked by the current rank and shows "!" when any is ready.
 * Navigation buttons close the menu before UIController shows the next window, while rate, share
 * and the fuel ad button open their windows without closing the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainMenuWindowCtrl : ClosableWindowCtrl
{
  //==PUBLIC FIELDS==
  public static MainMenuWindowCtrl instance;
  public StateChangerCtrl SoundButtonStateChanger;
  public ResourcePanelCtrl CoinResourcePanel;
  public CountDownTimerCtrl FuelTimer;
  public NotifyButtonCtrl TroopsButton;
  public NotifyButtonCtrl TruckButton;
  public GameObject RateButton;
  public GameObject ShareButton;
  public GameObject GPGLoginButton;
  public GameObject LeaderboardButton;
  public NotifyButtonCtrl DailyRewardsButton;
  public NotifyButtonCtrl FuelRewardAdButton;
  public TextMeshProUGUI NicknameText;
  public TextMeshProUGUI RankText;
  public GameObject NewCampaignButton;

  //==PUBLIC MEMBERS==
  void Awake () {
    instance = this;
  }
  public override void SetOptions (ClosableWindowOptions options) {
    base.SetOptions(options);
    // Background music starts only if it is not already playing.
    SoundController.instance.PlayBGMIfNotExists();
    Refresh();
  }

  private IEnumerator _RefreshRateButton() {
    yield return new WaitForSeconds(1f);
  }

  public void Refresh() {
    RefreshUserProfile();
    RefreshDailyRewards();
    // Features unlock by campaign wins: troops at 2, truck at 7, rating at 10 and sharing at 15.
    // For example, with 6 wins troops shows and truck stays hidden.
    TroopsButton.gameObject.SetActive(LocalStore.instance.campaignWins >= 2);
    TruckButton.gameObject.SetActive(LocalStore.instance.campaignWins >= 7);
    int unitsCount = Items.instance.GetUpgradeAvailableUnits().Count;
    // The badge shows how many units can be upgraded and is hidden at zero.
    TroopsButton.ShowNotificationComponent(unitsCount > 0,unitsCount.ToString());
    TruckButton.ShowNotificationComponent(false,"");
    bool isAlreadyRated = LocalStore.instance.GetDataBool("rated_app",false);
    // The button stays hidden once the stored flag "rated_app" is true.
    RateButton.SetActive(!isAlreadyRated && LocalStore.instance.campaignWins >= 10);
    bool isAlreadyShared = LocalStore.instance.GetDataBool("shared_app",false);
    ShareButton.SetActive(!isAlreadyShared && LocalStore.instance.campaignWins >= 15);
    // The fuel ad offer appears only while fuel is 0 or 1.
    FuelRewardAdButton.gameObject.SetActive(LocalStore.instance.fuelCount < 2);
    // The sign-in button needs NOT_CONNECTED and at least 5 wins. The leaderboard needs CONNECTED,
    // so any other status hides both.
    GPGLoginButton.SetActive(PlayServicesController.instance.connectionStatus == PlayServicesController.ConnectionStatus.NOT_CONNECTED && LocalStore.instance.campaignWins >= 5);
    LeaderboardButton.SetActive(PlayServicesController.instance.connectionStatus == PlayServicesController.ConnectionStatus.CONNECTED);
  }

  public void RefreshUserProfile() {
    NicknameText.text = LocalStore.instance.nickname;
    RankText.text = $"RANK {LocalStore.instance.currentRank}";
  }

  public void OnClickMissionsButton() {
    Close();
    UIController.instance.ShowMissionsWindow();
  }

  public void OnClickMultiplayerButton() {
    Close();
    UIController.instance.ShowMultiplayerWindow();
  }

  public void OnClickRateButton() {
    UIController.instance.ShowRateAppWindow();
  }

  public void OnClickGPGLoginButton() {
    // Does nothing when already connected. The callback refreshes the menu whether or not login
    // succeeded.
    if (PlayServicesController.instance.connectionStatus == PlayServicesController.ConnectionStatus.CONNECTED)
      return;
    PlayServicesController.instance.Login((bool success) => {
      Refresh();
    },true);
    AnalyticsController.instance.Track("tap_gpg_login_button");
  }

  public void OnClickSettingsButton() {
    Close();
    UIController.instance.ShowSettingsWindow();
  }

  public void OnClickProfilePanel() {
    Close();
    UIController.instance.ShowProfileWindow();
  }

  public void OnClickShopButton() {
    Close();
    UIController.instance.ShowShopWindow();
  }

  public void OnClickTroopsButton() {
    Close();
    UIController.instance.ShowTroopsWindow();
  }

  public void OnClickTruckButton() {
    Close();
    UIController.instance.ShowTruckWindow();
  }

  public void RefreshDailyRewards() {
    int availableRewardsCount = 0;
    bool readyToCollect = false;
    // Rank-locked rewards are skipped. Readiness checks stop once one ready reward is found, while
    // counting continues.
    foreach (Data.DailyRewardItemData rewardData in Items.instance.GetAllDailyRewards()) {
      if (LocalStore.instance.currentRank < rewardData.unlockRank)
        continue;
      availableRewardsCount++;
      if ( ! readyToCollect && _IsRewardReadyToCollect(rewardData))
        readyToCollect = true;
    }
    // The button is hidden when no reward is unlocked at the current rank.
    DailyRewardsButton.gameObject.SetActive(availableRewardsCount >0);
    DailyRewardsButton.ShowNotificationComponent(readyToCollect,"!");
  }

  private bool _IsRewardReadyToCollect(Data.DailyRewardItemData rewardData) {
    DateTime lastCollectedDateTime = LocalStore.instance.GetLastCollectedTimeOfReward(rewardData.itemId);
    // DateTime.MinValue means never collected, which counts as ready. Otherwise elapsed whole
    // seconds are compared to the reward's time. For example, a reward with time 86400 collected
    // 20 hours ago has 72000 seconds elapsed and is not ready.
    if (!Utils.IsDateTimeEquals(lastCollectedDateTime,DateTime.MinValue)) {
      TimeSpan diff = DateTime.Now - lastCollectedDateTime;
      return (int)diff.TotalSeconds >= rewardData.time;
    }
    return true;
  }

  public void OnClickDailyRewardsButton() {
    Close();
    UIController.instance.ShowDailyRewardsWindow();
  }

  public void OnClickLeaderboardButton() {
    // The leaderboard UI is not opened while offline; a 2-second message shows instead.
    if (Application.internetReachability == NetworkReachability.NotReachable) {
      UIController.instance.ShowMessageWindow("No network connection!",2f);
      return;
    }
    PlayServicesController.instance.ShowLeaderboardUI();
  }

  public void OnClickAdButton() {
    AdController.instance.ShowRewardAd(() => {
      Debug.Log("Ad Show Success");
    });
  }

  public void OnClickShareButton() {
    UIController.instance.ShowShareAppWindow();
  }

  public void OnClickFuelRewardAdButton() {
    UIController.instance.ShowFuelRewardAdWindow();
  }
}
