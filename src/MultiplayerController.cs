/*
 * Central multiplayer hub, reached through the static instance set in Awake. The mode chosen in
 * CreateQuickGame routes calls to the Wi-Fi helper or the computer-opponent helper, and the
 * matching Init method must run first or that helper is still null. Outgoing events are wrapped as
 * actionName/data JSON and are sent only in LOCAL_WIFI mode, while incoming ones pass through
 * OnEventReceived to MultiplayerEventHelperCtrl. Outside NPC mode a coroutine sends a snapshot of
 * the local units every 3 seconds, and a roundTrip/roundTripReply pair measures latency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Data;
using UnityEngine.Events;

public class MultiplayerController : MonoBehaviour
{
    public static MultiplayerController instance;

    /// <summary>
    /// Invoked by MultiplayerEventHelperCtrl with the data of each roomAction event.
    /// </summary>
    public UnityAction<JSONObject> OnRoomAction;

    public MC_LocalHelperCtrl localHelper;
    public MC_NPCHelperCtrl npcHelper;
    public MultiplayerMode mode;
    public bool isHost;
    public MultiplayerEventHelperCtrl eventHelper;
    public bool opponentConnected;
    public float latency;
    public String localMultiplayerConnectedIP;
    public String localMultiplayerOpponentName;
    /// <summary>
    /// Booster counts for one match; StartGame resets each of them to 1.
    /// </summary>
    public Int32 boosterAttack2XCountMultiplayer;
    public Int32 boosterProduction2XCountMultiplayer;
    public Int32 boosterShieldCountMultiplayer;

    public UserData player;
    public UserData opponent;
    LocalServerObjectCtrl _serverController;
    LocalClientObjectCtrl _clientController;
    IEnumerator _emitSyncDataCoroutine;
    /// <summary>
    /// Time.time when the last roundTrip was sent; RoundTripReplyAction measures latency from it.
    /// </summary>
    float _lastRoundTripTime;

    void Awake()
    {
        instance = this;
        eventHelper = new MultiplayerEventHelperCtrl();
        // Stays NONE until CreateQuickGame sets a mode.
        this.mode = MultiplayerMode.NONE;
    }

    public void InitLocalMultiplayer()
    {
        this.localHelper = new MC_LocalHelperCtrl();
    }

    public void InitOnlineMultiplayer()
    {

    }

    public void InitNPCMultiplayer()
    {
        this.npcHelper = new MC_NPCHelperCtrl();
    }

    /// <summary>
    /// The mode is stored first because EmitEvent, UpdateUsers and GetOwnId branch on it. NPC mode
    /// starts no sync loop, since the computer opponent runs on this device.
    /// </summary>
    public void CreateQuickGame(MultiplayerMode mode, Boolean isServer)
    {
        this.mode = mode;

        if (mode == MultiplayerMode.LOCAL_WIFI)
        {
            this.localHelper.CreateQuickGame(isServer);
        }
        else if (mode == MultiplayerMode.ONLINE)
        {
        }
        else if (mode == MultiplayerMode.NPC)
        {
            this.npcHelper.CreateQuickGame();
        }
        if (mode != MultiplayerMode.NPC)
        {
            this._emitSyncDataCoroutine = _EmitSyncData();
            StartCoroutine(this._emitSyncDataCoroutine);
        }
    }

    /// <summary>
    /// Uses the mode stored by CreateQuickGame, then stops the sync loop.
    /// </summary>
    public void DestroyQuickGame()
    {
        if (mode == MultiplayerMode.LOCAL_WIFI)
        {
            this.localHelper.DestroyQuickGame();
        }
        else if (mode == MultiplayerMode.ONLINE)
        {

        }
        else if (mode == MultiplayerMode.NPC)
        {
            this.npcHelper.DestroyQuickGame();
        }
        if (this._emitSyncDataCoroutine != null)
        {
            StopCoroutine(this._emitSyncDataCoroutine);
        }
    }

    /// <summary>
    /// Wraps evtData as {"actionName", "data"}, turning a null evtData into an empty object. Only
    /// LOCAL_WIFI sends anything, so in NPC mode events are dropped.
    /// </summary>
    public void EmitEvent(String actionName, JSONObject evtData, Boolean isReliable = true, String receiverId = null)
    {
        if (evtData == null)
        {
            evtData = new JSONObject();
        }
        JSONObject evt = new JSONObject();
        evt.AddField("actionName", actionName);
        evt.AddField("data", evtData);
        if (mode == MultiplayerMode.LOCAL_WIFI)
        {
            this.localHelper.SendMessage(evt.ToString());
        }
        else if (mode == MultiplayerMode.ONLINE)
        {
        }
    }

    public void OnEventReceived(JSONObject evtData)
    {
        // Development builds log each event except roundTrip and roundTripReply; a missing
        // actionName also skips the log, but the event is still dispatched.
        String actionName = Utils.GetString(evtData, new List<string>() { "actionName" }, null);
        if (__Config.env == ENVIRONMENT.DEVELOPMENT && actionName != null && actionName != "roundTrip" && actionName != "roundTripReply")
        {
            Debug.Log(evtData);
        }
        this.eventHelper.OnEventReceived(evtData);
    }

    /// <summary>
    /// Rebuilds player and opponent for the current mode, then refreshes LocalGameWindowCtrl if it
    /// is open. In Wi-Fi mode the opponent exists only once opponentConnected is true; in NPC mode
    /// the player is "1" and the opponent is the one MC_NPCHelperCtrl created.
    /// </summary>
    public void UpdateUsers()
    {
        if (this.mode == MultiplayerMode.LOCAL_WIFI)
        {
            this.player = null;
            this.opponent = null;
            this.player = new UserData(this.isHost ? this.localHelper.serverId : this.localHelper.clientId, LocalStore.instance.nickname);
            if (this.opponentConnected)
            {
                this.opponent = new UserData(this.isHost ? this.localHelper.clientId : this.localHelper.serverId, this.localMultiplayerOpponentName);
            }
        }
        else if (this.mode == MultiplayerMode.ONLINE)
        {
        }
        else if (this.mode == MultiplayerMode.NPC)
        {
            this.player = new UserData("1", LocalStore.instance.nickname);
            this.opponent = npcHelper.opponent;
        }

        if (LocalGameWindowCtrl.instance != null)
        {
            LocalGameWindowCtrl.instance.Refresh();
        }
    }

    /// <summary>
    /// Returns null in NPC and ONLINE modes.
    /// </summary>
    public String GetOwnId()
    {
        if (this.mode == MultiplayerMode.LOCAL_WIFI)
        {
            return this.localHelper.GetOwnId();
        }
        else if (this.mode == MultiplayerMode.ONLINE)
        {
        }
        return null;
    }

    /// <summary>
    /// UpdateUsers must have set player and opponent beforehand, because they are handed to the
    /// stage as they are.
    /// </summary>
    public void StartGame()
    {
        this.boosterAttack2XCountMultiplayer = 1;
        this.boosterShieldCountMultiplayer = 1;
        this.boosterProduction2XCountMultiplayer = 1;
        SceneController.instance.isOnMultiplayerMode = true;
        SceneController.instance.LoadCampaign(101);
        SceneController.instance.stage.InitMultiplayer("", player, opponent);
        if (MultiplayerWindowCtrl.instance != null)
        {
            MultiplayerWindowCtrl.instance.Close();
        }
        if (LocalGameWindowCtrl.instance != null)
        {
            LocalGameWindowCtrl.instance.Close();
        }
    }
    /// <summary>
    /// The current mission is unloaded before StartGame loads a new one.
    /// </summary>
    public void RestartGame()
    {
        SceneController.instance.UnloadMission();
        StartGame();
        if (ResultWindowMultiplayerCtrl.instance != null)
        {
            ResultWindowMultiplayerCtrl.instance.Close();
        }
    }

    /// <summary>
    /// Pairs with RoundTripReplyAction: a ping sent at 10.0 s and answered at 10.3 s gives a
    /// latency of (10.3 − 10.0) / 2 = 0.15 s. Only one ping is tracked, so a new call overwrites
    /// the send time.
    /// </summary>
    public void UpdateLatency()
    {
        this._lastRoundTripTime = Time.time;
        EmitEvent("roundTrip", null, true, null);
    }

    public float GetLastRoundTripTime()
    {
        return this._lastRoundTripTime;
    }

    /// <summary>
    /// Runs until DestroyQuickGame stops it; the first snapshot goes out 3 seconds after the start.
    /// </summary>
    IEnumerator _EmitSyncData()
    {
        while (true)
        {
            yield return new WaitForSeconds(3f);
            EmitSyncData();
        }
    }

    public void EmitSyncData()
    {
        EmitEvent("syncData", _GetSyncData(), true, null);
    }

    /// <summary>
    /// The snapshot holds each active user unit that is not waitingToUnload, the ids in killedUnits
    /// and diedUnits, and the war's end flags.
    /// </summary>
    JSONObject _GetSyncData()
    {
        JSONObject evtData = new JSONObject();
        JSONObject units = new JSONObject(JSONObject.Type.ARRAY);
        SceneItemBaseCtrl unit = null;
        for (int i = 0; i < SceneController.instance.userUnitsPooler.amountToPool; i++)
        {
            unit = SceneController.instance.userUnitsPooler.pooledItems[i];
            if (unit.gameObject.activeInHierarchy && !unit.waitingToUnload)
            {
                JSONObject data = this._GetData(unit);
                units.Add(data);
            }
        }
        evtData.AddField("units", units);

        JSONObject killedUnits = new JSONObject(JSONObject.Type.ARRAY);
        foreach (String instanceId in SceneController.instance.killedUnits)
        {
            killedUnits.Add(instanceId);
        }
        evtData.AddField("killedUnits", killedUnits);

        JSONObject diedUnits = new JSONObject(JSONObject.Type.ARRAY);
        foreach (String instanceId in SceneController.instance.diedUnits)
        {
            diedUnits.Add(instanceId);
        }
        evtData.AddField("diedUnits", diedUnits);

        evtData.AddField("warEnded", SceneController.instance.warEnded);
        evtData.AddField("warPassed", SceneController.instance.warPassed);

        return evtData;
    }

    /// <summary>
    /// Per-unit record; state is the render state cast to int.
    /// </summary>
    JSONObject _GetData(SceneItemBaseCtrl unit)
    {
        JSONObject data = new JSONObject();
        data.AddField("instanceId", unit.instanceId);
        data.AddField("posX", unit.transform.position.x);
        data.AddField("posY", unit.transform.position.y);
        data.AddField("isInTrench", unit.isInTrench);
        data.AddField("isWalking", unit.WalkHelper.isWalking);
        data.AddField("state", (int)unit.RenderHelper.GetCurrentState());
        return data;
    }

    public void SyncGame(JSONObject data)
    {
        foreach (JSONObject unit in data["units"].list)
        {
            _SyncUnit(unit);
        }
    }

    /// <summary>
    /// Applies one unit record from the other device to the enemy unit with the same instanceId. A
    /// position of -999 marks a missing value and is ignored. x is negated, which mirrors the
    /// sender's coordinates onto this side.
    /// </summary>
    void _SyncUnit(JSONObject data)
    {
        String instanceId = Utils.GetString(data, new List<string>() { "instanceId" }, null);
        float posX = Utils.GetFloat(data, new List<string>() { "posX" }, -999f);
        float posY = Utils.GetFloat(data, new List<string>() { "posY" }, -999f);
        bool isInTrench = data["isInTrench"].b;
        bool isWalking = data["isWalking"].b;
        if (instanceId != null)
        {
            SceneItemBaseCtrl targetUnit = SceneController.instance.GetSceneItemEnemyByInstanceId(instanceId);
            if (targetUnit != null)
            {
                if (posX != -999f && posY != -999f)
                {
                    Vector3 targetUnitPosition = new Vector3(-posX, posY, 0f);
                    // A unit within 1 unit of the reported spot is left alone, so small drift
                    // causes no jumps: a local (3, 0) against a reported (3.5, 0) stays, but a
                    // reported (5, 0) snaps.
                    if (Vector3.Distance(targetUnit.GetPosition(), targetUnitPosition) > 1f)
                    {
                        targetUnit.SetPosition(new Vector3(-posX, posY, 0f));
                    }
                }
                targetUnit.isInTrench = isInTrench;
                // A walk is started or stopped only when the two states differ, so an ongoing walk
                // is not restarted.
                if (isWalking && !targetUnit.WalkHelper.isWalking)
                {
                    targetUnit.WalkHelper.StartWalk();
                }
                else if (!isWalking && targetUnit.WalkHelper.isWalking)
                {
                    targetUnit.WalkHelper.StopWalk();
                }
            }
        }
    }
}
