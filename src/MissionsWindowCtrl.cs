/*
 * Runs the mission-selection window. It lists campaign sets or bosses in a scrolling data list,
 * shows the selected campaign mission's rewards and entry cost, and starts that mission after
 * charging the cost. SetOptions calls Init, which publishes the static instance and renders the
 * page for selectedMissionType; the tab component switches the type through SelectMissionType and
 * then calls RenderPage again. OnClickMissionItem stores selectedItem and fills the rewards panel
 * through LoadMissionDetails, and the play and finish buttons read that same selectedItem.
 * LocalStore.campaignWins decides which missions can be picked and which reward table is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using static Data;

public class MissionsWindowCtrl : ClosableWindowCtrl
{
  /// <summary>
  /// Set by Init and read by the tab component and the rank-up window, which closes this window
  /// when it is active.
  /// </summary>
  public static MissionsWindowCtrl instance;
  public const int countsPerPage = 18;
  public CampaignSetItemCtrl CampaignSetItem;
  public BossItemCtrl BossItem;
  public DataListComponentCtrl DataList;
  public ScrollRect ScrollView;
  public GameObject MiddleContainer;
  public Button RightButton;
  public Button LeftButton;
  public GameObject ComingSoonLabel;
  public TextMeshProUGUI MissionText;
  public GameObject BottomContainer;
  public GameObject RewardsPanel;
  public ResourceItemCtrl PlayButtonResourceItem;
  public GameObject FinishButton;
  /// <summary>
  /// Chooses which of the three render paths RenderPage takes; SelectMissionType keeps it in step
  /// with SceneController.currentMissionType.
  /// </summary>
  public MissionType selectedMissionType;
  /// <summary>
  /// The highlighted campaign item; RenderCampaign scrolls to it, and the play and finish buttons
  /// act on its mission number.
  /// </summary>
  public CampaignItemCtrl selectedItem;

  void Awake()
  {
  }

  public override void SetOptions(ClosableWindowOptions options)
  {
    base.SetOptions(options);
    Init();
  }

  /// <summary>
  /// When Items.instance is not loaded yet, this returns before anything is set, so instance stays
  /// unset and nothing is rendered.
  /// </summary>
  public void Init()
  {
    if (Items.instance == null)
    {
      return;
    }
    instance = this;
    RenderPage();
    SoundController.instance.PlayBGMIfNotExists();
    // The finish button is visible only in the DEVELOPMENT environment.
    FinishButton.SetActive(__Config.env == ENVIRONMENT.DEVELOPMENT);
  }

  public void RenderPage()
  {
    // The list is cleared before every render, so a tab switch replaces the old entries instead of
    // adding to them.
    DataList.Clear();
    if (selectedMissionType == MissionType.CAMPAIGN)
    {
      RenderCampaign();
    }
    else if (selectedMissionType == MissionType.BOSSES)
    {
      RenderBosses();
    }
    else if (selectedMissionType == MissionType.CHALLENGES)
    {
      RenderChallenges();
    }
    ScrollView.content.GetComponent<HorizontalLayoutGroup>().spacing = 0.03f;
  }

  public void RenderCampaign()
  {
    ComingSoonLabel.SetActive(false);
    BottomContainer.SetActive(true);
    List<UIBehaviourOptions> data = new List<UIBehaviourOptions>();
    // Each entry stands for a set of ten missions, and integer division drops any remainder: 95
    // missions give 9 entries with ids 0 to 8.
    for (int i = 0; i < Items.instance.missionsCount / 10; i++)
    {
      UIBehaviourOptions itemOptions = new UIBehaviourOptions();
      itemOptions.id = i;
      data.Add(itemOptions);
    }
    DataList.SetData(new DataListComponentOptions()
    {
      prefab = CampaignSetItem,
      list = data
    });
    // Scrolls the list back to the mission that was selected before the re-render.
    if (selectedItem != null)
    {
      FocusToItem(selectedItem);
    }
  }

  public void RenderBosses()
  {
    ComingSoonLabel.SetActive(false);
    BottomContainer.SetActive(false);
    // Boss ids come from the items of BOSS_LIST, and each id becomes the id of one list
    // entry.
    int[] bossIds = Items.instance.GetMarketItem((int)MarketIDs.BOSS_LIST).GetItems();
    List<UIBehaviourOptions> data = new List<UIBehaviourOptions>();
    for (int i = 0; i < bossIds.Length; i++)
    {
      UIBehaviourOptions itemOptions = new UIBehaviourOptions();
      itemOptions.id = bossIds[i];
      data.Add(itemOptions);
    }
    DataList.SetData(new DataListComponentOptions()
    {
      prefab = BossItem,
      list = data
    });
  }

  public void RenderChallenges()
  {
    // The challenges tab only shows the coming-soon label and hides the bottom bar, leaving the
    // cleared list empty.
    ComingSoonLabel.SetActive(true);
    BottomContainer.SetActive(false);
  }

  public void FocusToItem(CampaignItemCtrl missionItem)
  {
    StartCoroutine(_FocusToItem(missionItem));
  }

  /// <summary>
  /// Waits 0.2 seconds before moving the scroll position, then sets it to the mission's share of
  /// all missions. With 100 missions, mission 25 gives 0.25, and mission 1 is treated as 0 so the
  /// list starts at its left edge.
  /// </summary>
  private IEnumerator _FocusToItem(CampaignItemCtrl missionItem)
  {
    yield return new WaitForSeconds(0.2f);
    float position = (missionItem.mission == 1 ? 0 : missionItem.mission) / (Items.instance.missionsCount * 1f);
    ScrollView.horizontalNormalizedPosition = position;
  }

  public void OnClickMissionItem(CampaignItemCtrl missionItem)
  {
    // Clicking the item that is already selected does nothing, so its details are not rebuilt.
    if (missionItem == selectedItem)
    {
      return;
    }
    // In production only missions up to one past the last win can be picked: with campaignWins 4,
    // missions 1 to 5 respond.
    if (__Config.env == ENVIRONMENT.PRODUCTION)
    {
      if (missionItem.mission > LocalStore.instance.campaignWins + 1)
      {
        return;
      }
    }
    // An item whose label reads "More" is a placeholder, so it shows a message and does not become
    // the selection.
    if (missionItem.MissionText.text == "More")
    {
      UIController.instance.ShowMessageWindow("New missions coming soon!", 3f);
      return;
    }
    if (selectedItem != null)
    {
      selectedItem.SetSelected(false);
    }
    missionItem.SetSelected(true);
    selectedItem = missionItem;
    LoadMissionDetails();
  }

  public void LoadMissionDetails()
  {
    // The play-cost display at the end is set even when no mission data is found for the number.
    MissionItemData missionItem = Items.instance.GetMissionItem(selectedItem.mission);
    if (missionItem != null)
    {
      MissionText.text = "MISSION " + selectedItem.mission.ToString();
      Utils.ClearAllChildren(RewardsPanel.transform);
      // A mission that is already won shows its subRewards table, and any other mission shows its
      // full rewards. With campaignWins 4, mission 4 shows subRewards while mission 5 shows
      // rewards.
      Dictionary<int, int> rewards = selectedItem.mission <= LocalStore.instance.campaignWins ? missionItem.subRewards : missionItem.rewards;
      foreach (KeyValuePair<int, int> entry in rewards)
      {
        GameObject rewardItem = Utils.CreateInstance(UIController.instance.ResourceItem.gameObject, RewardsPanel);
        ResourceItemCtrl resourceItemCtrl = rewardItem.GetComponent<ResourceItemCtrl>();
        resourceItemCtrl.SetData(new ResourceItemOptions()
        {
          itemId = entry.Key,
          count = entry.Value
        });
      }
      // Gifts are added after the rewards only for missions not yet won, so with campaignWins 4,
      // mission 5 lists its gifts and mission 4 does not.
      bool isFirstWin = selectedItem.mission > LocalStore.instance.campaignWins;
      if (isFirstWin)
      {
        foreach (KeyValuePair<int, int> entry in missionItem.gifts)
        {
          GameObject rewardItem = Utils.CreateInstance(UIController.instance.ResourceItem.gameObject, RewardsPanel);
          ResourceItemCtrl resourceItemCtrl = rewardItem.GetComponent<ResourceItemCtrl>();
          resourceItemCtrl.SetData(new ResourceItemOptions()
          {
            itemId = entry.Key,
            count = entry.Value
          });
        }
      }
    }
    // Shows the entry cost as missionCost of fuel, the same pair that OnClickPlayButton
    // spends.
    PlayButtonResourceItem.SetData(new ResourceItemOptions()
    {
      count = Items.instance.missionCost,
      itemId = (int)ResourceItemIDs.FUEL
    });
  }

  public void OnClickRightButton()
  {
  }

  public void OnClickLeftButton()
  {

  }

  public void OnClickPlayButton()
  {
    // The win check here applies in every environment, unlike the production-only check in
    // OnClickMissionItem.
    if (selectedItem == null || selectedItem.mission > LocalStore.instance.campaignWins + 1)
    {
      return;
    }
    // Play is blocked while a collect-rewards or rank-up window instance exists.
    if (CollectRewardsWindowCtrl.instance != null)
    {
      return;
    }
    if (NewRankWindowCtrl.instance != null)
    {
      return;
    }
    // The window closes and the mission loads only when UseCost reports that the cost in fuel
    // was paid.
    if (SceneController.instance.UseCost((int)ResourceItemIDs.FUEL, Items.instance.missionCost))
    {
      Close();
      SceneController.instance.LoadCampaign(selectedItem.mission);
    }
  }

  /// <summary>
  /// Marks every campaign mission from the one after the last win up to the selected one as won,
  /// adding each mission's rewards along the way, and then reopens this window so the list shows
  /// the new progress.
  /// </summary>
  public void OnClickFinishButton()
  {
    // Starts at 1, so the coins are left unscaled when the GAME_CONFIGS entry is missing.
    float multiplier = 1f;
    ItemData multiplierConfig = Items.instance.GetItemByName("GAME_CONFIGS", "GET_REWARD_BY_AD_MULTIPLYER");
    if (multiplierConfig != null)
    {
      multiplier = Utils.GetFloat(multiplierConfig.data, new List<string> { "data", "C", "v" }, 0f);
    }
    if (selectedItem != null && SceneController.instance.currentMissionType == MissionType.CAMPAIGN)
    {
      int selectedMission = selectedItem.mission;
      // Only runs when the selected mission is beyond the last win and below 100.
      if (LocalStore.instance.campaignWins < selectedMission && selectedMission < 100)
      {
        // With campaignWins 2 and mission 5 selected, missions 3, 4 and 5 are credited in turn,
        // and the coins in each reward table are multiplied and truncated to an integer.
        for (int i = LocalStore.instance.campaignWins + 1; i <= selectedMission; i++)
        {
          Dictionary<int, int> rewards = Items.instance.GetRewardsFromMission(i, MissionType.CAMPAIGN);
          if (rewards.ContainsKey((int)ResourceItemIDs.COIN))
          {
            rewards[(int)ResourceItemIDs.COIN] = (int)(rewards[(int)ResourceItemIDs.COIN] * multiplier);
          }
          SceneController.instance.AddToEarnedRewards(rewards);
          // campaignWins moves forward once per credited mission, so it ends equal to the selected
          // mission.
          LocalStore.instance.campaignWins = i;

          TutorialItemData tutorialItem = Items.instance.GetTutorialItem(i);
          if (tutorialItem != null)
          {
            LocalStore.instance.MarkTutorialAsPlayed(tutorialItem.itemId);
          }
        }
        // The rewards collected in the loop are handed to CheckAndUpdateEarnedRewards once, after
        // every mission has been credited.
        SceneController.instance.CheckAndUpdateEarnedRewards();
        Close();
        UIController.instance.ShowMissionsWindow();
      }
    }
  }

  public void SelectMissionType(MissionType missionType)
  {
    selectedMissionType = missionType;
    // Also sets the scene's current type, which OnClickFinishButton and the pause and result
    // windows read.
    SceneController.instance.currentMissionType = missionType;
  }
}
