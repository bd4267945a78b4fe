/*
 * Renders one set of shop items. It looks up the market item for the id in its options and turns
 * each of the market item's ids into an options entry for a ShopItemCtrl card in its data list. It
 * then shows the set's name and a loading label while IAPController is not yet initialized.
 */
using static Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ShopSetItemCtrl : UIBehaviour {

    public ShopItemCtrl ShopItem;
    public TextMeshProUGUI TitleText;
    public DataListComponentCtrl DataList;
    public GameObject LoadingLabel;

    ShopWindowCtrl _parent;
    int _shopSetIndex;

    Dictionary<int, ShopItemCtrl> _cachedShopItems;

    public override void SetData(UIBehaviourOptions data) {
        base.SetData(data);

        int marketItemId = data.id;
        MarketItemData marketItemData = Items.instance.GetMarketItem(marketItemId);

        int[] shopItems = marketItemData.GetItems();

        List<UIBehaviourOptions> items = new List<UIBehaviourOptions>();

        // Each entry carries only the shop item id; ShopItemCtrl.SetData resolves the rest.
        for(int i = 0; i < shopItems.Length; i++) {
            UIBehaviourOptions itemOptions = new UIBehaviourOptions();
            itemOptions.id = shopItems[i];

            items.Add(itemOptions);
        }

        DataList.SetData(new DataListComponentOptions() {
            prefab = ShopItem,
            list = items
        });

        TitleText.text = marketItemData.name;

        // This check runs only when the set is rendered. The label hides once ShopWindowCtrl
        // re-renders after IAP initialization.
        LoadingLabel.SetActive(!IAPController.instance.IsInitialized());
    }
}
