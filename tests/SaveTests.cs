using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests
{
    // Another player's start in between makes the second start read the save folder afresh.
    [Fact]
    public void CoinsDeckAndSoundSettingsChangedInTheGameAreRestoredByTheNextStart()
    {
        string save = Game.NewSave("{\"campaign_wins\":1}");
        Game.Start(save);
        LocalStore.instance.coinCount = 321;
        LocalStore.instance.RemoveFromDeck(58);
        UIController.instance.ShowSettingsWindow();
        SettingsWindowCtrl settings = Object.FindObjectOfType<SettingsWindowCtrl>();
        settings.OnClickSoundEffectsButton();
        settings.OnClickMusicButton();
        Game.Start(Game.NewSave());

        Game.Start(save);
        Assert.Equal(321, LocalStore.instance.coinCount);
        Assert.DoesNotContain(58, LocalStore.instance.GetDeck());
        Assert.False(LocalStore.instance.isSoundEffectsOn);
        Assert.False(LocalStore.instance.isMusicOn);
    }
}
