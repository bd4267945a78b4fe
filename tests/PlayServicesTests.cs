using UnityEngine;
using Xunit;

public class PlayServicesTests
{
    // The sign-in stand-in always refuses: the game says so, stays signed out and goes on, and a
    // cloud sync without sign-in leaves the save as it is.
    [Fact]
    public void ARefusedSignInIsReportedAndTheGameGoesOnWithItsSave()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"coin_count\":640}"));
        UIController.instance.ShowSettingsWindow();
        Object.FindObjectOfType<SettingsWindowCtrl>().OnClickGPGSignInButton();
        Game.Until(() => PlayServicesController.instance.connectionStatus == PlayServicesController.ConnectionStatus.NOT_CONNECTED, 100);
        Assert.Equal("Could not connect to Google Play !", MessageWindowCtrl.instance.MessageText.text);

        bool synchronized = false;
        PlayServicesController.instance.Synchronize(() => synchronized = true, false);
        Game.Frames(50);
        Assert.True(synchronized);
        Assert.Equal(640, LocalStore.instance.coinCount);
        Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
