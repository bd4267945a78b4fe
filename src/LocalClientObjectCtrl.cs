/*
 * Runs the joining side of a local match as a UNet client. It connects to the host address held by
 * MultiplayerController and relays text messages. Outgoing strings go out wrapped in a
 * NetworkMessage under ID 1000. Incoming ones are parsed as JSON and handed to
 * MultiplayerController.OnEventReceived. Connecting, and being destroyed, each emit a JSON event
 * with the local player's id and name. The NetworkMessage class below carries that one string and
 * is also used by the server side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class LocalClientObjectCtrl : MonoBehaviour
{
	public const short messageID = 1000;
	public static LocalClientObjectCtrl instance;

	NetworkClient client;

	void Start()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (SceneController.instance == null) return;
		// Teardown runs on SceneController because coroutines on this object stop once it is
		// destroyed. Without SceneController, no event is emitted and nothing is disconnected
		// here.
		SceneController.instance.StartCoroutine(_DisconnectClient());
	}

	IEnumerator _DisconnectClient()
	{
		_EmitClientDisconnection();

		// Waits 0.1 s after emitting the event, before connections and handlers are dropped.
		yield return new WaitForSeconds(0.1f);

		client.Disconnect();
		UnRegisterHandlers();
	}

	private void OnApplicationQuit()
	{
	}

	void _EmitClientDisconnection()
	{
		JSONObject jsonObject = new JSONObject();

		jsonObject.AddField("userId", MultiplayerController.instance.player.id);
		jsonObject.AddField("name", MultiplayerController.instance.player.nickname);

		MultiplayerController.instance.EmitEvent("clientDisconnected", jsonObject);
	}

	public void CreateClient()
	{
		ConnectionConfig config = new ConnectionConfig();
		// Channel 0 is reliable fragmented and channel 1 unreliable fragmented, the same as the
		// server, and the client allows one connection.
		config.AddChannel(QosType.ReliableFragmented);
		config.AddChannel(QosType.UnreliableFragmented);

		client = new NetworkClient();
		client.Configure(config, 1);

		RegisterHandlers();

		client.Connect(MultiplayerController.instance.localMultiplayerConnectedIP, __Config.localMultiplayerPort);
	}

	void RegisterHandlers()
	{
		// Handlers are registered before Connect is called, so the Connect message reaches
		// OnConnected.
		client.RegisterHandler(messageID, OnMessageReceived);
		client.RegisterHandler(MsgType.Connect, OnConnected);
		client.RegisterHandler(MsgType.Disconnect, OnDisconnected);
	}

	void UnRegisterHandlers()
	{
		client.UnregisterHandler(messageID);
		client.UnregisterHandler(MsgType.Connect);
		client.UnregisterHandler(MsgType.Disconnect);
	}

	void OnConnected(UnityEngine.Networking.NetworkMessage message)
	{
		JSONObject jsonObject = new JSONObject();

		jsonObject.AddField("userId", MultiplayerController.instance.player.id);
		jsonObject.AddField("name", MultiplayerController.instance.player.nickname);

		MultiplayerController.instance.EmitEvent("clientConnected", jsonObject);
	}

	void OnDisconnected(UnityEngine.Networking.NetworkMessage message)
	{
	}

	void OnMessageReceived(UnityEngine.Networking.NetworkMessage netMessage)
	{
		NetworkMessage message = netMessage.ReadMessage<NetworkMessage>();
		MultiplayerController.instance.OnEventReceived(new JSONObject(message.message));
	}

	public void SendMessage(string message)
	{
		// Messages are dropped silently until MultiplayerController reports a connected opponent.
		if (!MultiplayerController.instance.opponentConnected) return;

		NetworkMessage messageObject = new NetworkMessage();
		messageObject.message = message;

		client.Send(messageID, messageObject);
	}
}

public class NetworkMessage : MessageBase
{
	public string message;

	public NetworkMessage()
	{

	}

	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(message);
	}

	public override void Deserialize(NetworkReader reader)
	{
		message = reader.ReadString();
	}
}
