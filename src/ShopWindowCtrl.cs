/*
 * Shows the shop as a data list of ShopSetItemCtrl rows, one per fixed market-set id. It renders
 * straight away when IAPController is already initialized and also subscribes to the
 * initialization event, so the rows are rebuilt with product prices once the store finishes
 * initializing.
 */
using static Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ShopWindowCtrl : ClosableWindowCtrl {

    public static ShopWindowCtrl instance;

    public ShopSetItemCtrl ShopSetItem;
    public DataListComponentCtrl DataList;

    bool initialized = false;

    Dictionary<int, ShopSetItemCtrl> _shopSetItems;

    void Awake() {
        instance = this;
    }

    public override void SetOptions(ClosableWindowOptions options) {
        base.SetOptions(options);

        // Rendering waits for IAP when it is not ready, so the cards are not built before product
        // prices are available.
        if (IAPController.instance.IsInitialized()) {
            Refresh();
        }
            

        // Removed first, so a reopened window holds one subscription.
        IAPController.instance.OnInitializedEvent -= OnInitializedEvent;
        IAPController.instance.OnInitializedEvent += OnInitializedEvent;
    }

    void OnDestroy() {
        IAPController.instance.OnInitializedEvent -= OnInitializedEvent;
    }

    public void Refresh() {
        RenderItems();
    }

    public void RenderItems() {

        // Market-set ids in display order; each becomes one ShopSetItemCtrl row.
        int[] listOfItemSets = new int[] { (int)ShopIDs.CRATE_LIST, (int)ShopIDs.CASH_LIST, (int)ShopIDs.GOLD_LIST };

        List<UIBehaviourOptions> list = new List<UIBehaviourOptions>();
        for(int i = 0; i < listOfItemSets.Length; i++) {
            UIBehaviourOptions itemOptions = new UIBehaviourOptions();
            itemOptions.id = listOfItemSets[i];

            list.Add(itemOptions);
        }

        DataList.SetData(new DataListComponentOptions() {
            prefab = ShopSetItem,
            list = list
        });
    }

    void OnInitializedEvent() {
        Refresh();
    }
}
