using System.Linq;
using UnityEngine;
using Xunit;
using static Data;

public class BattleTests
{
    // A player who won mission 1 (or the save's missions) plays the next mission from the
    // missions window, until the overlay's unit buttons are up and the truck has come in.
    static SceneController PlayMission(string save = "{\"campaign_wins\":1,\"xp\":90}")
    {
        Game.Start(Game.NewSave(save));
        Game.OpenMissions().OnClickPlayButton();
        SceneController scene = SceneController.instance;
        Game.Until(() => scene.stage.truck != null && GameOverlayWindowCtrl.instance != null && GameOverlayWindowCtrl.instance.GetItemButton((int)SceneItemIDs.SOLDIER) != null);
        return scene;
    }

    // Sends a soldier whenever courage allows and opens each trench whose button shows, until the
    // war has ended.
    static void Fight(SceneController scene, int maxFrames)
    {
        Game.Until(() =>
        {
            if (scene.currentCouragePoints >= 5) GameOverlayWindowCtrl.instance.GetItemButton((int)SceneItemIDs.SOLDIER).OnClickThis();
            for (int i = 0; i < scene.stage.WaypointsHelper.Trenches.Length; i++) GameOverlayWindowCtrl.instance.GetTrenchActionButton(i)?.OnClickThis();
            return scene.warEnded;
        }, maxFrames);
    }

    static SceneItemBaseCtrl[] Enemies(int itemId)
    {
        return Object.FindObjectsOfType<SceneItemBaseCtrl>().Where(u => u.isEnemy && u.itemData.itemId == itemId).ToArray();
    }

    // Mission 3 at rank 2: the bunker that rank 2 unlocks stands with its gunner, the waves come,
    // and soldiers trained to level 2, sent as courage allows, win it.
    [Fact]
    public void MissionThreeWithItsBunkerIsPlayedThroughItsWavesAndWon()
    {
        SceneController scene = PlayMission("{\"campaign_wins\":2,\"xp\":100,\"item_level_56\":2}");
        Assert.Equal("CAMPAIGN_03", scene.stage.missionData.name);
        Game.Until(() => Enemies((int)SceneItemIDs.ARTILLERY_CONTROLLER).Any(), 200);
        Assert.Single(Enemies((int)SceneItemIDs.BUNKER));

        Fight(scene, 40000);
        Assert.True(scene.warPassed);
        Assert.Equal(3, PlayerPrefs.GetInt("campaign_wins", 0));
    }

    // Mission 2 with its waves stopped and its enemies gone, so the field holds only what the test
    // puts there.
    static SceneController PlayEmptyField(string save = "{\"campaign_wins\":1,\"xp\":90}")
    {
        SceneController scene = PlayMission(save);
        scene.stage.StopAllCoroutines();
        foreach (SceneItemBaseCtrl enemy in Object.FindObjectsOfType<SceneItemBaseCtrl>().Where(u => u.isEnemy)) enemy.Unload();
        return scene;
    }

    // Enemy gas, dropped 2.5 ahead of a soldier as the waves drop it, shows the mask button; the
    // mask keeps the soldier unhurt, while an unmasked soldier loses health in the cloud.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AnEnemyGasAttackShowsTheMaskButtonAndTheMaskProtectsTheUnits(bool masked)
    {
        SceneController scene = PlayEmptyField();
        scene.currentCouragePoints = 15;
        GameOverlayWindowCtrl.instance.GetItemButton((int)SceneItemIDs.SOLDIER).OnClickThis();
        SceneItemBaseCtrl soldier = scene.lastDroppedUnit;
        scene.DropEnemy((int)SceneItemIDs.GAS, soldier.GetPosition() + new Vector3(2.5f, 0, 0));

        Game.Until(() => GameOverlayWindowCtrl.instance.buttonMask.gameObject.activeSelf, 100);
        if (masked) GameOverlayWindowCtrl.instance.buttonMask.OnClickThis();
        Game.Frames(300);
        Assert.Equal(masked, soldier.isMaskActivated);
        Assert.Equal(masked, soldier.healthPoints == 100);
    }

