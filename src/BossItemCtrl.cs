/*
 * One boss entry in the missions list. SetData stores the boss id, and LoadMissionDetails fills
 * the name, thumbnail, level bar, rewards and fight button from Items and LocalStore. When the
 * current level has no level data, the boss is shown as completed. Otherwise its rewards are
 * listed and the fight button is gated by player rank.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class BossItemCtrl : UIBehaviour
{
  //==PUBLIC FIELDS==
  public Image Thumb;
  public TextMeshProUGUI NameText;
  public ProgressPanelCtrl LevelProgressBar;
  public GameObject RewardsDetails;
  public GameObject RewardsPanel;
  public Button FightButton;
  public GameObject NeedPlayerRankPanel;
  public GameObject CompletedPanel;
  public TextMeshProUGUI NeedPlayerRankInfoText;
  public ResourceItemCtrl FightButtonResourceItem;
  public int bossId;
  //==PUBLIC MEMBERS==
  //Events
  public override void SetData (UIBehaviourOptions data)	{
    base.SetData (data);
    bossId = data.id;
    Refresh();
  }
  public void Refresh() {
    LoadMissionDetails();
  }

  public void OnClickFightButton() {
    // Pays the mission cost in fuel first. Only if payment succeeds does it close the missions
    // window and load the boss. The same resource and cost are shown on the button below.
    if (SceneController.instance.UseCost((int)Data.ResourceItemIDs.FUEL,Items.instance.missionCost)) {
      MissionsWindowCtrl.instance.Close();
      SceneController.instance.LoadBoss(bossId);
    }
  }

  public void LoadMissionDetails () {
    Data.BossItemData bossItem = Items.instance.GetBossItem(bossId);
    NameText.text = bossItem.name;
    Thumb.sprite = UIController.instance.GetSpriteByName(bossItem.renderData.thumbName);
    List<Data.UnitLevelItemData> bossLevels = Items.instance.GetBossLevels();
    int levelMax = bossLevels.Count;
    int currentLevel = LocalStore.instance.GetBossLevel(bossId);
    LevelProgressBar.SetText($"LEVEL {Mathf.Min(currentLevel, levelMax)}");
    // Progress is the current level over the number of levels; for example, level 3 of 10 gives
    // 0.3.
    LevelProgressBar.SetProgress((float)currentLevel / levelMax);
    Data.UnitLevelItemData rewardLevelData = Items.instance.GetBossLevelItem(currentLevel);
    // Null level data means every level is done, so the four panels switch on it. The fight and
    // rank panels are then refined by rank below.
    RewardsDetails.SetActive(rewardLevelData != null);
    FightButton.gameObject.SetActive(rewardLevelData != null);
    NeedPlayerRankPanel.SetActive(rewardLevelData != null);
    CompletedPanel.SetActive(rewardLevelData == null);
    //Set rewards
    if (rewardLevelData != null) {
      Dictionary<int,int> rewards = Items.instance.GetRewardsFromMission(bossId,Data.MissionType.BOSSES);
      if (rewards != null) {
        // Old reward entries are cleared only when a rewards dictionary exists; a null result
        // leaves the panel as it was.
        Utils.ClearAllChildren(RewardsPanel.transform);
        foreach (KeyValuePair<int, int> reward in rewards) {
          ResourceItemCtrl instance = Utils.CreateInstance(UIController.instance.ResourceItem.gameObject,RewardsPanel,true).GetComponent<ResourceItemCtrl>();
          instance.SetData(new ResourceItemOptions{
            itemId = reward.Key,
            count = reward.Value
          });
        }
      }
    }
    if (rewardLevelData == null) {
      //COMPLETED
      return;
    }
    // The unlock rank is looked up by the level data's itemId. For example, rank 4 against a
    // required 5 hides the fight button and shows "Need Player Rank 5".
    int requiredRank = bossItem.levelUnlocks[rewardLevelData.itemId];
    FightButton.gameObject.SetActive(LocalStore.instance.currentRank >= requiredRank);
    NeedPlayerRankPanel.SetActive(LocalStore.instance.currentRank < requiredRank);
    if (LocalStore.instance.currentRank < requiredRank) {
      NeedPlayerRankInfoText.text = $"Need Player Rank {requiredRank}";
    }
    FightButtonResourceItem.SetData(new ResourceItemOptions{
      count = Items.instance.missionCost,
      itemId = (int)Data.ResourceItemIDs.FUEL,
    });
  }
}
