using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    // The gold pack (shop item 289) costs 10 cash for 1000 coins. The shop's cards wait for the
    // store, which no store answers here, so the purchase window is opened as a card would open it.
    [Theory]
    [InlineData(20, true)]
    [InlineData(5, false)]
    public void AShopItemIsBoughtWithCashOrRefusedWithoutEnough(int cash, bool bought)
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"cash_count\":" + cash + "}"));
        int coins = LocalStore.instance.coinCount;
        IAPController.instance.Buy(289);
        Game.Until(() => Object.FindObjectOfType<PurchaseItemWindowCtrl>() != null, 10);
        Object.FindObjectOfType<PurchaseItemWindowCtrl>().OnClickBuyButton();
        Game.Frames(200);

        Assert.Equal(bought ? cash - 10 : cash, LocalStore.instance.cashCount);
        Assert.Equal(bought ? coins + 1000 : coins, PlayerPrefs.GetInt("coin_count", 0));
    }

    // The military crate pack (shop item 290) costs 200 coins and opens crate 291: 100 coins
    // and 20 xp, each collected by a tap on it.
    [Fact]
    public void ABoughtCrateOpensAndItsRewardsAreCollectedIntoTheSave()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"coin_count\":500}"));
        IAPController.instance.Buy(290);
        Game.Until(() => Object.FindObjectOfType<PurchaseItemWindowCtrl>() != null, 10);
        Object.FindObjectOfType<PurchaseItemWindowCtrl>().OnClickBuyButton();
        Game.Until(() => CrateOpenWindowCtrl.instance != null && CrateOpenWindowCtrl.instance.isActiveAndEnabled, 10);
        CrateOpenWindowCtrl.instance.OnClickCrate();
        Game.Until(() => Object.FindObjectsOfType<CrateCollectItemCtrl>().Length == 2, 200);
        foreach (CrateCollectItemCtrl reward in Object.FindObjectsOfType<CrateCollectItemCtrl>()) reward.Collect();
        Game.Frames(100);

        Assert.Equal(400, PlayerPrefs.GetInt("coin_count", 0));
        Assert.Equal(20, LocalStore.instance.xp);
    }
}
