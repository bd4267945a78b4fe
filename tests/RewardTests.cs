using System.Linq;
using UnityEngine;
using Xunit;

public class RewardTests
{
    [Fact]
    public void TheDailyRewardIsCollectedOnceIntoTheSaveAndThenWaitsItsTime()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1}"));
        int coins = LocalStore.instance.coinCount;
        UIController.instance.ShowDailyRewardsWindow();
        DailyRewardItemCtrl row() => DailyRewardsWindowCtrl.instance.MiddleContainer.GetComponentInChildren<DailyRewardItemCtrl>();
        Game.Until(() => row() != null && row().ClaimButton.activeSelf, 1000);

        row().OnClickClaimButton();
        Game.Until(() => LocalStore.instance.coinCount == coins + 100, 200);
        Assert.Equal(coins + 100, PlayerPrefs.GetInt("coin_count", 0));

        Game.Frames(1000);
        Assert.False(row().ClaimButton.activeSelf);
    }

    // The fuel ad offers 2 fuel; no ad network answers here, so watching gives no fuel and the
    // offer stays.
    [Fact]
    public void TheFuelAdShowsItsRewardAndGivesNoFuelWhileNoAdIsReady()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"fuel_count\":1}"));
        UIController.instance.ShowFuelRewardAdWindow();
        Assert.Equal("2", FuelRewardAdWindowCtrl.instance.RewardCountText.text);
        FuelRewardAdWindowCtrl.instance.OnClickWatchButton();
        Game.Frames(50);
        Assert.Equal(1, LocalStore.instance.fuelCount);
        Assert.True(FuelRewardAdWindowCtrl.instance.isActiveAndEnabled);
    }

    // Rating pays RATE_APP_REWARD (10 coins) once and saves that the game was rated.
    [Fact]
    public void RatingTheGamePaysItsRewardAndIsSaved()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":10,\"coin_count\":500}"));
        UIController.instance.ShowRateAppWindow();
        Assert.Equal("10", RateAppWindowCtrl.instance.RewardCountText.text);
        RateAppWindowCtrl.instance.OnClickRateButton();
        Game.Until(() => LocalStore.instance.coinCount == 510, 200);
        Assert.True(LocalStore.instance.GetDataBool("rated_app", false));
    }

    // Sharing pays SHARE_APP_REWARD (10 coins) when the player comes back from the share chooser,
    // then the window closes, the save marks the game as shared and the menu hides the share
    // button, so it pays once.
    [Fact]
    public void SharingTheGamePaysItsRewardOnReturnAndIsSaved()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":15,\"coin_count\":500}"));
        Assert.True(MainMenuWindowCtrl.instance.ShareButton.activeSelf);
        MainMenuWindowCtrl.instance.OnClickShareButton();
        Game.Until(() => ShareAppWindowCtrl.instance != null && ShareAppWindowCtrl.instance.isActiveAndEnabled, 10);
        // The game had the focus before the tap, which is no return from the chooser.
        Runtime.Focus(true);
        ShareAppWindowCtrl.instance.OnClickShareButton();
        Game.Frames(1);
        Assert.Null(SceneController.instance.earnedRewards);
        Game.Until(() => LocalStore.instance.coinCount == 510, 200);
        Game.Until(() => !ShareAppWindowCtrl.instance.isActiveAndEnabled, 200);
        Assert.True(LocalStore.instance.GetDataBool("shared_app", false));
        Assert.False(MainMenuWindowCtrl.instance.ShareButton.activeSelf);
    }
}
