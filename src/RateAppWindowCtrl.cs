/*
 * Rate-the-app window. It offers an amount of coins read from the GAME_CONFIGS entry
 * RATE_APP_REWARD. Pressing rate credits that amount, opens the store page, and records the
 * rated_app flag in LocalStore before closing.
 */
using static Data;
using TMPro;
using UnityEngine;

public class RateAppWindowOptions : ClosableWindowOptions
{

}

public class RateAppWindowCtrl : ClosableWindowCtrl
{
  public static RateAppWindowCtrl instance;
  public TextMeshProUGUI RewardCountText;
  /// <summary>
  /// Filled in by _SetOptions and paid out by OnClickRateButton.
  /// </summary>
  private int _rewardCount;

  void Awake()
  {
    instance = this;
  }

  public override void SetOptions(ClosableWindowOptions options)
  {
    base.SetOptions(options);
    _SetOptions(options as RateAppWindowOptions);
  }

  private void _SetOptions(RateAppWindowOptions options)
  {
    ItemData item = Items.instance.GetItemByName("GAME_CONFIGS", "RATE_APP_REWARD");
    // If the config item is missing, _rewardCount keeps its earlier value, which is 0 on a fresh
    // window.
    if (item != null)
    {
      _rewardCount = Utils.GetInt(item.data, new System.Collections.Generic.List<string> { "data", "C", "v" }, 0);
    }
    RewardCountText.text = _rewardCount.ToString();
  }

  public void OnClickRateButton()
  {
    // The reward is credited through AddToEarnedRewards and then CheckAndUpdateEarnedRewards, in
    // that order, before the store page is opened.
    System.Collections.Generic.Dictionary<int, int> rewards = new System.Collections.Generic.Dictionary<int, int>();
    rewards.Add((int)ResourceItemIDs.COIN, _rewardCount);
    SceneController.instance.AddToEarnedRewards(rewards);
    SceneController.instance.CheckAndUpdateEarnedRewards();
    Application.OpenURL("https://play.google.com/store/apps/details?id=com.dralevia.wartroops&hl=en");
    // The rated_app flag is saved and OnChangedUserData is called; the main menu is then
    // refreshed.
    LocalStore.instance.SetData("rated_app", true);
    LocalStore.instance.OnChangedUserData();
    AnalyticsController.instance.Track("rate_button_inside_window");
    MainMenuWindowCtrl.instance.Refresh();
    Close();
  }
}
