/*
 * Starts a quick local match by creating a fresh host or client object, and sends messages through
 * whichever one it holds. CreateQuickGame destroys any earlier objects first, which triggers their
 * disconnection coroutines. Ids are fixed: the host reports serverId and the joiner clientId.
 */
using UnityEngine;

public class MC_LocalHelperCtrl
{
	public string serverId = "1";
	public string clientId = "2";

	public bool isServer;

	LocalServerObjectCtrl _serverObject;
	LocalClientObjectCtrl _clientObject;

	public void CreateQuickGame(bool isServer)
	{
		this.isServer = isServer;

		DestroyQuickGame();

		if(isServer)
		{
			GameObject serverObject = new GameObject();
			serverObject.name = "_ServerController";
			_serverObject = serverObject.AddComponent<LocalServerObjectCtrl>();
			_serverObject.CreateServer();
		}
		else
		{
			GameObject clientObject = new GameObject();
			clientObject.name = "_ClientController";
			_clientObject = clientObject.AddComponent<LocalClientObjectCtrl>();
			_clientObject.CreateClient();
		}
	}

	public void DestroyQuickGame()
	{
		if(_serverObject != null)
		{
			GameObject.Destroy(_serverObject.gameObject);
		}

		if(_clientObject != null)
		{
			GameObject.Destroy(_clientObject.gameObject);
		}
	}

	public void SendMessage(string message)
	{
		// If isServer is set but no server object exists, the message goes to the client object
		// when one is present.
		if (isServer && _serverObject != null)
		{
			_serverObject.SendMessage(message);
		}
		else if (_clientObject != null)
		{
			_clientObject.SendMessage(message);
		}
	}

	public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
	{

	}

	public string GetOwnId()
	{
		return isServer ? serverId : clientId;
	}
}
