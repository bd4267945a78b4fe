/*
 * Drives the computer opponent by hand. Play starts a match from the multiplayer window's NPC
 * button, stops the computer's own loop and sets its private difficulty field to 9. Move then
 * forces one decision: it puts a single item ID in the private list and invokes the private
 * decision method by reflection. Each test afterwards reads the scene or the computer's private
 * fields, so the tests depend on those private names staying as they are.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using static MC_NPCHelperCtrl;

public class NpcTests
{
    static MC_NPCHelperCtrl npc { get { return MultiplayerController.instance.npcHelper; } }

    // A match against the computer at its top difficulty, with its own decision loop stopped, so
    // it makes only the moves that the test draws for it.
    static SceneController Play(bool afterBossTab = false)
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1}"));
        if (afterBossTab)
        {
            // Opening the second mission tab and going back leaves that tab state behind before
            // the match is asked for.
            Game.OpenMissions().GetComponentInChildren<MissionTypeTabComponentCtrl>().tabs[1].OnClickThis();
            MissionsWindowCtrl.instance.OnClickBackButton();
        }
        UIController.instance.ShowMultiplayerWindow();
        MultiplayerWindowCtrl.instance.OnClickNPCButton();
        Game.Until(() => SceneController.instance.warStarted, 300);
        npc.DestroyQuickGame();
        Game.Field(npc, "_difficultyLevel").SetValue(npc, 9);
        Game.Frames(110);
        return SceneController.instance;
    }

    static void Move(EventIDs move)
    {
        // With only one ID in the list, the forced decision has no other move to pick.
        Game.Field(npc, "_itemIDs").SetValue(npc, new[] { (int)move });
        typeof(MC_NPCHelperCtrl).GetMethod("_Decide", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(npc, null);
    }

    [Fact]
    public void AMatchStartsAfterTheBossTabWasOpen()
    {
        Assert.Equal("CAMPAIGN_101", Play(true).stage.missionData.name);
    }

    [Fact]
    public void TheComputerOpensItsOwnTrenchesFromTheLastToTheFirstAndRoundAgain()
    {
        SceneController scene = Play();
        int trenches = scene.stage.WaypointsHelper.Trenches.Length;
        // The player's own trench 0 is opened first, so the next assertion shows it does not open
        // the computer's trench 0.
        scene.OpenTrench(0);
        Assert.False(scene.stage.IsTrenchOpenEnemy(0));
        for (int i = 0; i <= trenches; i++)
        {
            Move(EventIDs.OPEN_TRECH);
            // With N trenches, i runs from 0 to N and expects trenches N-1, N-2, ..., 0 and then
            // N-1 again. For 3 trenches that is 2, 1, 0, 2.
            Assert.True(scene.stage.IsTrenchOpenEnemy(trenches - 1 - i % trenches));
        }
    }

    // The computer starts with 125 and a mask costs 10.
    [Fact]
    public void TheComputerPaysForItsMaskAndBuysNoneOnceTheGasHasGone()
    {
        SceneController scene = Play();
        scene.OnGasAttackStarted(false);
        Move(EventIDs.OPEN_TRECH);
        scene.OnGasAttackEnded(false);
        // After the gas ends, 550 frames pass before the second move. The money then shows only
        // the first mask paid: 125 - 10 = 115.
        Game.Frames(550);
        Move(EventIDs.OPEN_TRECH);
        Assert.Equal(115, Game.Field(npc, "_moneyResource").GetValue(npc));
    }

    [Fact]
    public void TheComputerDropsItsFlamethrowerAndItsGasWhileItHoldsNoTrench()
    {
        SceneController scene = Play();
        // The start time is moved 200 s back, so the match counts as 200 s old when the drops are
        // forced.
        Game.Field(npc, "_startTime").SetValue(npc, Time.time - 200);
        foreach (EventIDs item in new[] { EventIDs.FLAMETHROWER, EventIDs.GAS })
        {
            Move(item);
            Assert.Equal(1, scene.GetEnemyUnitCount((int)item));
        }
    }
}
