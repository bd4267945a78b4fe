/*
 * Sets itself as the shared instance and points the Socket.IO component at the configured socket
 * path in Awake, so the path is set before any Start method runs. In Start it registers the socket
 * event handlers unless the configured environment is development. Other code can receive room
 * join, room leave, room action and user-list updates through the public UnityAction fields.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SocketIO;

public class SocketController : MonoBehaviour
{
	public static SocketController instance;

	public Image SocketConnectionIndicator;
	public SocketIOComponent socket;

	public UnityAction<SocketIOEvent> OnJoinToRoom;
	public UnityAction<SocketIOEvent> OnLeaveFromRoom;

	public UnityAction<SocketIOEvent> OnRoomAction;
	public UnityAction<SocketIOEvent> OnUserListUpdated;


	private void Awake()
	{
		instance = this;
		socket.url = __Config.socketPath;
	}

	void Start()
	{
		instance = this;

		// In development nothing is registered, so none of the socket handlers below are wired up.
		if (__Config.env == Data.ENVIRONMENT.DEVELOPMENT) return;

		SetAllEvents();
	}

	void OnApplicationQuit()
	{
	}

	public void JoinRoom(string roomName)
	{
	}

	public void LeaveRoom(string roomName, string userId)
	{
	}

	void SetAllEvents()
	{
	}

	private void OnOpenEvent(SocketIOEvent evt)
	{
	}

	private void OnConnectEvent(SocketIOEvent evt)
	{
	}

	private void OnDisconnectEvent(SocketIOEvent evt)
	{
    }

	private void OnJoinToRoomEvent(SocketIOEvent evt)
	{
	}

	private void OnLeaveFromRoomEvent(SocketIOEvent evt)
	{
	}

	private void OnUpdateUserList(SocketIOEvent evt)
	{
	}

	private void OnRoomActionEvent(SocketIOEvent evt)
	{
	}
}
