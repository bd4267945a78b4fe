using System.Linq;
using Xunit;

public class TroopsTests
{
    // A player past the first mission starts at the main menu; the troops window builds its lists
    // a tenth of a second after it opens.
    static TroopsWindowCtrl OpenTroops(int coins)
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"coin_count\":" + coins + "}"));
        UIController.instance.ShowTroopsWindow();
        Game.Until(() => TroopsWindowCtrl.instance != null && TroopsWindowCtrl.instance.UnitsStatsComponent.DataList.GetComponentsInChildren<UnitItemButtonCtrl>().Any());
        return TroopsWindowCtrl.instance;
    }

    static DeckContentItemCtrl[] Items(DataListComponentCtrl list)
    {
        return list.GetComponentsInChildren<DeckContentItemCtrl>();
    }

    static int[] Ids(DataListComponentCtrl list, DeckContentItemCtrl.Type type)
    {
        return Items(list).Where(i => i.type == type).Select(i => i.itemId).ToArray();
    }

    [Fact]
    public void DeckAndReserveAreSeparateListsAndRemovingOrAddingMovesAUnitBetweenThem()
    {
        DeckContentsCtrl deck = OpenTroops(500).DeckContents;
        int[] inDeck = Ids(deck.TroopsDataList, DeckContentItemCtrl.Type.DECK_ITEM);
        Assert.Equal(LocalStore.instance.GetDeck().OrderBy(i => i), inDeck.OrderBy(i => i));
        Assert.Empty(inDeck.Intersect(Ids(deck.UnitsItemsDataList, DeckContentItemCtrl.Type.UNIT_ITEM)));

        Items(deck.TroopsDataList).First(i => i.itemId == 57).OnClickRemoveButton();

        Assert.DoesNotContain(57, Ids(deck.TroopsDataList, DeckContentItemCtrl.Type.DECK_ITEM));
        Assert.Equal(new[] { 57 }, Ids(deck.UnitsItemsDataList, DeckContentItemCtrl.Type.UNIT_ITEM));
        Assert.DoesNotContain(57, LocalStore.instance.GetDeck());

        Items(deck.UnitsItemsDataList).Single(i => i.itemId == 57).OnClickThis();
        Assert.Contains(57, Ids(deck.TroopsDataList, DeckContentItemCtrl.Type.DECK_ITEM));
        Assert.Empty(Ids(deck.UnitsItemsDataList, DeckContentItemCtrl.Type.UNIT_ITEM));
        Assert.Contains("57", UnityEngine.PlayerPrefs.GetString("troops", ""));
    }

    [Theory]
    [InlineData(500, true)]
    [InlineData(50, false)]
    public void AnUpgradeCostsCoinsOrSaysNoCoins(int coins, bool paid)
    {
        UnitsStatsComponentCtrl stats = OpenTroops(coins).UnitsStatsComponent;
        stats.DataList.GetComponentsInChildren<UnitItemButtonCtrl>().First(b => b.itemId == 56).OnClickThis();
        stats.OnClickActionButton();

        Assert.Equal(paid ? 1 : 0, LocalStore.instance.GetItemLevel(56));
        Assert.Equal(paid ? coins - 100 : coins, LocalStore.instance.coinCount);
        if (!paid) Assert.Equal("No Coins!", MessageWindowCtrl.instance.MessageText.text);
    }
}
