/*
 * Draws one selectable unit button for the unit stats panel. SetData stores the id and the
 * requested selection, refreshes the lock, level, "new" and upgrade markers from the local store
 * and item data, and draws the button as unselected. When the options asked for selection, it
 * hands itself to the parent UnitsStatsComponentCtrl. Clicks are forwarded to the same parent.
 */
using static Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UnitItemButtonOptions : UIBehaviourOptions {
    public bool selected;
}

public class UnitItemButtonCtrl : UIBehaviour {

    public int itemId;
    public bool selected;
    public bool isLocked = false;

    public Image BG;
    public Image Thumb;
    public GameObject LockImage;
    public GameObject LevelPanel;
    public TextMeshProUGUI LevelText;
    public GameObject UpgradeNotification;
    public GameObject NewIndicator;

    public Sprite[] BGSprites;


    public override void SetData(UIBehaviourOptions data) {
        base.SetData(data);

        itemId = data.id;
        selected = (data as UnitItemButtonOptions).selected;

        // An unknown unit id leaves the button unrefreshed and never selects it.
        if (Items.instance.GetSceneItemById(itemId) == null) return;

        Refresh();
        // Every button starts with the unselected background; the parent's SelectItem is left to
        // mark the chosen one.
        SetSelected(false);

        if(selected) {
            GetComponentInParent<UnitsStatsComponentCtrl>().SelectItem(this);
        }
    }

    public void Refresh() {

        SceneItemData sceneItemData = Items.instance.GetSceneItemById(itemId);

        if (sceneItemData == null) return;

        // Vehicles unlock by campaign wins, and other units unlock by current rank, each compared
        // with the unit's unlockRank.
        isLocked = sceneItemData.isVehicle ? LocalStore.instance.campaignWins < sceneItemData.unlockRank : LocalStore.instance.currentRank < sceneItemData.unlockRank;
        Thumb.sprite = UIController.instance.GetSpriteByName(sceneItemData.renderData.thumbName);

        LockImage.SetActive(isLocked);

        int level = LocalStore.instance.GetItemLevel(itemId);
        // The level badge shows only from level 1 up.
        LevelPanel.SetActive(level > 0);
        LevelText.text = level.ToString();

        bool hired = LocalStore.instance.IsTroopHired(itemId);

        List<int> upgradesAvailable = Items.instance.GetUpgradeAvailableUnits();

        NewIndicator.SetActive(!hired && LocalStore.instance.IsTroopUnlocked(itemId));
        // The upgrade marker needs the unit to be hired and in the list of units with an upgrade
        // available. The "new" marker needs it to be unlocked but not hired.
        UpgradeNotification.SetActive(hired && upgradesAvailable.Contains(itemId));
    }

    public void SetSelected(bool isTrue) {
        // BGSprites must hold at least two sprites: index 0 for selected and index 1 for
        // unselected.
        BG.sprite = isTrue ? BGSprites[0] : BGSprites[1];
    }

    public void OnClickThis() {
        GetComponentInParent<UnitsStatsComponentCtrl>().OnClickUnitItemButton(this);
    }
}
