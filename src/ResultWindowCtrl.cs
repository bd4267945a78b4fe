/*
 * Result window for a single-player mission. SetOptions fills in the title, spending and death
 * counts, the mission name, the reward and gift rows on victory, and an upgrade hint plus the
 * retry cost on defeat. It also works out how many coins a rewarded ad would add and keeps
 * the coin reward row so the ad callback can raise its shown count. The OK, retry and ad
 * buttons read that state to return to a menu, restart the mission after charging its cost, or pay
 * the ad bonus.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using static Data;

public class ResultWindowOptions : ClosableWindowOptions
{
  public bool victory;
}

public class ResultWindowCtrl : ClosableWindowCtrl
{
  public static ResultWindowCtrl instance;
  public GameObject Glare;
  public TextMeshProUGUI TitleText;
  public GameObject WingsLeft;
  public GameObject WingsRight;
  public TextMeshProUGUI SpentText;
  public TextMeshProUGUI DeathsText;
  public GameObject NextButton;
  public GameObject RetryButton;
  public TextMeshProUGUI MissionText;
  public GameObject RewardLabel;
  public GameObject RewardsPanel;
  public GameObject HintPanel;
  public GameObject GetRewardByAdPanel;
  public ResourceItemCtrl GetRewardByAdResourceItem;
  public ResourceItemCtrl RetryButtonResourceItem;
  public Color victoryColor;
  public Color defeatColor;
  /// <summary>
  /// Kept so OnClickOKButton can tell whether the mission was won.
  /// </summary>
  private ResultWindowOptions _options;
  private bool _isVictory;
  /// <summary>
  /// The reward row for coins, set only on victory when the rewards contain coins;
  /// OnClickGetButton adds the ad bonus to its shown count.
  /// </summary>
  private ResourceItemCtrl _coinResourceItem;
  /// <summary>
  /// The ad bonus: the coin reward multiplied by the config multiplier and truncated.
  /// </summary>
  private int _rewardByAdCount;

  private void Awake()
  {
    instance = this;
  }

  public override void SetOptions(ClosableWindowOptions options)
  {
    base.SetOptions(options);
    _SetOptions(options as ResultWindowOptions);
  }

  private void _SetOptions(ResultWindowOptions options)
  {
    _options = options;
    _isVictory = options.victory;
    TitleText.text = options.victory ? "Victory" : "Defeat";
    TitleText.color = options.victory ? victoryColor : defeatColor;
    WingsLeft.SetActive(options.victory);
    WingsRight.SetActive(options.victory);
    SpentText.text = SceneController.instance.totalExpense.ToString();
    DeathsText.text = SceneController.instance.deathCount.ToString();
    // Retry shows only on defeat, and in multiplayer both retry and next are hidden whatever the
    // result.
    RetryButton.SetActive(!options.victory);
    GameOverlayWindowCtrl.instance.DeactivateAllItemButtons();
    if (SceneController.instance.isOnMultiplayerMode)
    {
      RetryButton.SetActive(false);
      NextButton.SetActive(false);
    }

    if (SceneController.instance.currentMissionType == MissionType.CAMPAIGN)
    {
      MissionText.text = "MISSION " + SceneController.instance.currentMission.ToString();
    }
    else if (SceneController.instance.currentMissionType == MissionType.BOSSES)
    {
      BossItemData bossData = Items.instance.GetBossItem(SceneController.instance.currentMission);
      MissionText.text = "BOSS " + bossData.name;
    }
    // Rewards are looked up for the current mission and type in both outcomes, because the ad
    // bonus below is also computed from them.
    Dictionary<int, int> rewards = Items.instance.GetRewardsFromMission(SceneController.instance.currentMission, SceneController.instance.currentMissionType);
    if (options.victory && rewards != null)
    {
      RewardLabel.SetActive(true);
      // The reward panel is cleared before the reward rows are added; the gift rows below are
      // appended after them without another clear.
      Utils.ClearAllChildren(RewardsPanel.transform);
      foreach (KeyValuePair<int, int> entry in rewards)
      {
        int itemId = entry.Key;
        GameObject rewardItem = Utils.CreateInstance(UIController.instance.ResourceItem.gameObject, RewardsPanel);
        ResourceItemCtrl resourceItemCtrl = rewardItem.GetComponent<ResourceItemCtrl>();
        resourceItemCtrl.SetData(new ResourceItemOptions()
        {
          itemId = itemId,
          count = entry.Value
        });
        if (itemId == (int)ResourceItemIDs.COIN)
        {
          _coinResourceItem = resourceItemCtrl;
        }
      }
    }
    else
    {
      RewardLabel.SetActive(false);
    }
    Dictionary<int, int> gifts = Items.instance.GetGiftsFromMission(SceneController.instance.currentMission);
    if (options.victory && gifts != null)
    {
      foreach (KeyValuePair<int, int> entry in gifts)
      {
        int itemId = entry.Key;
        GameObject rewardItem = Utils.CreateInstance(UIController.instance.ResourceItem.gameObject, RewardsPanel);
        ResourceItemCtrl resourceItemCtrl = rewardItem.GetComponent<ResourceItemCtrl>();
        resourceItemCtrl.SetData(new ResourceItemOptions()
        {
          itemId = itemId,
          count = entry.Value
        });
      }
    }

    bool showHint = false;
    if (!options.victory)
    {
      // On defeat the hint appears if at least one unit in the deck is among the units that can be
      // upgraded.
      List<int> upgradeAvailableUnits = Items.instance.GetUpgradeAvailableUnits();
      if (upgradeAvailableUnits.Count > 0)
      {
        List<int> deckUnits = LocalStore.instance.GetDeck();
        foreach (int unitId in deckUnits)
        {
          if (upgradeAvailableUnits.Contains(unitId))
          {
            showHint = true;
          }
        }
      }
      // Shows the same cost that OnClickRetryButton spends.
      RetryButtonResourceItem.SetData(new ResourceItemOptions()
      {
        count = Items.instance.missionCost,
        itemId = (int)ResourceItemIDs.FUEL
      });
    }
    HintPanel.SetActive(showHint && !options.victory);


    // Starts at 0, so with no GET_REWARD_BY_AD_MULTIPLYER config the ad bonus is 0.
    float multiplier = 0f;
    ItemData multiplierConfig = Items.instance.GetItemByName("GAME_CONFIGS", "GET_REWARD_BY_AD_MULTIPLYER");
    if (multiplierConfig != null)
    {
      multiplier = Utils.GetFloat(multiplierConfig.data, new List<string> { "data", "C", "v" }, 0f);
    }
    if (rewards != null)
    {
      // A reward of 45 coins with multiplier 1.5 gives 67.5, truncated to 67; with no
      // coins the bonus is 0. When rewards is null, the bonus keeps its earlier value.
      _rewardByAdCount = (int)((rewards.ContainsKey((int)ResourceItemIDs.COIN) ? rewards[(int)ResourceItemIDs.COIN] : 0) * multiplier);
    }
    GetRewardByAdResourceItem.SetData(new ResourceItemOptions()
    {
      count = _rewardByAdCount,
      itemId = (int)ResourceItemIDs.COIN
    });
    // The ad offer shows only after a victory on a mission numbered above 3.
    GetRewardByAdPanel.SetActive(SceneController.instance.currentMission > 3 && options.victory);
  }

  public void OnClickOKButton()
  {
    // After a win on any mission but the first, the player goes back to the missions window;
    // otherwise to the main menu. The mission is unloaded and a non-reward ad shown either way.
    if (SceneController.instance.currentMission > 1 && _options.victory)
    {
      UIController.instance.ShowMissionsWindow();
    }
    else
    {
      UIController.instance.ShowMainMenuWindow();
    }
    SceneController.instance.UnloadMission();
    AdController.instance.ShowNonRewardAd();
    Close();
  }

  public void OnClickRetryButton()
  {
    // The restart happens only when UseCost pays the retry cost in fuel.
    if (SceneController.instance.UseCost((int)ResourceItemIDs.FUEL, Items.instance.missionCost))
    {
      AdController.instance.ShowNonRewardAd();
      SceneController.instance.RestartMission();
      Close();
    }
  }

  public void OnClickGetButton()
  {
    // Everything inside runs only when the rewarded ad callback fires. It hides the offer, adds
    // the bonus to the shown count (a row showing 50 with a bonus of 75 then shows 125), and
    // credits the bonus through AddToEarnedRewards.
    AdController.instance.ShowRewardAd(() =>
    {
      GetRewardByAdPanel.SetActive(false);
      Dictionary<int, int> rewards = new Dictionary<int, int>();
      rewards.Add((int)ResourceItemIDs.COIN, _rewardByAdCount);
      _coinResourceItem?.SetData(new ResourceItemOptions()
      {
        count = _coinResourceItem.data.count + _rewardByAdCount,
        itemId = (int)ResourceItemIDs.COIN
      });
      SceneController.instance.AddToEarnedRewards(rewards);
    });
  }
}
