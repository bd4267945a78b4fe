/*
 * Hosts a local match as a UNet server on the configured port, accepting up to 100 connections and
 * relaying text messages under ID 1000. CreateServer shuts down any earlier server, registers
 * handlers and configures two channels. It marks MultiplayerController as host only if listening
 * succeeds. Received messages are parsed as JSON and passed to
 * MultiplayerController.OnEventReceived. A client connecting, and this object being destroyed,
 * each emit a JSON event with the local player's id and name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class LocalServerObjectCtrl : MonoBehaviour
{
	public static LocalServerObjectCtrl instance;

	public const int maxConnections = 100;
	public const short messageID = 1000;

	void Start()
	{
		instance = this;
	}

	public void CreateServer()
	{
		// Shutting down first clears a server left from an earlier match before handlers are
		// registered again.
		NetworkServer.Shutdown();

		RegisterHandlers();

		ConnectionConfig config = new ConnectionConfig();
		config.AddChannel(QosType.ReliableFragmented);
		config.AddChannel(QosType.UnreliableFragmented);

		HostTopology topology = new HostTopology(config, maxConnections);

		// On a configuration or listen failure, only a log line is written and isHost is left
		// unchanged.
		if (!NetworkServer.Configure(topology))
		{
			Debug.Log("No server created, error on the configuration definition");
			return;
		}

		if (NetworkServer.Listen(__Config.localMultiplayerPort))
		{
			MultiplayerController.instance.isHost = true;
			Debug.Log("Server created, listening on port: " + __Config.localMultiplayerPort);
		}
		else
		{
			Debug.Log("No server created, could not listen to the port: " + __Config.localMultiplayerPort);
		}
	}

	private void OnApplicationQuit()
	{
		NetworkServer.Shutdown();
	}

	private void OnDestroy()
	{
		if (SceneController.instance == null) return;
		// Runs on SceneController because coroutines on this object stop once it is destroyed. If
		// SceneController is gone, no event is sent and nothing is disconnected here.
		SceneController.instance.StartCoroutine(_DisconnectServer());
	}

	IEnumerator _DisconnectServer()
	{
		_EmitServerDisconnection();

		yield return new WaitForSeconds(0.1f);

		// The user list is refreshed after the 0.1 s wait and before all connections are dropped.
		MultiplayerController.instance.UpdateUsers();

		NetworkServer.DisconnectAll();
		UnRegisterHandlers();
	}

	void _EmitServerDisconnection()
	{
		JSONObject jsonObject = new JSONObject();

		jsonObject.AddField("userId", MultiplayerController.instance.player.id);
		jsonObject.AddField("name", MultiplayerController.instance.player.nickname);

		MultiplayerController.instance.EmitEvent("serverDisconnected", jsonObject);
	}

	void RegisterHandlers()
	{
		NetworkServer.RegisterHandler(MsgType.Connect, OnClientConnected);
		NetworkServer.RegisterHandler(MsgType.Disconnect, OnClientDisconnected);
		NetworkServer.RegisterHandler(messageID, OnMessageReceived);
	}

	void UnRegisterHandlers()
	{
		NetworkServer.UnregisterHandler(MsgType.Connect);
		NetworkServer.UnregisterHandler(MsgType.Disconnect);
		NetworkServer.UnregisterHandler(messageID);
	}

	void OnClientConnected(UnityEngine.Networking.NetworkMessage netMessage)
	{
		JSONObject jsonObject = new JSONObject();

		// The event carries the host's own player data, not the joining client's.
		jsonObject.AddField("userId", MultiplayerController.instance.player.id);
		jsonObject.AddField("name", MultiplayerController.instance.player.nickname);

		MultiplayerController.instance.EmitEvent("serverConnected", jsonObject);
	}

	void OnClientDisconnected(UnityEngine.Networking.NetworkMessage netMessage)
	{
	}

	void OnMessageReceived(UnityEngine.Networking.NetworkMessage netMessage)
	{
		NetworkMessage message = netMessage.ReadMessage<NetworkMessage>();
		MultiplayerController.instance.OnEventReceived(new JSONObject(message.message));
	}

	public void SendMessage(string message)
	{
		if (!MultiplayerController.instance.opponentConnected) return;

		NetworkMessage messageObject = new NetworkMessage();
		messageObject.message = message;

		// Goes to every connected client, unlike the client side, which sends on its single
		// connection.
		NetworkServer.SendToAll(messageID, messageObject);
	}
}