    // Drag-and-drop items placed by the camera's drag handlers: a mine goes off under an enemy
    // that walks onto it, and a generator's money bonus, tapped, pays its courage once.
    [Fact]
    public void ADraggedMineGoesOffUnderAnEnemyAndADraggedGeneratorsBonusIsCollectedByATap()
    {
        SceneController scene = PlayEmptyField("{\"campaign_wins\":1,\"xp\":100,\"troops\":\"56,211,251\"}");
        scene.currentCouragePoints = 60;
        Game.Frames(60);
        SceneItemBaseCtrl Drag(int itemId, float x)
        {
            GameOverlayWindowCtrl.instance.GetItemButton(itemId).OnClickThis();
            CameraController.CameraEvent drag = new CameraController.CameraEvent { point = new Vector3(x, scene.stage.GroundLevel.position.y - 0.5f, 0) };
            CameraController.instance.OnDragAndDrop(drag);
            CameraController.instance.OnStopDragAndDrop(drag);
            return scene.lastDroppedUnit;
        }
        SceneItemBaseCtrl mine = Drag((int)SceneItemIDs.MINE, 5), generator = Drag((int)SceneItemIDs.GENERATOR, 1);
        Assert.Equal(((int)SceneItemIDs.MINE, 5f, (int)SceneItemIDs.GENERATOR, 1f), (mine.itemData.itemId, mine.GetPosition().x, generator.itemData.itemId, generator.GetPosition().x));

        SceneItemBaseCtrl enemy = scene.DropEnemy((int)SceneItemIDs.SOLDIER);
        Game.Until(() => !mine.gameObject.activeSelf, 1000);
        Assert.InRange(enemy.healthPoints, int.MinValue, 99);

        MoneyBonusItemTapPointCtrl tap = null;
        Game.Until(() => (tap = Object.FindObjectOfType<MoneyBonusItemTapPointCtrl>()) != null, 1000);
        scene.StopRefillMoney();
        int courage = scene.currentCouragePoints;
        tap.OnClickThis();
        Assert.Equal(courage + 30, scene.currentCouragePoints);
        // The collected bonus takes its tap point with it, so its spot pays nothing again.
        Game.Until(() => tap == null, 500);
    }

    static int UserUnits()
    {
        return Object.FindObjectsOfType<SceneItemBaseCtrl>().Count(u => !u.isEnemy && u.itemData.itemId == (int)SceneItemIDs.SOLDIER);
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
        LocalStore.instance.SetItemLevel((int)SceneItemIDs.SOLDIER, 5);

        GameOverlayWindowCtrl.instance.GetItemButton((int)SceneItemIDs.SOLDIER).OnClickThis();

        Assert.Equal(dropped ? 1 : 0, UserUnits());
        Assert.Equal(dropped ? courage - 5 : courage, scene.currentCouragePoints);
        // A soldier at the top level fights with its data's maxima.
        if (dropped) Assert.Equal((20, 4f, 150), (scene.lastDroppedUnit.hitPoints, scene.lastDroppedUnit.attackRange, scene.lastDroppedUnit.healthPoints));
        if (dropped) Game.Until(() => scene.lastDroppedUnit.currentPositionX > scene.stage.WaypointsHelper.StartPoint.position.x + 0.5f, 100);
    }

    // The production pack (106) costs 5 cash; bought through its overlay button, it starts at once.
    [Theory]
    [InlineData(20, true)]
    [InlineData(3, false)]
    public void ABoosterPackIsBoughtWithCashAndUsedOrRefused(int cash, bool bought)
    {
        SceneController scene = PlayMission();
        LocalStore.instance.cashCount = cash;
        BoosterPackItemButtonCtrl button = GameOverlayWindowCtrl.instance.BoosterPackItemButtons.Single(b => b.id == (int)BoosterPackItemIDs.PRODUCTION_2X);
        button.OnClickThis();
        BoosterPackPurchaseWindowCtrl.instance.OnClickBuyButton();

        Assert.Equal(bought ? cash - 5 : cash, LocalStore.instance.cashCount);
        Assert.Equal(bought, scene.isProduction2XBoosterPackActive);
        Assert.Equal(bought, button.Glow.activeSelf);
        Assert.Equal(0, LocalStore.instance.GetBoosterGiftCount((int)BoosterPackItemIDs.PRODUCTION_2X));
    }

    [Fact]
    public void ABoosterPackUsedAfterAPauseEndsOnTime()
    {
        SceneController scene = PlayEmptyField("{\"campaign_wins\":1,\"booster_106\":1}");
        scene.Pause(true);
        Game.Frames(200);
        scene.Pause(false);
        Items.instance.GetBoosterPackItem((int)BoosterPackItemIDs.PRODUCTION_2X).duration = 1;
        Assert.True(scene.DropBoosterPacks((int)BoosterPackItemIDs.PRODUCTION_2X, null));
        Game.Frames(45);
        Assert.True(scene.isProduction2XBoosterPackActive);
        Game.Until(() => !scene.isProduction2XBoosterPackActive, 10);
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
        Assert.Contains((int)SceneItemIDs.SNIPER, LocalStore.instance.GetDeck());

        // The missions window, opened again, has mission 3 unlocked and selected.
        MissionsWindowCtrl missions = Game.OpenMissions();
        Assert.Equal(3, missions.selectedItem.mission);
        Assert.Equal(Color.white, missions.DataList.GetComponentsInChildren<CampaignItemCtrl>()[2].MissionText.color);
    }

