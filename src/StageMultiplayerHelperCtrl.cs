/*
 * Sends this player's game moves to the multiplayer room through the shared MultiplayerController.
 * The constructor subscribes to its OnRoomAction event, and OnDestroy removes that handler. The
 * class is not a MonoBehaviour, so its owner must call OnDestroy itself. Every Emit method builds
 * a JSON payload, most of them tagged with the local user's id, and hands it to EmitRoomAction.
 * EmitRoomAction wraps the payload as {actionName, data} and sends it as a single "roomAction"
 * event.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SocketIO;
using UnityEngine.Events;

public class StageMultiplayerHelperCtrl
{
    private Data.UserData _user;
    private Data.UserData _opponent;
	public StageMultiplayerHelperCtrl (string room, Data.UserData user, Data.UserData opponent) 
    {
        _user = user;
        _opponent = opponent;
        MultiplayerController.instance.OnRoomAction += OnRoomActionEvent;
    }

    public void OnDestroy () 
    {
        MultiplayerController.instance.OnRoomAction -= OnRoomActionEvent;
    }

    public void EmitRoomAction (string actionName, JSONObject actionData) 
    {
        JSONObject data = new JSONObject ();
        data.AddField ("actionName", actionName);
        data.AddField ("data", actionData);
        MultiplayerController.instance.EmitEvent ("roomAction", data);
    }

    /// <summary>
    /// Unwraps the socket event so the overload below receives only its JSON payload.
    /// </summary>
    public void OnRoomActionEvent (SocketIOEvent evt) 
    {
        this.OnRoomActionEvent (evt.data);
    }

    public void OnRoomActionEvent (JSONObject evtData) 
    {
        JSONObject data = Utils.GetObject (evtData, new List<string> { "data" }, null);
        // A unit event's instance id is the owner's: killed there, it is the own unit here;
        // passing a trench there, it is the enemy here.
        string instanceId = Utils.GetString (data, new List<string> { "instanceId" }, null);
        switch (Utils.GetString (evtData, new List<string> { "actionName" }, "")) {
            case "dropUnit":
                SceneController.instance.DropUnitMultiplayer (data);
                break;
            case "win":
                SceneController.instance.Defeated ();
                break;
            case "unitKilled":
                SceneController.instance.GetSceneItemUserByInstanceId (instanceId)?.Kill ();
                break;
            case "openTrenchUnit":
                SceneController.instance.GetSceneItemEnemyByInstanceId (instanceId)?.OpenTrench ();
                break;
            case "activateMask":
                SceneController.instance.UseMask (true);
                break;
            case "deactivateMask":
                SceneController.instance.StartCoroutine (SceneController.instance._DeactivateMask (0, true));
                break;
            // The shot is shown where it fell, mirrored as a drop is.
            case "dropArtillery":
                UnityEngine.Vector3 shot = new UnityEngine.Vector3 (-Utils.GetFloat (data, new List<string> { "posX" }), Utils.GetFloat (data, new List<string> { "posY" }), 0);
                foreach (string fx in Items.instance.GetSceneItemById ((int)Data.SceneItemIDs.USER_ARTILLERY).attackFXs) {
                    SceneController.instance.ShowParticle (fx, shot, 0, -1);
                }
                break;
        }
    }

    public void EmitRoomActionForDropUnit (SceneItemBaseCtrl unit) 
    {
        // Passing 999 for both coordinates tells the overload below to leave posX and posY out of
        // the payload.
        this.EmitRoomActionForDropUnit (unit, 999, 999);
    }

    public void EmitRoomActionForUseMask () 
    {

        JSONObject emitData = new JSONObject ();
        emitData.AddField ("userId", _user.id);
        EmitRoomAction ("activateMask", emitData);
    }

    public void EmitRoomActionForDeactivateMask () 
    {

        JSONObject emitData = new JSONObject ();
        emitData.AddField ("userId", _user.id);
        EmitRoomAction ("deactivateMask", emitData);
    }

    public void EmitRoomActionForDropUnit (SceneItemBaseCtrl unit, float posX, float posY) 
    {
        JSONObject sentData = new JSONObject ();
        sentData.AddField ("userId", _user.id);
        sentData.AddField ("instanceId", unit.instanceId);
        sentData.AddField ("itemId", unit.itemData.itemId);
        sentData.AddField ("randomParameter", unit.randomParameter);
        sentData.AddField ("randomPosX", unit.RenderHelper.randomPosX);
        sentData.AddField ("randomPosY", unit.RenderHelper.randomPosY);
        sentData.AddField ("useMask", SceneController.instance.isMaskActivatedUser);
        // The position is sent only when neither coordinate equals the 999 marker; otherwise the
        // receiver gets just the random offsets and mask state.
        if (posX != 999 && posY != 999) {
            sentData.AddField ("posX", posX);
            sentData.AddField ("posY", posY);
        }
        EmitRoomAction ("dropUnit", sentData);
    }

    /// <summary>
    /// The caller's actionName becomes the room action name, so the payload ends up nested twice:
    /// {actionName, data: {userId, instanceId, data}}.
    /// </summary>
    public void EmitRoomActionForUnitEvents (string instanceId, string actionName, JSONObject actionData) 
    {
        JSONObject sentData = new JSONObject ();
        sentData.AddField ("userId", _user.id);
        sentData.AddField ("instanceId", instanceId);
        sentData.AddField ("data", actionData);
        EmitRoomAction (actionName, sentData);
    }

	public void EmitRoomActionForArtillery (UnityEngine.Vector3 pos){
        JSONObject sentData = new JSONObject ();
        sentData.AddField ("userId", _user.id);
        sentData.AddField ("posX", pos.x);
        sentData.AddField ("posY", pos.y);
        EmitRoomAction ("dropArtillery", sentData);
    }

    public void EmitRoomActionForWin () 
    {
        JSONObject sentData = new JSONObject ();
        sentData.AddField ("userId", _user.id);
        EmitRoomAction ("win", sentData);
    }

    /// <summary>
    /// Sends the trench index with the instance ids of the listed units, and unlike the other
    /// actions the payload carries no userId. An empty list sends an empty array.
    /// </summary>
    public void EmitRoomActionForOpenTrenchStage(int trenchIndex, List<SceneItemBaseCtrl> units) 
    {
        JSONObject instanceIds = new JSONObject (JSONObject.Type.ARRAY);
        foreach (SceneItemBaseCtrl unit in units) {
            instanceIds.Add (unit.instanceId);
        }
        JSONObject emitData = new JSONObject ();
        emitData.AddField ("units", instanceIds);
        emitData.AddField ("trenchIndex", trenchIndex);
        EmitRoomAction ("openTrenchStage", emitData);
    }
}
