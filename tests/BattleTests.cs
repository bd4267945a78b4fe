using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    // A player who won mission 1 plays mission 2 from the missions window, until the overlay's
    // unit buttons are up and the truck has come in.
    static SceneController PlayMission()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"xp\":90}"));
        Game.OpenMissions().OnClickPlayButton();
        SceneController scene = SceneController.instance;
        Game.Until(() => scene.stage.truck != null && GameOverlayWindowCtrl.instance != null && GameOverlayWindowCtrl.instance.GetItemButton(56) != null);
        return scene;
    }

    static int UserUnits()
    {
        return Object.FindObjectsOfType<SceneItemBaseCtrl>().Count(u => !u.isEnemy && u.itemData.itemId == 56);
    }

    [Theory]
    [InlineData(15, true)]
    [InlineData(4, false)]
    public void ATappedUnitDropsForItsCourageAndIsRefusedWithoutIt(int courage, bool dropped)
    {
        SceneController scene = PlayMission();
        Assert.Equal("CAMPAIGN_02", scene.stage.missionData.name);
        scene.StopRefillMoney();
        scene.currentCouragePoints = courage;
        LocalStore.instance.SetItemLevel(56, 5);

        GameOverlayWindowCtrl.instance.GetItemButton(56).OnClickThis();

        Assert.Equal(dropped ? 1 : 0, UserUnits());
        Assert.Equal(dropped ? courage - 5 : courage, scene.currentCouragePoints);
        // A soldier at the top level fights with its data's maxima.
        if (dropped) Assert.Equal((20, 4f, 150), (scene.lastDroppedUnit.hitPoints, scene.lastDroppedUnit.attackRange, scene.lastDroppedUnit.healthPoints));
        if (dropped) Game.Until(() => scene.lastDroppedUnit.currentPositionX > scene.stage.WaypointsHelper.StartPoint.position.x + 0.5f, 100);
    }

    // The production pack (106) costs 5 cash; its button's success path uses the pack at once.
    [Theory]
    [InlineData(20, true)]
    [InlineData(3, false)]
    public void ABoosterPackIsBoughtWithCashAndUsedOrRefused(int cash, bool bought)
    {
        SceneController scene = PlayMission();
        LocalStore.instance.cashCount = cash;
        UIController.instance.ShowBoosterPackPurchaseWindow(106, () => scene.DropBoosterPacks(106, () => { }));
        BoosterPackPurchaseWindowCtrl.instance.OnClickBuyButton();

        Assert.Equal(bought ? cash - 5 : cash, LocalStore.instance.cashCount);
        Assert.Equal(bought, scene.isProduction2XBoosterPackActive);
        Assert.Equal(0, LocalStore.instance.GetBoosterGiftCount(106));
    }

    [Fact]
    public void AWonMissionShowsItsResultAndSavesItsRewards()
    {
        SceneController scene = PlayMission();
        int coins = LocalStore.instance.coinCount;
        GameOverlayWindowCtrl.instance.OnClickFinishButton();
        Game.Until(() => ResultWindowCtrl.instance != null && ResultWindowCtrl.instance.isActiveAndEnabled, 50);
        Assert.Equal("MISSION 2", ResultWindowCtrl.instance.MissionText.text);
        Assert.Equal(2, PlayerPrefs.GetInt("campaign_wins", 0));

        ResultWindowCtrl.instance.OnClickOKButton();
        Game.Until(() => LocalStore.instance.coinCount > coins, 200);
        Assert.Equal(LocalStore.instance.coinCount, PlayerPrefs.GetInt("coin_count", 0));
        Assert.Null(scene.stage);

        // Mission 2's 30 xp lift the player from 90 xp to rank 2 (100 xp), which unlocks the
        // sniper and puts it in the deck.
        Game.Until(() => NewRankWindowCtrl.instance != null && NewRankWindowCtrl.instance.isActiveAndEnabled, 200);
        Assert.Equal("Rank 2", NewRankWindowCtrl.instance.RankText.text);
        Assert.Equal("SNIPER", NewRankWindowCtrl.instance.UnlockedUnitsPanel.GetComponentInChildren<UnlockedUnitItemCtrl>().NameText.text);
        Assert.Contains(58, LocalStore.instance.GetDeck());

        // The missions window, opened again, has mission 3 unlocked and selected.
        MissionsWindowCtrl missions = Game.OpenMissions();
        Assert.Equal(3, missions.selectedItem.mission);
        Assert.Equal(Color.white, missions.DataList.GetComponentsInChildren<CampaignItemCtrl>()[2].MissionText.color);
    }

    // Mission 2 won for the first time pays its rewards (70 coins, raised to 126) and its gifts:
    // a production pack and the legendary crate, which opens; won again it pays its sub rewards
    // (23 coins, raised to 42) and no gifts.
    [Theory]
    [InlineData(1, 126, true)]
    [InlineData(2, 42, false)]
    public void AFirstWinPaysItsGiftsAndAReplayItsSubRewards(int wins, int coins, bool gifts)
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":" + wins + ",\"xp\":500}"));
        MissionsWindowCtrl missions = Game.OpenMissions();
        missions.DataList.GetComponentsInChildren<CampaignItemCtrl>()[1].OnClickThis();
        missions.OnClickPlayButton();
        Game.Until(() => GameOverlayWindowCtrl.instance != null && GameOverlayWindowCtrl.instance.isActiveAndEnabled);
        GameOverlayWindowCtrl.instance.OnClickFinishButton();
        Game.Until(() => ResultWindowCtrl.instance != null && ResultWindowCtrl.instance.isActiveAndEnabled, 50);
        ResultWindowCtrl.instance.OnClickOKButton();

        Game.Until(() => LocalStore.instance.coinCount == 500 + coins, 200);
        Game.Frames(200);
        Assert.Equal(gifts ? 1 : 0, LocalStore.instance.GetBoosterGiftCount(106));
        Assert.Equal(gifts, CrateOpenWindowCtrl.instance != null && CrateOpenWindowCtrl.instance.isActiveAndEnabled);
    }

    [Fact]
    public void TheBossTabListsTheBossAndItsFightLoadsTheBossStage()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1}"));
        Game.OpenMissions().GetComponentInChildren<MissionTypeTabComponentCtrl>().tabs[1].OnClickThis();
        BossItemCtrl boss = MissionsWindowCtrl.instance.DataList.GetComponentsInChildren<BossItemCtrl>().Single();

        boss.OnClickFightButton();
        Game.Frames(150);

        SceneController scene = SceneController.instance;
        Assert.Equal(Data.MissionType.BOSSES, scene.currentMissionType);
        Assert.Equal("BOSS_01", scene.stage.missionData.name);
        Assert.Contains(Object.FindObjectsOfType<SceneItemBaseCtrl>(), u => u.isEnemy && u.isBoss && u.itemData.itemId == 61);
    }

    // A press runs the button's own handler, then what the tutorial added to its onClick.
    static void Press(Component button)
    {
        button.SendMessage("OnClickThis");
        button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    [Fact]
    public void ANewPlayersFirstMissionPlaysTheIntroTutorialToItsLastStep()
    {
        Game.Start();
        Assert.Equal("CAMPAIGN_01", SceneController.instance.stage.missionData.name);
        Game.Until(() => TutorialWindowCtrl.instance != null && TutorialWindowCtrl.instance.isActiveAndEnabled);
        TutorialWindowCtrl.instance.Close();

        Press(GameOverlayWindowCtrl.instance.GetItemButton(56));
        Game.Until(() => GameOverlayWindowCtrl.instance.GetTrenchActionButton(0) != null && Object.FindObjectsOfType<TutorialArrowCtrl>().Any());
        Press(GameOverlayWindowCtrl.instance.GetTrenchActionButton(0));

        Game.Until(() => TutorialWindowCtrl.instance.isActiveAndEnabled && TutorialWindowCtrl.instance.OnClose != null, 6000);
        TutorialWindowCtrl.instance.Close();
        Assert.True(LocalStore.instance.IsTutorialPlayed(112));
    }
}
