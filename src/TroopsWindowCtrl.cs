/*
 * Opens the troops window. SetOptions calls Init, which records the singleton and, only when
 * SceneController exists, starts a short delayed setup. That setup builds the deck contents, sets
 * the stats panel to troop units and selects the first tab. The tab callback keeps the selected
 * tab index as a Tab value.
 */
using static Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TroopsWindowCtrl : ClosableWindowCtrl {

    public static TroopsWindowCtrl instance;

    public GameObject ItemButton;
    public Color CoinTextColorYellow;
    public Color CoinTextColorRed;

    public TabComponentCtrl TabComponent;
    public DeckContentsCtrl DeckContents;
    public UnitsStatsComponentCtrl UnitsStatsComponent;

    Tab selectedTab = Tab.TROOPS;

    public override void SetOptions(ClosableWindowOptions options) {

        base.SetOptions(options);

        Init();
    }

    public void Init() {
        // The singleton is set here, not in Awake, so it is set only once the window has been
        // opened through SetOptions.
        instance = this;

        if (SceneController.instance == null) return;

        StartCoroutine(_Init());
    }

    IEnumerator _Init() {

        // Waits a tenth of a second before building the child components.
        yield return new WaitForSeconds(0.1f);

        DeckContents.Init();
        UnitsStatsComponent.Init(UnitsStatsComponentCtrl.Type.TROOP);

        TabComponent.SelectTab(0);
    }

    public void OnSelectTab() {
        // The tab index maps by enum order: 0 is TROOPS and 1 is DECK.
        selectedTab = (Tab)TabComponent.selectedTabIndex;
    }

    
    enum Tab {
        TROOPS, DECK
    }
}
