/*
 * Dispatches incoming events by their actionName to handlers that update MultiplayerController's
 * connection flag, opponent name, latency and game flow. Each event carries a data object, and its
 * userId is read before dispatch.
 */
using System;
using System.Collections.Generic;
using static Data;

public class MultiplayerEventHelperCtrl
{
    public void OnEventReceived(JSONObject evtData)
    {
        // A missing actionName becomes "", which matches no case, so that event is ignored the
        // same way as an unknown name.
        String actionName = Utils.GetString(evtData, new List<string>() { "actionName" }, "");
        JSONObject data = Utils.GetObject(evtData, new List<string>() { "data" }, null);
        String userId = Utils.GetString(data, new List<string>() { "userId" }, null);
        switch (actionName)
        {
            case "serverConnected":
                this.ServerConnectedAction(userId, data);
                break;
            case "serverDisconnected":
                this.ServerDisconnectedAction(userId);
                break;
            case "clientConnected":
                this.ClientConnectedAction(userId, data);
                break;
            case "clientDisconnected":
                this.ClientDisconnectedAction(userId);
                break;
            case "roundTrip":
                this.RoundTripAction(userId, data);
                break;
            case "roundTripReply":
                this.RoundTripReplyAction(userId, data);
                break;
            case "syncData":
                this.SyncDataAction(userId, data);
                break;
            case "startGame":
                MultiplayerController.instance.StartGame();
                break;
            case "restartGame":
                MultiplayerController.instance.RestartGame();
                break;
            case "roomAction":
                // OnRoomAction is invoked without a null check, so a subscriber has to be set
                // before any roomAction arrives.
                MultiplayerController.instance.OnRoomAction(data);
                break;
        }
    }

    /// <summary>
    /// Marks the opponent as connected; the window check only guards a log line.
    /// </summary>
    public void ServerConnectedAction(String userId, JSONObject data)
    {
        MultiplayerController.instance.opponentConnected = true;
        if (LocalGameWindowCtrl.instance != null)
        {
            UnityEngine.Debug.Log("ServerConnectedAction");
        }
    }
    /// <summary>
    /// The host left: clears the flag, backs out of LocalGameWindowCtrl if it is open, and shows a
    /// two-second message.
    /// </summary>
    public void ServerDisconnectedAction(String userId)
    {
        UnityEngine.Debug.Log("ServerDisconnectedAction");
        MultiplayerController.instance.opponentConnected = false;
        if (LocalGameWindowCtrl.instance != null)
        {
            LocalGameWindowCtrl.instance.OnClickBackButton();
        }
        UIController.instance.ShowMessageWindow("Host disconnected!", 2f);
    }
    /// <summary>
    /// The opponent's name is read from data only while LocalGameWindowCtrl is open and the mode is
    /// LOCAL_WIFI; with no window open, only the connected flag changes.
    /// </summary>
    public void ClientConnectedAction(String userId, JSONObject data)
    {
        MultiplayerController.instance.opponentConnected = true;
        if (LocalGameWindowCtrl.instance != null)
        {
            UnityEngine.Debug.Log("ClientConnectedAction");
            if (MultiplayerController.instance.mode == MultiplayerMode.LOCAL_WIFI)
            {
                MultiplayerController.instance.localMultiplayerOpponentName = Utils.GetString(data, new List<string>() { "name" }, "");
            }
            MultiplayerController.instance.UpdateUsers();
        }
    }
    public void ClientDisconnectedAction(String userId)
    {
        UnityEngine.Debug.Log("ClientDisconnectedAction");
        MultiplayerController.instance.opponentConnected = false;
        MultiplayerController.instance.UpdateUsers();
    }
    /// <summary>
    /// Answers a ping at once so the sender can time the round trip.
    /// </summary>
    public void RoundTripAction(String userId, JSONObject data)
    {
        MultiplayerController.instance.EmitEvent("roundTripReply", null, true, null);
    }
    /// <summary>
    /// Takes half the round trip as one-way latency, using the send time stored by UpdateLatency.
    /// </summary>
    public void RoundTripReplyAction(String userId, JSONObject data)
    {
        MultiplayerController.instance.latency = (UnityEngine.Time.time - MultiplayerController.instance.GetLastRoundTripTime()) / 2f;
        UnityEngine.Debug.Log(MultiplayerController.instance.latency);
    }
    public void SyncDataAction(String userId, JSONObject data)
    {
        // Sync data that arrives after the war has ended is dropped.
        if (SceneController.instance.warEnded)
        {
            return;
        }
        UnityEngine.Debug.Log("SyncDataAction");
        MultiplayerController.instance.SyncGame(data);
    }
}
