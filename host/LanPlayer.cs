// The player of a LAN match in the host run (`--lan host` or `--lan join`): every 50 frames it
// presses what a player would press and prints what the match shows. The host waits for the other
// player and starts the match; the joiner joins the first host found. In the match both drop a
// soldier when they have its courage and open a trench when its button shows, until the result
// window shows. It prints each trench that a unit of either side reaches and each unit killed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class LanPlayer
{
    static bool opened, joined, started;
    static readonly HashSet<string> seen = new HashSet<string>();

    // Returns true once the match has ended.
    public static bool Step(string role)
    {
        SceneController scene = SceneController.instance;
        LocalGameWindowCtrl window = LocalGameWindowCtrl.instance;
        if (!opened)
        {
            opened = true;
            UIController.instance.ShowLocalGameWindow();
            if (role == "host") LocalGameWindowCtrl.instance.OnClickHostButton();
            return false;
        }
        if (!scene.isOnMultiplayerMode || !scene.warStarted)
        {
            if (role == "host" && MultiplayerController.instance.opponent != null && window != null) window.OnClickJoinLobbyActionButton();
            if (role == "join" && !joined && window != null && window.ServerDiscovery.connectionList?.Length > 0)
            {
                joined = true;
                window.OnClickJoinButton();
                Debug.Log("LAN: joined " + MultiplayerController.instance.localMultiplayerOpponentName);
            }
            return false;
        }
        if (!started)
        {
            started = true;
            Debug.Log("LAN: match started");
        }
        SceneItemBaseCtrl[] units = Object.FindObjectsOfType<SceneItemBaseCtrl>();
        foreach (SceneItemBaseCtrl u in units.Where(u => u.currentTrenchIndex >= 0 && u.currentTrenchIndex < 999))
            Say((u.isEnemy ? "enemy " : "unit ") + u.instanceId + " reached trench " + u.currentTrenchIndex);
        foreach (string id in scene.killedUnits) Say("killed enemy " + id);
        foreach (string id in scene.diedUnits) Say("lost unit " + id);
        ResultWindowMultiplayerCtrl result = ResultWindowMultiplayerCtrl.instance;
        if (scene.warEnded && result != null && result.isActiveAndEnabled)
        {
            Debug.Log("LAN: match ended, " + (scene.warPassed ? "won" : "lost") + "; the result window shows " + result.UserComponent.NameText.text + " against " + result.OpponentComponent.NameText.text + ", deaths " + result.DeathsText.text);
            return true;
        }
        if (GameOverlayWindowCtrl.instance == null || scene.warEnded) return false;
        ItemButtonCtrl soldier = GameOverlayWindowCtrl.instance.GetItemButton((int)Data.SceneItemIDs.SOLDIER);
        if (soldier != null && scene.currentCouragePoints >= 5)
        {
            soldier.OnClickThis();
            Debug.Log("LAN: dropped a soldier");
        }
        for (int i = 0; i < scene.stage.WaypointsHelper.Trenches.Length; i++) GameOverlayWindowCtrl.instance.GetTrenchActionButton(i)?.OnClickThis();
        Debug.Log("LAN: enemy units " + units.Count(u => u.isEnemy));
        return false;
    }

    static void Say(string news)
    {
        if (seen.Add(news)) Debug.Log("LAN: " + news);
    }
}
