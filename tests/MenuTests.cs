/*
 * Checks the main menu and profile against a save. Each test starts the game on a save built from
 * a JSON of preferences, waits for the windows and then reads their texts. The menu is expected to
 * follow the store when a value changes, fuel is checked against a refill that runs on the clock,
 * and the profile checks which name reaches the preferences.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void TheMainMenuShowsRankCoinsCashAndFuelAndFollowsTheSave()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"xp\":120,\"coin_count\":640,\"cash_count\":25,\"fuel_count\":3}"));
        // The coin text stays empty until the menu has filled it, so this waits, with a limit of
        // 50, for both the window instance and its first value.
        Game.Until(() => MainMenuWindowCtrl.instance != null && MainMenuWindowCtrl.instance.CoinResourcePanel.CountText.text != "", 50);
        MainMenuWindowCtrl menu = MainMenuWindowCtrl.instance;
        Assert.Equal("RANK 2", menu.RankText.text);
        Assert.Equal("640", menu.CoinResourcePanel.CountText.text);
        Assert.Equal("3/5", WindowController.instance.FuelResourcePanel.GetComponent<ResourcePanelCtrl>().CountText.text);
        Assert.True(WindowController.instance.CashResourcePanel.activeSelf);
        Assert.Equal("25", WindowController.instance.CashResourcePanel.GetComponent<ResourcePanelCtrl>().CountText.text);
        Assert.False(menu.TroopsButton.gameObject.activeSelf);

        // The store's count is set directly, with no call to the menu, so the text must follow the
        // store by itself.
        LocalStore.instance.coinCount = 700;
        Assert.Equal("700", menu.CoinResourcePanel.CountText.text);
    }

    // Fuel refills one unit per 600 s of the clock, also while the game is not running: a save
    // that started refilling 1500 s ago with 2 fuel starts with 4 and 300 s to the next.
    [Fact]
    public void FuelRefillsOverTimeAlsoWhileTheGameIsAway()
    {
        // The time is written in the machine's own date format, 1500 s back. At 600 s a unit, that
        // is 2 whole units (2 + 2 = 4) with 300 s of the third spent. The range up to 302 allows
        // for seconds passing during the start.
        string started = System.DateTime.Now.AddSeconds(-1500).ToString();
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"fuel_count\":2,\"fuel_production_start_time\":\"" + started + "\"}"));
        Assert.Equal(4, LocalStore.instance.fuelCount);
        Assert.InRange(LocalStore.instance.GetFuelProductionTime(), 300, 302);
    }

    [Theory]
    [InlineData("Rex", "Rex")]
    [InlineData("", "Anna")]
    public void TheProfileShowsTheRankAndSavesANewNameButNotAnEmptyOne(string typed, string saved)
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"xp\":300,\"nickname\":\"Anna\"}"));
        UIController.instance.ShowProfileWindow();
        ProfileWindowCtrl profile = ProfileWindowCtrl.instance;
        Assert.Equal("RANK 3", profile.RankText.text);
        Assert.Equal("Anna", profile.NicknameInputField.text);

        // In the empty case the saved nickname must stay "Anna".
        profile.NicknameInputField.text = typed;
        profile.OnClickOKButton();
        Assert.Equal(saved, PlayerPrefs.GetString("nickname", ""));
    }
}
