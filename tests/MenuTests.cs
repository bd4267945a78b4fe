using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void TheMainMenuShowsRankCoinsAndFuelAndFollowsTheSave()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"xp\":120,\"coin_count\":640,\"fuel_count\":3}"));
        Game.Until(() => MainMenuWindowCtrl.instance != null && MainMenuWindowCtrl.instance.CoinResourcePanel.CountText.text != "", 50);
        MainMenuWindowCtrl menu = MainMenuWindowCtrl.instance;
        Assert.Equal("RANK 2", menu.RankText.text);
        Assert.Equal("640", menu.CoinResourcePanel.CountText.text);
        Assert.Equal("3/5", WindowController.instance.FuelResourcePanel.GetComponent<ResourcePanelCtrl>().CountText.text);
        Assert.False(menu.TroopsButton.gameObject.activeSelf);

        LocalStore.instance.coinCount = 700;
        Assert.Equal("700", menu.CoinResourcePanel.CountText.text);
    }
}
