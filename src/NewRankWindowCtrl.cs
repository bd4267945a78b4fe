/*
 * Rank-up window. It shows the new rank and lists every unit that unlocks at exactly that rank.
 * The candidates are the item keys of UNIT_LIST, each looked up as a scene item and kept
 * when its unlockRank equals the level in NewLevelWindowOptions. Each kept unit is shown with an
 * UnlockedUnitItem prefab and added to the player's deck at that moment. The static instance also
 * makes the missions window refuse to start play.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using static Data;

public class NewLevelWindowOptions : ClosableWindowOptions
{
  /// <summary>
  /// The rank just reached; only units whose unlockRank equals it are listed.
  /// </summary>
  public int level;
}

public class NewRankWindowCtrl : ClosableWindowCtrl
{
  public static NewRankWindowCtrl instance;
  public GameObject UnlockedUnitItem;
  public TextMeshProUGUI RankText;
  public GameObject UnlockedUnitsPanel;


  public override void SetOptions(ClosableWindowOptions options)
  {
    instance = this;
    base.SetOptions(options);
    // The options are cast to NewLevelWindowOptions, which carries the rank level.
    _SetOptions(options as NewLevelWindowOptions);
  }

  private void _SetOptions(NewLevelWindowOptions options)
  {
    RankText.text = "Rank " + options.level.ToString();
    MarketItemData marketItem = Items.instance.GetMarketItem((int)MarketIDs.UNIT_LIST);
    List<int> unlockedUnitIds = new List<int>();
    foreach (KeyValuePair<int, int> entry in marketItem.items)
    {
      int unitID = entry.Key;
      SceneItemData unit = Items.instance.GetSceneItemById(unitID);
      if (unit.unlockRank == options.level)
      {
        unlockedUnitIds.Add(unitID);
      }
    }
    // The panel is cleared and rebuilt only when at least one unit matches the new rank.
    if (unlockedUnitIds.Count > 0)
    {
      Utils.ClearAllChildren(UnlockedUnitsPanel.transform);
      foreach (int unitID in unlockedUnitIds)
      {
        GameObject unlockedUnitItem = Utils.CreateInstance(UnlockedUnitItem, UnlockedUnitsPanel);
        unlockedUnitItem.GetComponent<UnlockedUnitItemCtrl>().SetData(new UnlockedUnitItemOptions()
        {
          itemId = unitID
        });
        // The unit goes into the deck as soon as this window shows it, before the player presses
        // OK.
        LocalStore.instance.AddToDeck(unitID);
      }
    }
  }
  /// <summary>
  /// An active missions window is closed and replaced by the main menu, and an active troops window
  /// is re-initialised so it shows the new units. The main menu is refreshed in every case before
  /// this window closes.
  /// </summary>
  public void OnClickOKButton()
  {
    if (MissionsWindowCtrl.instance != null)
    {
      if (MissionsWindowCtrl.instance.gameObject.activeSelf)
      {
        MissionsWindowCtrl.instance.Close();
        UIController.instance.ShowMainMenuWindow();
      }
    }
    if (TroopsWindowCtrl.instance != null)
    {
      if (TroopsWindowCtrl.instance.gameObject.activeSelf)
      {
        TroopsWindowCtrl.instance.Init();
      }
    }
    MainMenuWindowCtrl.instance.Refresh();
    Close();
  }
}
