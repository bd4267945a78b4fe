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
}
