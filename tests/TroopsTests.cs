/*
 * Drives the troops window on a fresh save and checks that deck edits, upgrades and hiring show
 * the same result on screen as in LocalStore. OpenTroops builds a save from JSON with a chosen
 * coin count and optional extra keys, opens the window and waits for the unit buttons. Select then
 * points the stats panel at one unit, so OnClickActionButton upgrades or hires that unit. Items
 * and Ids read the lists back from the shown components, so the asserts compare what is displayed.
 */
using System.Linq;
using Xunit;
using static Data;

public class TroopsTests
{
    // A player past the first mission starts at the main menu; the troops window builds its lists
    // a tenth of a second after it opens.
    static TroopsWindowCtrl OpenTroops(int coins, string prefs = "")
    {
        // The prefs text goes in just before the closing brace, so it must start with a comma and
        // hold whole key/value pairs, as the xp tests pass.
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"coin_count\":" + coins + prefs + "}"));
        UIController.instance.ShowTroopsWindow();
        // The wait is for unit buttons and not just the instance, because the lists are built
        // after a delay and Select would otherwise find no button.
        Game.Until(() => TroopsWindowCtrl.instance != null && TroopsWindowCtrl.instance.UnitsStatsComponent.DataList.GetComponentsInChildren<UnitItemButtonCtrl>().Any());
        return TroopsWindowCtrl.instance;
    }

    static DeckContentItemCtrl[] Items(DataListComponentCtrl list)
    {
        return list.GetComponentsInChildren<DeckContentItemCtrl>();
    }

    static int[] Ids(DataListComponentCtrl list, DeckContentItemCtrl.Type type)
    {
        // Filtering by type means that an entry of another kind in the same list never counts as a
        // unit id.
        return Items(list).Where(i => i.type == type).Select(i => i.itemId).ToArray();
    }

    [Fact]
    public void DeckAndReserveAreSeparateListsAndRemovingOrAddingMovesAUnitBetweenThem()
    {
        DeckContentsCtrl deck = OpenTroops(500).DeckContents;
        int[] inDeck = Ids(deck.TroopsDataList, DeckContentItemCtrl.Type.DECK_ITEM);
        // Order is ignored here, so the shown deck only has to hold the same ids as the stored
        // deck.
        Assert.Equal(LocalStore.instance.GetDeck().OrderBy(i => i), inDeck.OrderBy(i => i));
        Assert.Empty(inDeck.Intersect(Ids(deck.UnitsItemsDataList, DeckContentItemCtrl.Type.UNIT_ITEM)));

        // One remove must update both shown lists and the stored deck, as the three asserts after
        // it check.
        Items(deck.TroopsDataList).First(i => i.itemId == (int)SceneItemIDs.OFFICER).OnClickRemoveButton();

        Assert.DoesNotContain((int)SceneItemIDs.OFFICER, Ids(deck.TroopsDataList, DeckContentItemCtrl.Type.DECK_ITEM));
        Assert.Contains((int)SceneItemIDs.OFFICER, Ids(deck.UnitsItemsDataList, DeckContentItemCtrl.Type.UNIT_ITEM));
        Assert.DoesNotContain((int)SceneItemIDs.OFFICER, LocalStore.instance.GetDeck());

        Items(deck.UnitsItemsDataList).Single(i => i.itemId == (int)SceneItemIDs.OFFICER).OnClickThis();
        Assert.Contains((int)SceneItemIDs.OFFICER, Ids(deck.TroopsDataList, DeckContentItemCtrl.Type.DECK_ITEM));
        Assert.DoesNotContain((int)SceneItemIDs.OFFICER, Ids(deck.UnitsItemsDataList, DeckContentItemCtrl.Type.UNIT_ITEM));
        // Saving is checked on the raw preference string by substring only.
        Assert.Contains("57", UnityEngine.PlayerPrefs.GetString("troops", ""));
    }

    static UnitsStatsComponentCtrl Select(TroopsWindowCtrl window, int itemId)
    {
        UnitsStatsComponentCtrl stats = window.UnitsStatsComponent;
        // First throws if no button has this id, so the unit must already be listed.
        stats.DataList.GetComponentsInChildren<UnitItemButtonCtrl>().First(b => b.itemId == itemId).OnClickThis();
        return stats;
    }

    // The soldier's damage goes from 10 at level 0 toward 20 at level 5.
    [Theory]
    [InlineData(500, true)]
    [InlineData(50, false)]
    public void AnUpgradeCostsCoinsAndRaisesTheStatsOrSaysNoCoins(int coins, bool paid)
    {
        UnitsStatsComponentCtrl stats = Select(OpenTroops(coins), (int)SceneItemIDs.SOLDIER);
        Assert.Equal("10", stats.DamageItem.ValueText.text);
        stats.OnClickActionButton();

        Assert.Equal(paid ? 1 : 0, LocalStore.instance.GetItemLevel((int)SceneItemIDs.SOLDIER));
        // With 500 coins the first level costs 100 and leaves 400. With 50 coins nothing is taken.
        Assert.Equal(paid ? coins - 100 : coins, LocalStore.instance.coinCount);
        // The damage reads 12 after level 1, which fits 10 plus a fifth of the 10-point rise to
        // level 5.
        Assert.Equal(paid ? "12" : "10", stats.DamageItem.ValueText.text);
        if (!paid) Assert.Equal("No Coins!", MessageWindowCtrl.instance.MessageText.text);
    }

    // Level 4 needs rank 6 (1200 xp): at rank 5 the button gives way to the rank it needs.
    [Theory]
    [InlineData(1200, true)]
    [InlineData(800, false)]
    public void AHighLevelIsBoughtAtTheRankItNeedsAndNotBelow(int xp, bool shown)
    {
        // The item_level_56 key seeds level 3, so this purchase is for level 4.
        UnitsStatsComponentCtrl stats = Select(OpenTroops(1000, ",\"xp\":" + xp + ",\"item_level_56\":3"), (int)SceneItemIDs.SOLDIER);
        Assert.Equal(shown, stats.ActionButton.gameObject.activeSelf);
        Assert.Equal(shown ? "" : "Need Player Rank 6", stats.NeedPlayerRankInfoText.text);
        if (!shown) return;
        stats.OnClickActionButton();
        Assert.Equal(4, LocalStore.instance.GetItemLevel((int)SceneItemIDs.SOLDIER));
        // 1000 coins less the price leaves 200, so level 4 costs 800.
        Assert.Equal(200, LocalStore.instance.coinCount);
    }

    // The top level (5) bought shows the soldier at that level with no action left, and the main
    // menu still refreshes.
    [Fact]
    public void TheTopLevelIsBoughtAndLeavesNoActionWhileTheMenusStillRefresh()
    {
        UnitsStatsComponentCtrl stats = Select(OpenTroops(2000, ",\"xp\":1700,\"item_level_56\":4"), (int)SceneItemIDs.SOLDIER);
        stats.OnClickActionButton();
        Assert.Equal(5, LocalStore.instance.GetItemLevel((int)SceneItemIDs.SOLDIER));
        Assert.Contains("(Level 5)", stats.UnitNameText.text);
        Assert.False(stats.ActionPanel.activeSelf);
        // Refresh runs after a maxed unit, so the test fails if the main menu throws on it.
        MainMenuWindowCtrl.instance.Refresh();
    }

    // The machine gunner (59) is hired for 300 coins; until then the deck refuses it.
    [Theory]
    [InlineData(500, true)]
    [InlineData(100, false)]
    public void AUnitIsHiredForCoinsAndOnlyAHiredUnitJoinsTheDeck(int coins, bool hired)
    {
        TroopsWindowCtrl window = OpenTroops(coins);
        UnitsStatsComponentCtrl stats = Select(window, (int)SceneItemIDs.MACHINEGUNGUY);
        Assert.Equal("HIRE", stats.ActionLabel.text);
        stats.OnClickActionButton();
        Assert.Equal(hired, LocalStore.instance.IsTroopHired((int)SceneItemIDs.MACHINEGUNGUY));
        // With 500 coins hiring leaves 200. With 100 the price isn't met and the count stays the
        // same.
        Assert.Equal(hired ? coins - 300 : coins, LocalStore.instance.coinCount);

        DeckContentsCtrl deck = window.DeckContents;
        // Clicking a reserve item tries to add it to the deck. The store accepts only a hired unit
        // and otherwise shows the message.
        Items(deck.UnitsItemsDataList).Single(i => i.itemId == (int)SceneItemIDs.MACHINEGUNGUY).OnClickThis();
        Assert.Equal(hired, LocalStore.instance.GetDeck().Contains((int)SceneItemIDs.MACHINEGUNGUY));
        if (!hired) Assert.Equal("Troop is not hired!", MessageWindowCtrl.instance.MessageText.text);
    }
}
