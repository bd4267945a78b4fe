using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Data;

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
        string log = Game.Log(() => { TapCard(288); Game.Frames(100); });

        Assert.Contains("BuyProductID: FAIL", log);
        Assert.Null(Object.FindObjectOfType<PurchaseItemWindowCtrl>());
        Assert.Equal(5, PlayerPrefs.GetInt("cash_count", 0));
    }

    // The military crate pack (shop item 290) costs 200 coins and opens crate 291: 100 coins
    // and 20 xp, each collected as it opens, before the window closes. Guaranteed cash is paid
    // too, and guaranteed xp adds to the xp drawn from the random pool.
    [Theory]
    [InlineData(0, 0)]
    [InlineData(5, 0)]
    [InlineData(0, 7)]
    public void ABoughtCrateOpensAndItsRewardsAreCollectedIntoTheSave(int cash, int xp)
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"coin_count\":500}"));
        if (cash > 0) Items.instance.GetCrateItem((int)CrateIDs.MILITARY_CRATE).guaranteed[(int)ResourceItemIDs.CASH] = cash;
        if (xp > 0) Items.instance.GetCrateItem((int)CrateIDs.MILITARY_CRATE).guaranteed[(int)ResourceItemIDs.XP] = xp;
        IAPController.instance.Buy(290);
        Game.Until(() => Object.FindObjectOfType<PurchaseItemWindowCtrl>() != null, 10);
        Object.FindObjectOfType<PurchaseItemWindowCtrl>().OnClickBuyButton();
        Game.Until(() => CrateOpenWindowCtrl.instance != null && CrateOpenWindowCtrl.instance.isActiveAndEnabled, 10);
        CrateOpenWindowCtrl.instance.OnClickCrate();
        Game.Until(() => !CrateOpenWindowCtrl.instance.isActiveAndEnabled, 400);

        Assert.Equal(400, PlayerPrefs.GetInt("coin_count", 0));
        Assert.Equal(20 + xp, LocalStore.instance.xp);
        Assert.Equal(20 + cash, LocalStore.instance.cashCount);
    }

    // The store lists the cash pack with its price, and still does not sell it.
    [Fact]
    public void ACardShowsTheStoresPriceWhereverItsCurrencySignStands()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1}"));
        Product product = new Product { definition = new ProductDefinition("cash_pack_1", ProductType.Consumable), metadata = new ProductMetadata() };
        ProductCollection products = ((IStoreController)Game.Field(IAPController.instance, "controller").GetValue(IAPController.instance)).products;
        ((List<Product>)Game.Field(products, "all").GetValue(products)).Add(product);
        foreach ((string sign, string amount) in new[] { ("$", "4.99"), ("US$", "4.99"), ("", "4,99 kr"), ("", "") })
        {
            product.metadata.localizedPriceString = sign + amount;
            UIController.instance.ShowShopWindow();
            ShopItemCtrl card = Object.FindObjectsOfType<ShopItemCtrl>().Single(c => c.RewardText.text == "50 Cash");
            Assert.Equal((sign, amount), (card.PriceStringText.text, card.CostText.text));
        }
    }
}
