/*
 * Draws one tile in the troop deck screen, either as a unit that can be added, a unit already in
 * the deck or an empty deck slot. SetData stores the id and kind from DeckContentItemOptions, and
 * Refresh reloads the unit data to set the thumbnail, price colour, lock and new markers. It also
 * shows or hides the drag panel, price and remove button for the tile kind. Clicks go to the
 * nearest DeckContentsCtrl above the tile.
 */
using static Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class DeckContentItemOptions : UIBehaviourOptions {
    public DeckContentItemCtrl.Type type;
    /// <summary>
    /// Affects only the tile's transparency through SetInteractable, not whether it responds to
    /// clicks.
    /// </summary>
    public bool interactable = true;
}

public class DeckContentItemCtrl : UIBehaviour {

    public Image Thumb;
    public TextMeshProUGUI PriceText;
    public GameObject DragNDropPanel;
    public GameObject RemoveButton;
    public CanvasGroup CanvasGroup;
    public GameObject LockImage;
    public GameObject NewIndicator;

    public int itemId;
    public Type type = Type.UNIT_ITEM;
    public SceneItemData itemData;

    public enum Type {
        UNIT_ITEM, DECK_ITEM, EMPTY
    }

    public override void SetData(UIBehaviourOptions data) {
        base.SetData(data);

        itemId = data.id;
        // The options must be DeckContentItemOptions; any other type gives null here.
        type = (data as DeckContentItemOptions).type;
        SetInteractable((data as DeckContentItemOptions).interactable);
        
        Refresh();
    }

    public void Refresh() {
        // Both markers are cleared first, so empty slots and unknown ids never show them.
        LockImage.SetActive(false);
        NewIndicator.SetActive(false);

        itemData = Items.instance.GetSceneItemById(itemId);

        if (itemData != null) {
            Thumb.sprite = UIController.instance.GetSpriteByName(itemData.renderData.thumbName);
            if (PriceText != null) PriceText.text = itemData.cost.cost.ToString();

            // A cost in courage points or rage points uses that resource's colour. Other
            // types keep the text colour they already had.
            if(itemData.cost.costType == (int)ResourceItemIDs.COURAGE_POINTS) {
                PriceText.color = UIController.instance.couragePointsColor;
            } else
            if (itemData.cost.costType == (int)ResourceItemIDs.RAGE_POINTS) {
                PriceText.color = UIController.instance.ragePointsColor;
            }

            // The lock shows while the player's current rank is below the unit's unlock rank.
            LockImage.SetActive(LocalStore.instance.currentRank < itemData.unlockRank);

            bool hired = LocalStore.instance.IsTroopHired(itemId);

            // The "new" marker shows for a unit that is unlocked but not yet hired.
            NewIndicator.SetActive(!hired && LocalStore.instance.IsTroopUnlocked(itemId));
        }

        // EMPTY tiles hide the thumbnail. Only UNIT_ITEM tiles show the price and the drag panel
        // (when the unit allows drag and drop), and only DECK_ITEM tiles show the remove button.
        Thumb.gameObject.SetActive(type != Type.EMPTY);
        DragNDropPanel.SetActive(itemData != null && itemData.dragAndDrop && type == Type.UNIT_ITEM);
        PriceText.gameObject.SetActive(type == Type.UNIT_ITEM);
        RemoveButton.SetActive(type == Type.DECK_ITEM);
    }

    public void OnClickThis() {
        // Finds the owning deck controller by walking up the hierarchy, so the tile must sit under
        // a DeckContentsCtrl.
        GetComponentInParent<DeckContentsCtrl>().OnClickUnitItem(itemId);
    }

    public void OnClickRemoveButton() {
        GetComponentInParent<DeckContentsCtrl>().OnClickRemoveUnitItem(itemId);
    }


    public void SetInteractable(bool isInteractable) {
        // A non-interactable tile is drawn at half opacity.
        CanvasGroup.alpha = isInteractable ? 1f : 0.5f;
    }
}