    // Mission 2 won for the first time pays its rewards (70 coins, raised to 126) and its gifts:
    // a production pack and the legendary crate, which opens; won again it pays its sub rewards
    // (23 coins, raised to 42) and no gifts. The crate pays its rewards, and the gifts are given once.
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
        Assert.Equal(gifts ? 1 : 0, LocalStore.instance.GetBoosterGiftCount((int)BoosterPackItemIDs.PRODUCTION_2X));
        Assert.Equal(gifts, CrateOpenWindowCtrl.instance != null && CrateOpenWindowCtrl.instance.isActiveAndEnabled);
        if (!gifts) return;

        // The crate, tapped, pays what it shows (300 coins and 2 fuel) and closes.
        int fuel = LocalStore.instance.fuelCount;
        CrateOpenWindowCtrl.instance.OnClickCrate();
        Game.Until(() => !CrateOpenWindowCtrl.instance.isActiveAndEnabled, 400);
        Assert.Equal((500 + coins + 300, fuel + 2), (LocalStore.instance.coinCount, LocalStore.instance.fuelCount));

        // The gifts are handed out once: the daily reward's window gives only its own reward.
        UIController.instance.ShowDailyRewardsWindow();
        Game.Until(() => DailyRewardsWindowCtrl.instance.MiddleContainer.GetComponentInChildren<DailyRewardItemCtrl>()?.ClaimButton.activeSelf == true, 1000);
        DailyRewardsWindowCtrl.instance.MiddleContainer.GetComponentInChildren<DailyRewardItemCtrl>().OnClickClaimButton();
        Game.Until(() => LocalStore.instance.coinCount == 500 + coins + 400, 200);
        Game.Frames(300);
        Assert.Equal(1, LocalStore.instance.GetBoosterGiftCount((int)BoosterPackItemIDs.PRODUCTION_2X));
        Assert.False(CrateOpenWindowCtrl.instance.isActiveAndEnabled);
    }

    // The boss waits on the enemy side: fought with soldiers it dies and its next level is saved;
    // left alone it walks to the player's end and the fight is lost.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheBossTabsFightLoadsTheBossStageAndIsWonByKillingTheBossOrLost(bool fight)
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1}"));
        Game.OpenMissions().GetComponentInChildren<MissionTypeTabComponentCtrl>().tabs[1].OnClickThis();
        BossItemCtrl boss = MissionsWindowCtrl.instance.DataList.GetComponentsInChildren<BossItemCtrl>().Single();

        boss.OnClickFightButton();
        Game.Frames(150);

        SceneController scene = SceneController.instance;
        Assert.Equal(MissionType.BOSSES, scene.currentMissionType);
        Assert.Equal("BOSS_01", scene.stage.missionData.name);
        SceneItemBaseCtrl general = Object.FindObjectsOfType<SceneItemBaseCtrl>().Single(u => u.isEnemy && u.isBoss && u.itemData.itemId == 61);
        Assert.False(scene.warEnded);

        if (fight) Fight(scene, 20000); else Game.Until(() => scene.warEnded, 5000);
        Assert.Equal(fight, scene.warPassed);
        Assert.Equal(fight, general.isDestroyed);
        Assert.Equal(fight ? 2 : 1, LocalStore.instance.GetBossLevel(224));
    }

    // The last of the boss's three levels is fought for its own rewards; then the boss is completed.
    [Fact]
    public void TheBosssTopLevelPaysItsRewardsAndCompletesTheBoss()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"xp\":250,\"boss_level_224\":3}"));
        Game.OpenMissions().GetComponentInChildren<MissionTypeTabComponentCtrl>().tabs[1].OnClickThis();
        BossItemCtrl boss = MissionsWindowCtrl.instance.DataList.GetComponentsInChildren<BossItemCtrl>().Single();
        Assert.True(boss.FightButton.gameObject.activeSelf);
        boss.OnClickFightButton();
        Game.Frames(150);

        // Waypoints built for it lie 3 + level / 35 apart between two trenches.
        WaypointsHelperCtrl waypoints = SceneController.instance.stage.WaypointsHelper;
        waypoints.CreateWaypointsAndTrenches();
        Assert.Equal(3 + 3 / 35f, waypoints.Points[4].position.x - waypoints.Points[3].position.x, 0.001f);

        Enemies(61).Single().Kill();
        ResultWindowCtrl.instance.OnClickOKButton();
        Game.Until(() => LocalStore.instance.coinCount == 500 + 600, 200);
        Assert.Equal((true, false, "LEVEL 3"), (boss.CompletedPanel.activeSelf, boss.FightButton.gameObject.activeSelf, boss.LevelProgressBar.LabelText.text));
    }

    // The development build's ad window stands for the reward ad.
    [Fact]
    public void TheRewardAdEndsOnAWinThatPaysNoCoins()
    {
        SceneController scene = PlayMission("{\"campaign_wins\":3}");
        scene.stage.missionData.rewards.Remove((int)ResourceItemIDs.COIN);
        scene.Victory();
        __Config.env = ENVIRONMENT.DEVELOPMENT;
        try { ResultWindowCtrl.instance.OnClickGetButton(); }
        finally { __Config.env = ENVIRONMENT.PRODUCTION; }
        Object.FindObjectOfType<AdWindowCtrl>().OnClickFinishButton();
        Assert.Equal(0, scene.earnedRewards[(int)ResourceItemIDs.COIN]);
    }

    [Fact]
    public void AUnitButtonWithoutAPriceTextDropsItsUnit()
    {
        PlayMission().currentCouragePoints = 15;
        ItemButtonCtrl button = GameOverlayWindowCtrl.instance.GetItemButton((int)SceneItemIDs.SOLDIER);
        button.PriceText = null;
        button.Init();
        button.RefreshState();
        button.OnClickThis();
        Assert.Equal(1, UserUnits());
    }

    // Rank 1 unlocks the soldier (56) and the officer (57) for the waves.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AWaveWithEveryEnemyLockedOrStillPreparingDropsNoneAndTheNextWaveComes(bool locked)
    {
        SceneController scene = PlayEmptyField();
        SceneItemData soldier = Items.instance.GetSceneItemById((int)SceneItemIDs.SOLDIER), officer = Items.instance.GetSceneItemById((int)SceneItemIDs.OFFICER);
        if (locked) soldier.npcUnlockRank = officer.npcUnlockRank = 2; else soldier.npcPrepareTime = officer.npcPrepareTime = 1e6f;
        scene.stage.StartUnitWaves();
        Game.Frames(50);
        Assert.Null(scene.GetFrontUnitEnemy());

        (soldier.npcUnlockRank, soldier.npcPrepareTime) = (1, 0);
        Game.Until(() => Enemies((int)SceneItemIDs.SOLDIER).Any(), 1000);
    }

    [Fact]
    public void AWavesGrenadeIsThrownFromTheEndPointWhileNoEnemyIsOut()
    {
        SceneController scene = PlayEmptyField();
        foreach (int id in Items.instance.GetNPCList()) Items.instance.GetSceneItemById(id).npcUnlockRank = id == (int)SceneItemIDs.GRANADE ? 1 : 9;
        SceneItemData grenade = Items.instance.GetSceneItemById((int)SceneItemIDs.GRANADE);
        (grenade.dragRangeFromFrontUnit, grenade.npcPrepareTime) = (true, 0);
        scene.AddSceneItem((int)SceneItemIDs.SOLDIER, null, false, scene.stage.WaypointsHelper.EndPoint.position - new Vector3(1, 0, 0));
        scene.stage.StartUnitWaves();
        Assert.Single(Enemies((int)SceneItemIDs.GRANADE));
    }

    // The range circle is sized by the camera's width, which the host's camera does not carry.
    static SceneController PlayWithRangeCircle()
    {
        SceneController scene = PlayEmptyField();
        Camera.main.gameObject.AddComponent<ScaleWidthCamera>().MainCamera = Camera.main;
        scene.currentCouragePoints = 100;
        return scene;
    }

    [Fact]
    public void EachDraggedItemIsDroppedWithinItsOwnRangeOfTheFrontUnit()
    {
        SceneController scene = PlayWithRangeCircle();
        foreach ((int itemId, float radius, int dropped) in new[] { ((int)SceneItemIDs.MINE, 1f, 0), ((int)SceneItemIDs.GENERATOR, 5f, 1) })
        {
            SceneItemData item = Items.instance.GetSceneItemById(itemId);
            (item.dragRangeFromFrontUnit, item.radius) = (true, radius);
            Vector3 point = new Vector3(4, scene.stage.GroundLevel.position.y - 0.5f, 0);
            scene.ReadyDragAndDropUnit(itemId);
            scene.OnUpdateDragAndDrop(point);
            scene.OnStopDragAndDrop(point);
            Assert.Equal(dropped, scene.GetUserUnitCount(itemId));
        }
    }

    [Fact]
    public void ArtilleryModeKeepsItsCircleOnTheOfficerAndReleasesHimOnExit()
    {
        SceneController scene = PlayWithRangeCircle();
        SceneItemBaseCtrl officer = scene.AddSceneItem((int)SceneItemIDs.OFFICER, null, false, new Vector3(1, 0, 0));
        scene.AddSceneItem((int)SceneItemIDs.OFFICER, null, false, new Vector3(0.5f, 0, 0));
        scene.AddSceneItem((int)SceneItemIDs.MACHINEGUNGUY, null, false, new Vector3(6, 0, 0));
        GameOverlayWindowCtrl overlay = GameOverlayWindowCtrl.instance;
        for (int i = 0; i < 2; i++)
        {
            scene.DropSpecialItem((int)SceneItemIDs.OFFICER);
            Game.Frames(2);
            float shown = overlay.RangeCircle.anchoredPosition.x;
            overlay.ResetArtilleryRangeCirclePosition();
            Assert.Equal(overlay.RangeCircle.anchoredPosition.x, shown);
            Game.Until(() => scene.isOnArtilleryMode, 50);
            Assert.Same(officer, scene.artilleryControllingOfficer);
            overlay.OnClickSpecialItemModeExitButton();
            Assert.Null(officer.OnItemMovedEvent);
        }
    }

    // Artillery (76) has a splash radius of 1.5; here its shells do not scatter.
    [Fact]
    public void ArtilleryReusedBeforeItsBarrageFiresAndAGrowingSplashStopsAtItsRadius()
    {
        SceneController scene = PlayEmptyField();
        SceneItemData data = Items.instance.GetSceneItemById((int)SceneItemIDs.USER_ARTILLERY);
        (data.attackRange, data.splashAttackRadiusSpeed) = (0, 10);
        SceneItemBaseCtrl Place(int itemId, bool isEnemy, float x) => scene.AddSceneItem(itemId, null, isEnemy, new Vector3(x, 0, 0));
        SceneItemBaseCtrl artillery = Place((int)SceneItemIDs.USER_ARTILLERY, false, 20);
        Game.Frames(10);
        artillery.Unload();
        Assert.Same(artillery, Place((int)SceneItemIDs.USER_ARTILLERY, false, 20));

        SceneItemBaseCtrl near = Place((int)SceneItemIDs.SNIPER_TOWER, true, 20.5f), far = Place((int)SceneItemIDs.SNIPER_TOWER, true, 23);
        Game.Frames(300);
        Assert.InRange(near.healthPoints, 1, 299);
        Assert.Equal(300, far.healthPoints);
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

        Press(GameOverlayWindowCtrl.instance.GetItemButton((int)SceneItemIDs.SOLDIER));
        // A second soldier is hired before the first reaches the trench, which ends the step for the first.
        SceneItemBaseCtrl first = SceneController.instance.lastDroppedUnit;
        SceneController.instance.currentCouragePoints = 5;
        Assert.NotNull(SceneController.instance.DropUnit((int)SceneItemIDs.SOLDIER));
        Game.Until(() => GameOverlayWindowCtrl.instance.GetTrenchActionButton(0) != null && Object.FindObjectsOfType<TutorialArrowCtrl>().Any());
        Press(GameOverlayWindowCtrl.instance.GetTrenchActionButton(0));
        Assert.Single(first.WalkHelper.OnReachedTrench.GetInvocationList());

        Game.Until(() => TutorialWindowCtrl.instance.isActiveAndEnabled && TutorialWindowCtrl.instance.OnClose != null, 6000);
        TutorialWindowCtrl.instance.Close();
        Assert.True(LocalStore.instance.IsTutorialPlayed((int)TutorialIDs.TUTORIAL_INTRO));

        // A later tutorial window does not drop the last step's enemies again.
        int enemies = Enemies((int)SceneItemIDs.SOLDIER).Length;
        UIController.instance.ShowTutorialWindow("Swipe", "", null);
        TutorialWindowCtrl.instance.Close();
        Assert.Equal(enemies, Enemies((int)SceneItemIDs.SOLDIER).Length);
    }
}
