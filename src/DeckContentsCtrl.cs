/*
 * Builds the deck editing screen from two data lists: the units that can be added and the current
 * deck with empty slots after it. Both lists are rebuilt from the local store each time the
 * component is enabled or the deck changes. Adding checks that the troop is hired, and removing
 * takes it out of the deck. Each change re-renders both lists, so a unit moves from one list to
 * the other.
 */
using static Data;
using System.Collections.Generic;
using UnityEngine;

public class DeckContentsCtrl : MonoBehaviour {

    public DeckContentItemCtrl DeckContentItem;

    public DataListComponentCtrl TroopsDataList;
    public DataListComponentCtrl UnitsItemsDataList;

    public GameObject UnitsContainer;
    public GameObject TroopsContainer;

    public void Init() {
        RenderUnitItems();
        RenderTroops();
    }

    void OnEnable() {
        // Skips the first enable when UIController does not exist yet; TroopsWindowCtrl calls Init
        // later instead.
        if (UIController.instance == null) return;
        Init();
    }

    public void RenderUnitItems() {
        UnitsItemsDataList.Clear();

        // The UNIT_LIST market item supplies the full unit list in its display order.
        int[] unitItems = Items.instance.GetMarketItem((int)MarketIDs.UNIT_LIST).GetItems();

        List<int> deck = LocalStore.instance.GetDeck();

        List<UIBehaviourOptions> list = new List<UIBehaviourOptions>();
        for (int i = 0; i < unitItems.Length; i++) {
            int unitItemId = unitItems[i];
            // The mask never appears, and units already in the deck are left out of this list.
            if (unitItemId == (int)SceneItemIDs.MASK || deck.Contains(unitItemId)) continue;

            SceneItemData sceneItemData = Items.instance.GetSceneItemById(unitItemId);

            DeckContentItemOptions itemOptions = new DeckContentItemOptions();
            itemOptions.id = unitItemId;
            itemOptions.type = DeckContentItemCtrl.Type.UNIT_ITEM;
            // Interactability here depends on rank. A unit still below its unlock rank is drawn at
            // half opacity.
            itemOptions.interactable = !deck.Contains(unitItemId) && LocalStore.instance.currentRank >= sceneItemData.unlockRank;
            list.Add(itemOptions);
        }

        UnitsItemsDataList.SetData(new DataListComponentOptions() {
            prefab = DeckContentItem,
            list = list
        });

        // Walking the ids from last to first and moving each tile to the front leaves the tiles in
        // market order. For ids a, b and c, the order becomes c, then b c, then a b c.
        for (int i = unitItems.Length - 1; i >= 0; i--) {
            UIBehaviour itemCtrl = UnitsItemsDataList.GetItem(unitItems[i]);

            if (itemCtrl != null) {
                itemCtrl.transform.SetAsFirstSibling();
            }
        }
    }

    public void RefreshUnitItems() {
    }

    public void RenderTroops() {
        TroopsDataList.Clear();

        List<UIBehaviourOptions> list = new List<UIBehaviourOptions>();

        List<int> deck = LocalStore.instance.GetDeck();

        // An empty deck gets the soldier added, and the method runs again so the list is built from
        // the new deck.
        if(deck.Count > 0) {
            foreach (int i in deck) {
                // The mask gets no tile but still counts toward deck.Count in the slot maths below.
                if (i == (int)SceneItemIDs.MASK) continue;

                DeckContentItemOptions itemOptions = new DeckContentItemOptions();
                itemOptions.id = i;
                itemOptions.type = DeckContentItemCtrl.Type.DECK_ITEM;
                list.Add(itemOptions);
            }
        } else {
            LocalStore.instance.AddToDeck((int)SceneItemIDs.SOLDIER);
            RenderTroops();

            return;
        }

        // Free slots equal troopsSlots minus the deck size. For example, 5 slots with 3 deck
        // entries add 2 empty tiles with ids 0 and -1.
        if(Items.instance.troopsSlots - deck.Count > 0) {
            for (int i = 0; i < Items.instance.troopsSlots - deck.Count; i++) {

                DeckContentItemOptions itemOptions = new DeckContentItemOptions();
                itemOptions.id = -i;
                itemOptions.type = DeckContentItemCtrl.Type.EMPTY;
                list.Add(itemOptions);
            }
        }

        TroopsDataList.SetData(new DataListComponentOptions() {
            prefab = DeckContentItem,
            list = list
        });

        // Sorts the deck tiles into market order in the same way as the unit list; empty slots
        // keep their place after them.
        int[] unitItems = Items.instance.GetMarketItem((int)MarketIDs.UNIT_LIST).GetItems();

        for (int i = unitItems.Length - 1; i >= 0; i--) {
            UIBehaviour itemCtrl = TroopsDataList.GetItem(unitItems[i]);

            if (itemCtrl != null) {
                itemCtrl.transform.SetAsFirstSibling();
            }
        }
    }

    public void OnClickUnitItem(int itemId) {

        // Only hired troops can be added; any other troop shows a two-second message instead.
        if (LocalStore.instance.IsTroopHired(itemId)) {
            LocalStore.instance.AddToDeck(itemId);
            RenderUnitItems();
            RenderTroops();
          
        } else {
            UIController.instance.ShowMessageWindow("Troop is not hired!", 2f);
        }
    }

    public void OnClickRemoveUnitItem(int itemId) {
        LocalStore.instance.RemoveFromDeck(itemId);
        // Removes the tile from the list straight away before both lists are rebuilt from the
        // updated deck.
        TroopsDataList.Remove(itemId);

        RenderUnitItems();
        RenderTroops();
    }
}
