/*
 * Finds hosts on the local network through UNet broadcast discovery and keeps a list of those
 * heard recently. As a client, it adds each new sender address and pushes back its expiry on every
 * repeat broadcast. A coroutine drops entries not heard within _timeout seconds. Each change
 * rebuilds connectionList and passes it to LocalGameWindowCtrl if one exists. SetAsServer stops
 * the listening and that cleanup and broadcasts instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ServerDiscovery : NetworkDiscovery
{
	public class ConnectionInfo
	{
		public string ipAddress;
		public int port;
		public string name;

		public ConnectionInfo(string fromAddress, string data)
		{
			ipAddress = fromAddress.Substring(fromAddress.LastIndexOf(":") + 1, fromAddress.Length - (fromAddress.LastIndexOf(":") + 1));
			name = data;
		}
	}

	public static ServerDiscovery instance;
	public ConnectionInfo[] connectionList;
	float _timeout = 1f;

	/// <summary>
	/// Both maps hold the same ConnectionInfo objects. One maps each object to its expiry time, and
	/// the other maps its IP to it, so repeat broadcasts find and update the existing entry.
	/// </summary>
	Dictionary<ConnectionInfo, float> connections = new Dictionary<ConnectionInfo, float>();
	Dictionary<string, ConnectionInfo> addressToConnectionInfoMap = new Dictionary<string, ConnectionInfo>();
	IEnumerator _CleanupExpiredEntriesCoroutine;

	void Awake()
	{
		instance = this;
	}

	public void SetAsServer()
	{
		StopClient();

		Initialize();
		StartAsServer();
	}

	public void SetAsClient()
	{
		Initialize();
		StartAsClient();

		if (_CleanupExpiredEntriesCoroutine != null)
			StopCoroutine(_CleanupExpiredEntriesCoroutine);

		_CleanupExpiredEntriesCoroutine = CleanupExpiredEntries();
		StartCoroutine(_CleanupExpiredEntriesCoroutine);
	}

	public void StopClient()
	{
		if (_CleanupExpiredEntriesCoroutine != null)
			StopCoroutine(_CleanupExpiredEntriesCoroutine);

		if (isClient)
			StopBroadcast();
	}

	public IEnumerator CleanupExpiredEntries()
	{
		while (true)
		{
			bool updatedList = false;

			List<ConnectionInfo> connectionsToRemove = new List<ConnectionInfo>();

			foreach (KeyValuePair<ConnectionInfo, float> entry in connections)
			{
				// Example: an entry heard at 10.2 with a 1 s timeout expires at 11.2 and is
				// removed on the first check at or after that time.
				if (entry.Value <= Time.time)
				{
					connectionsToRemove.Add(entry.Key);
					updatedList = true;
				}
			}

			foreach (ConnectionInfo info in connectionsToRemove)
			{
				connections.Remove(info);
				addressToConnectionInfoMap.Remove(info.ipAddress);
			}

			if (updatedList)
			{
				UpdateConnectionInfos();
			}

			yield return new WaitForSeconds(_timeout);
		}
	}

	public override void OnReceivedBroadcast(string fromAddress, string data)
	{
		base.OnReceivedBroadcast(fromAddress, data);

		ConnectionInfo incoming = new ConnectionInfo(fromAddress, data);

		// Only a new address rebuilds the list; for a known address, only its expiry is pushed
		// back.
		if (!addressToConnectionInfoMap.ContainsKey(incoming.ipAddress))
		{
			connections.Add(incoming, Time.time + _timeout);
			addressToConnectionInfoMap.Add(incoming.ipAddress, incoming);

			UpdateConnectionInfos();
		}
		else
		{
			incoming = addressToConnectionInfoMap[incoming.ipAddress];
			connections[incoming] = Time.time + _timeout;
		}
	}

	void UpdateConnectionInfos()
	{
		connectionList = new ConnectionInfo[connections.Count];
		int index = 0;

		foreach (KeyValuePair<ConnectionInfo, float> entry in connections)
		{
			connectionList[index] = entry.Key;
			index++;
		}

		if (LocalGameWindowCtrl.instance != null)
		{
			LocalGameWindowCtrl.instance.UpdateConnectionInfos(connectionList);
		}
	}
}
