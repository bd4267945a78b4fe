using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    // The shop's cards, as a player taps them: the gold pack (shop item 289) costs 10 cash for
    // 1000 coins; the cash pack (288) costs real money, which the store here never takes.
    static void TapCard(int shopItemId)
    {
        UIController.instance.ShowShopWindow();
        Game.Until(() => Object.FindObjectsOfType<ShopItemCtrl>().Length == 3, 10);
        Object.FindObjectsOfType<ShopItemCtrl>().Single(c => c.RewardText.text == Items.instance.GetShopItem(shopItemId).name).OnClickThis();
    }

    [Theory]
    [InlineData(20, true)]
    [InlineData(5, false)]
    public void AShopItemIsBoughtWithCashOrRefusedWithoutEnough(int cash, bool bought)
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"cash_count\":" + cash + "}"));
        int coins = LocalStore.instance.coinCount;
        TapCard(289);
        TMPro.TextMeshProUGUI cashText = WindowController.instance.CashResourcePanel.GetComponent<ResourcePanelCtrl>().CountText;
        Game.Until(() => cashText.text == cash.ToString(), 10);
        Game.Until(() => Object.FindObjectOfType<PurchaseItemWindowCtrl>() != null, 10);
        Object.FindObjectOfType<PurchaseItemWindowCtrl>().OnClickBuyButton();
        Game.Frames(200);
        Assert.Equal(LocalStore.instance.cashCount.ToString(), cashText.text);

        Assert.Equal(bought ? cash - 10 : cash, LocalStore.instance.cashCount);
        Assert.Equal(bought ? coins + 1000 : coins, PlayerPrefs.GetInt("coin_count", 0));
    }

    [Fact]
    public void ARealMoneyItemIsNotFoundInTheStoreAndGivesNothing()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"cash_count\":5}"));
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        System.Console.SetOut(log);
        try { TapCard(288); Game.Frames(100); }
        finally { System.Console.SetOut(console); }

        Assert.Contains("BuyProductID: FAIL", log.ToString());
        Assert.Null(Object.FindObjectOfType<PurchaseItemWindowCtrl>());
        Assert.Equal(5, PlayerPrefs.GetInt("cash_count", 0));
    }

    // The military crate pack (shop item 290) costs 200 coins and opens crate 291: 100 coins
    // and 20 xp, each collected as it opens, before the window closes.
    [Fact]
    public void ABoughtCrateOpensAndItsRewardsAreCollectedIntoTheSave()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"coin_count\":500}"));
        IAPController.instance.Buy(290);
        Game.Until(() => Object.FindObjectOfType<PurchaseItemWindowCtrl>() != null, 10);
        Object.FindObjectOfType<PurchaseItemWindowCtrl>().OnClickBuyButton();
        Game.Until(() => CrateOpenWindowCtrl.instance != null && CrateOpenWindowCtrl.instance.isActiveAndEnabled, 10);
        CrateOpenWindowCtrl.instance.OnClickCrate();
        Game.Until(() => !CrateOpenWindowCtrl.instance.isActiveAndEnabled, 400);

        Assert.Equal(400, PlayerPrefs.GetInt("coin_count", 0));
        Assert.Equal(20, LocalStore.instance.xp);
    }
}
