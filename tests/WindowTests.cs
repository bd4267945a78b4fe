/*
 * Shows windows on a save that starts at the main menu and checks how they close: by their own
 * Close, by a timer, or by a button callback. Shown returns the first active object of a type, or
 * null. A window therefore counts as gone only once it is destroyed or inactive, which is why each
 * close is followed by Game.Until. The tests also cover the skin popup, tutorial tooltips, the
 * missions window and the message log.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WindowTests
{
    // A player past the first mission starts at the main menu.
    static void StartAtMenu()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1}"));
    }

    static T Shown<T>() where T : Component
    {
        // FindObjectsOfType skips inactive objects, so a hidden window also reads as null.
        return Object.FindObjectsOfType<T>().FirstOrDefault();
    }

    [Fact]
    public void WindowsCloseByTheirHideClipsEndAndATimedMessageByItsTime()
    {
        StartAtMenu();
        UIController.instance.ShowSettingsWindow();
        Shown<SettingsWindowCtrl>().Close();
        Game.Until(() => Shown<SettingsWindowCtrl>() == null, 5);

        // The tutorial window isn't found at once, so the test waits for it to appear before
        // closing it.
        UIController.instance.ShowTutorialMessageWindow("Drag a soldier", 0);
        Game.Until(() => Shown<TutorialMessageWindowCtrl>() != null, 100);
        Shown<TutorialMessageWindowCtrl>().Close();
        Game.Until(() => Shown<TutorialMessageWindowCtrl>() == null, 5);

        UIController.instance.ShowMessageWindow("Saved", 0.5f);
        // After 20 frames the half-second message is still up. The next wait sees it close on its
        // timer with no Close call.
        Game.Frames(20);
        Assert.Equal("Saved", Shown<MessageWindowCtrl>().MessageText.text);
        Game.Until(() => Shown<MessageWindowCtrl>() == null, 20);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AnAlertRunsTheCallbackOfTheButtonPressedAndCloses(bool first)
    {
        StartAtMenu();
        string pressed = null;
        // Each callback writes its own label into pressed, so the assert shows which one ran.
        UIController.instance.ShowAlertWindow("Quit?", "Leave the mission?", "Yes", "No", () => pressed = "Yes", () => pressed = "No", true);
        AlertWindowCtrl alert = Shown<AlertWindowCtrl>();
        Assert.Equal("Leave the mission?", alert.MessageText.text);
        if (first) alert.OnClickButton1(); else alert.OnClickButton2();
        Assert.Equal(first ? "Yes" : "No", pressed);
        Game.Until(() => Shown<AlertWindowCtrl>() == null, 5);
    }

    [Fact]
    public void TheSkinButtonShowsAColourPopupAndAButtonsTooltipShowsUntilClicked()
    {
        StartAtMenu();
        UIController.instance.ShowTruckWindow();
        Shown<TruckWindowCtrl>().OnClickSkinButton();
        Assert.Equal(3, PopupComponentCtrl.instance.DataList.GetComponentsInChildren<ColorPickerComponentCtrl>().Length);
        Assert.Equal(UIController.instance.PopupOverlay.transform, PopupComponentCtrl.instance.transform.parent);
        UIController.instance.HidePopup();
        // A destroyed object stays findable until its frame ends, hence the one-frame wait.
        Game.Frames(1);
        Assert.Null(Shown<PopupComponentCtrl>());

        GameObject button = new GameObject("ShopButton", typeof(RectTransform), typeof(UnityEngine.UI.Button));
        // The button is built inactive so that every tooltip field is set before the component's
        // enable-time code runs on SetActive(true).
        button.SetActive(false);
        button.transform.SetParent(UIController.instance.transform, false);
        TutorialTooltipCtrl tooltip = button.AddComponent<TutorialTooltipCtrl>();
        tooltip.tutorialToolTipId = "shop";
        tooltip.tooltipPosition = (RectTransform)button.transform;
        tooltip.toolTipMessage = "New items!";
        button.SetActive(true);
        Assert.NotNull(button.GetComponentInChildren<ToolTipComponentCtrl>());
        // Invoking onClick simulates a tap. Within a frame the tooltip child goes and its id is
        // stored as played.
        button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Game.Frames(1);
        Assert.Null(button.GetComponentInChildren<ToolTipComponentCtrl>());
        Assert.True(LocalStore.instance.IsTutorialTooltipPlayed("shop"));
    }

    [Fact]
    public void TheMissionsWindowListsASetIgnoresALockedMissionAndPlayStartsMissionOneForOneFuel()
    {
        StartAtMenu();
        MissionsWindowCtrl window = Game.OpenMissions();
        CampaignItemCtrl[] missions = window.DataList.GetComponentsInChildren<CampaignItemCtrl>();
        // The list shows missions 1 to 10, and with one win the selection starts on mission 2.
        Assert.Equal(Enumerable.Range(1, 10), missions.Select(m => m.mission));
        Assert.Equal(2, window.selectedItem.mission);

        // Index 4 is mission 5, which is locked at one win, so the selection stays on 2.
        missions[4].OnClickThis();
        Assert.Equal(2, window.selectedItem.mission);

        // Index 0 is the mission already won. Playing it spends one fuel and loads CAMPAIGN_01.
        missions[0].OnClickThis();
        int fuel = LocalStore.instance.fuelCount;
        window.OnClickPlayButton();
        Assert.Equal(fuel - 1, LocalStore.instance.fuelCount);
        Assert.Equal(1, SceneController.instance.currentMission);
        Assert.Equal("CAMPAIGN_01", SceneController.instance.stage.missionData.name);
    }

    // With more wins than listed missions, no mission is the next one.
    [Fact]
    public void TheMissionsWindowOpensWithNoMissionSelected()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":15}"));
        // The window must open and run 20 frames without any exception text in the log.
        Assert.DoesNotContain("Exception", Game.Log(() => { UIController.instance.ShowMissionsWindow(); Game.Frames(20); }));
        Assert.Null(MissionsWindowCtrl.instance.selectedItem);
    }

    [Fact]
    public void AWindowWithAnEmptySingletonKeyShowsAgainAfterItClosed()
    {
        StartAtMenu();
        for (int i = 0; i < 2; i++)
        {
            // With an empty singleton key the second pass must still show the window after the
            // first one has closed.
            WindowController.instance.ShowWindow(UIController.instance.SettingsWindow, new SettingsWindowOptions { noQueue = true, singleton = "" });
            Assert.NotNull(Shown<SettingsWindowCtrl>());
            Shown<SettingsWindowCtrl>().Close();
            Game.Until(() => Shown<SettingsWindowCtrl>() == null, 5);
        }
    }

    [Fact]
    public void TheMessageLogKeepsThreeEntriesWhenSeveralArriveInOneFrame()
    {
        StartAtMenu();
        // All five messages arrive before a frame passes. After one frame only the newest three
        // remain, newest first.
        foreach (string message in new[] { "A", "B", "C", "D", "E" }) UIController.instance.ShowMessageLog(message, Color.white, true);
        Game.Frames(1);
        Assert.Equal(new[] { "E", "D", "C" }, UIController.instance.MessageLogContainer.GetComponentsInChildren<MessageLogItemCtrl>().Select(m => m.Text.text));
    }
}
