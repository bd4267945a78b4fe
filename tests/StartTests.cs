/*
 * Starts the game from empty, damaged or default saves, and under a comma-decimal culture. It
 * checks that the game reaches the main scene as a new player, that the online button is reported
 * as off, and that config numbers still parse.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Data;

public class StartTests
{
    static void AssertNewPlayer()
    {
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        // The deck must equal the unlocked units that are hired, without MASK and in the same
        // order.
        Assert.Equal(LocalStore.instance.GetDeck(), Items.instance.GetUnlockedUnits().FindAll(id => id != (int)SceneItemIDs.MASK && LocalStore.instance.IsTroopHired(id)));
        Assert.Equal(500, LocalStore.instance.coinCount);
    }

    [Fact]
    public void MainLoadsConfigsAndEmptySaveThenReachesSceneControllerInit()
    {
        Game.Start();
        AssertNewPlayer();
    }

    [Theory]
    [InlineData("{\"coin_count\":12")]
    [InlineData("")]
    [InlineData("{\"coin_count\":\"lots\"}")]
    public void DamagedSaveStartsANewPlayer(string prefs)
    {
        Game.Start(Game.NewSave(prefs));
        AssertNewPlayer();
    }

    [Fact]
    public void OnlineButtonSaysNotAvailableWhileRemoteConfigHasItOff()
    {
        Game.Start();
        UIController.instance.ShowMultiplayerWindow();
        MultiplayerWindowCtrl.instance.OnClickOnlineButton();
        Assert.False(RemoteConfig.instance.onlineMultiplayerEnabled);
        Assert.Equal("Sorry! Not available.", MessageWindowCtrl.instance.MessageText.text);
    }

    [Fact]
    public void TheGameStartsOnADeviceThatWritesDecimalsWithAComma()
    {
        // The culture is cloned from the invariant one and changed only in its separators. It is
        // restored in finally, so later tests run under the machine's own culture.
        CultureInfo own = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = " ";
        CultureInfo.CurrentCulture = comma;
        try { Game.Start(); }
        finally { CultureInfo.CurrentCulture = own; }
        Assert.Equal(0.5f, Items.instance.GetSceneItemById((int)SceneItemIDs.AIRCRAFT).attackStartTimeMin);
    }
}
