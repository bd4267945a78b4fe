/*
 * Checks that the save survives game starts. Changes made in one run must come back after another
 * start on the same save folder. A profile packed to JSON text is set into a fresh store, both in
 * full and as a partial object that holds no item levels.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Data;

public class SaveTests
{
    // Another player's start in between makes the second start read the save folder afresh.
    [Fact]
    public void CoinsDeckAndSoundSettingsChangedInTheGameAreRestoredByTheNextStart()
    {
        // The folder path is kept so the third start can reopen this same save.
        string save = Game.NewSave("{\"campaign_wins\":1}");
        Game.Start(save);
        LocalStore.instance.coinCount = 321;
        LocalStore.instance.RemoveFromDeck((int)SceneItemIDs.SNIPER);
        UIController.instance.ShowSettingsWindow();
        SettingsWindowCtrl settings = Object.FindObjectOfType<SettingsWindowCtrl>();
        settings.OnClickSoundEffectsButton();
        settings.OnClickMusicButton();
        Game.Start(Game.NewSave());

        Game.Start(save);
        Assert.Equal(321, LocalStore.instance.coinCount);
        Assert.DoesNotContain((int)SceneItemIDs.SNIPER, LocalStore.instance.GetDeck());
        Assert.False(LocalStore.instance.isSoundEffectsOn);
        Assert.False(LocalStore.instance.isMusicOn);
    }

    // The profile travels as text, as to the cloud; this player has seen no tooltip yet.
    [Fact]
    public void APackedProfileIsRestoredWithItsTruckAndAlsoWithoutItsTroops()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":4,\"truck_id\":263,\"item_level_259\":2,\"item_level_56\":1}"));
        string profile = LocalStore.instance.GetUserData().ToString();
        Game.Start(Game.NewSave("{\"campaign_wins\":1}"));
        LocalStore store = LocalStore.instance;
        store.SetUserData(new JSONObject(profile));
        Assert.Equal((4, (int)SceneItemIDs.M4_SHERMAN, 2, 1), (store.campaignWins, store.GetSelectedTruck(), store.GetItemLevel((int)SceneItemIDs.JEEP), store.GetItemLevel((int)SceneItemIDs.SOLDIER)));

        // This profile holds no item levels, so the soldier's level 1 from the previous profile
        // must stay. Its booster_106 entry must give 3 gifts of PRODUCTION_2X.
        store.SetUserData(new JSONObject("{\"campaign_wins\":5,\"booster_gifts\":{\"booster_106\":3}}"));
        Assert.Equal((5, 3, 1), (store.campaignWins, store.GetBoosterGiftCount((int)BoosterPackItemIDs.PRODUCTION_2X), store.GetItemLevel((int)SceneItemIDs.SOLDIER)));
    }
}
