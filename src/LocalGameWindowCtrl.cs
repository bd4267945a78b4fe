/*
 * Runs the local Wi-Fi lobby. Opening the window starts local multiplayer and a client-mode
 * ServerDiscovery component, then shows the page that browses found hosts. Hosting swaps in a
 * server-mode discovery that broadcasts the local nickname and opens the lobby page with a Start
 * button. Joining copies the selected host's address and name into MultiplayerController before
 * creating the game. UpdateConnectionInfos and the left and right buttons move
 * _selectedConnectionIndex through ServerDiscovery.connectionList, and RefreshUI displays the
 * choice. Refresh fills the two user slots from MultiplayerController's player and opponent.
 */
using UnityEngine;
using TMPro;

public class LocalGameWindowCtrl : ClosableWindowCtrl
{
  //==PUBLIC FIELDS==
  public static LocalGameWindowCtrl instance;
  public GameObject JoinedUserComponent;
  public GameObject LookingClientsContainer;
  public GameObject JoinLobbyContainer;
  public TextMeshProUGUI PlayerNameText;
  public TextMeshProUGUI FoundedPlayersCountText;
  public GameObject JoinLobbyActionButton;
  public TextMeshProUGUI JoinLobbyActionButtonText;
  public GameObject JoinedUsersContainer;
  public ServerDiscovery ServerDiscovery;
  public UserComponentCtrl UserComponent;
  public UserComponentCtrl OpponentComponent;
  //==PRIVATE FIELDS==
  private int _selectedConnectionIndex;//For list items from ServerDiscovery
  private string _selectedIPAddress;//Of the host that RefreshUI showed last

  //==PUBLIC MEMBERS==
  public override void SetOptions (ClosableWindowOptions options) {
    // The static instance is set before anything else so other code can reach this window while it
    // initializes.
    instance = this;
    base.SetOptions(options);
    MultiplayerController.instance.InitLocalMultiplayer();
    LookingClientsContainer.SetActive(false);
    JoinLobbyContainer.SetActive(false);
    // The selection is reset before discovery restarts, so an index from an earlier session never
    // points into a new, shorter list.
    _selectedConnectionIndex = 0;
    _ClearAllJoinedPlayerComponents();
    _CreateServerDiscovery(false);
    ActivateLookingClientsPage(true);
  }

  public override void Close() {
    if (ServerDiscovery != null)
      DestroyImmediate(ServerDiscovery);
    base.Close();
  }
  //Button Events
  public void OnClickHostButton() {
    _CreateServerDiscovery(true);
    ActivateJoinLobbyPage(true);
    JoinLobbyActionButton.SetActive(true);
    JoinLobbyActionButtonText.text = "Start";
    JoinLobbyActionButtonText.gameObject.SetActive(true);
    MultiplayerController.instance.opponentConnected = false;
    MultiplayerController.instance.CreateQuickGame(Data.MultiplayerMode.LOCAL_WIFI,true);
    MultiplayerController.instance.UpdateUsers();
  }

  /// <summary>
  /// Only one discovery component exists at a time. The old one is destroyed immediately before a
  /// new one is added, so switching from client to host never leaves both on the GameObject.
  /// </summary>
  private void _CreateServerDiscovery(bool isServer) {
    if (ServerDiscovery != null)
      DestroyImmediate(ServerDiscovery);
    ServerDiscovery = gameObject.AddComponent<ServerDiscovery>();
    ServerDiscovery.showGUI = false;
    if (isServer) {
      // The host's broadcast payload is the local nickname, and it must be set before SetAsServer.
      ServerDiscovery.broadcastData = LocalStore.instance.nickname;
      ServerDiscovery.SetAsServer();
      return;
    }
    ServerDiscovery.SetAsClient();
  }

  public void OnClickJoinButton() {
    // Joining needs at least one found host; with none, the button does nothing.
    if (ServerDiscovery.connectionList == null || ServerDiscovery.connectionList.Length == 0) {
      //No connection
      return;
    }
    LookingClientsContainer.SetActive(false);
    JoinLobbyContainer.SetActive(true);
    // The action button is hidden for a joiner because OnClickJoinLobbyActionButton only acts for
    // the host.
    JoinLobbyActionButton.SetActive(false);
    MultiplayerController.instance.localMultiplayerConnectedIP = ServerDiscovery.connectionList[_selectedConnectionIndex].ipAddress;
    MultiplayerController.instance.localMultiplayerOpponentName = ServerDiscovery.connectionList[_selectedConnectionIndex].name;
    MultiplayerController.instance.opponentConnected = true;
    MultiplayerController.instance.isHost = false;
    MultiplayerController.instance.CreateQuickGame(Data.MultiplayerMode.LOCAL_WIFI,false);
    MultiplayerController.instance.UpdateUsers();
  }

  public void UpdateConnectionInfos(ServerDiscovery.ConnectionInfo[] list) {
    // Keeps the same host selected across refreshes by matching its IP. For example, if the
    // selected host moves from index 2 to index 0 in the new list, the index becomes 0; if the
    // host is gone, it falls back to 0. RefreshUI then indexes connectionList with the new index,
    // so connectionList must hold the new entries by then.
    _selectedConnectionIndex = 0;
    if (ServerDiscovery.connectionList != null && ServerDiscovery.connectionList.Length > 0) {
      //We are refreshing list. Keep old selected item
      for (int i = 0; i < list.Length; i++) {
        if (list[i].ipAddress == _selectedIPAddress) {
          _selectedConnectionIndex = i;
        }
      }
    }
    RefreshUI();
  }

  public void RefreshUI() {
    // A null list counts as zero found players.
    int listCount = ServerDiscovery.connectionList == null  ? 0 : ServerDiscovery.connectionList.Length;
    FoundedPlayersCountText.text = "FOUND "+listCount+" PLAYERS";
    if (listCount > 0) {
      PlayerNameText.text = ServerDiscovery.connectionList[_selectedConnectionIndex].name;
      _selectedIPAddress = ServerDiscovery.connectionList[_selectedConnectionIndex].ipAddress;
    }
    else
      PlayerNameText.text = "(LOOKING FOR PLAYERS)";
  }

  public void OnClickRightButton() {
    if (ServerDiscovery.connectionList == null) {
      return;
    }
    // Wraps around. With 3 hosts, Right from index 2 goes to 0 and Left from 0 goes to 2.
    _selectedConnectionIndex++;
    if (_selectedConnectionIndex >= ServerDiscovery.connectionList.Length)
      _selectedConnectionIndex = 0;
    RefreshUI();
  }

  public void OnClickLeftButton() {
    if (ServerDiscovery.connectionList == null) {
      return;
    }
    _selectedConnectionIndex--;
    if (_selectedConnectionIndex < 0)
      _selectedConnectionIndex = ServerDiscovery.connectionList.Length - 1;
    RefreshUI();
  }

  //OVERRIDE
  public override void OnClickHomeButton() {
    Close();
    UIController.instance.ShowMainMenuWindow();
    MultiplayerController.instance.DestroyQuickGame();
  }
  public override void OnClickBackButton() {
    // Back from the browsing page leaves for the multiplayer window. Back from the lobby page
    // returns to browsing, drops the quick game and restarts discovery as a client.
    if (LookingClientsContainer.activeSelf) {
      Close();
      UIController.instance.ShowMultiplayerWindow();
      DestroyImmediate(ServerDiscovery);
    }
    if (JoinLobbyContainer.activeSelf) {
      ActivateLookingClientsPage(true);
      MultiplayerController.instance.DestroyQuickGame();
      _CreateServerDiscovery(false);
      RefreshUI();
    }
  }

  public void OnClickJoinLobbyActionButton() {
    //NO OPPONENT
    if (MultiplayerController.instance.isHost) {
      if (MultiplayerController.instance.opponent == null) {
        UIController.instance.ShowMessageWindow("No players connected!",3f);
        return;
      }
      //GAME START
      JSONObject data = new JSONObject();
      MultiplayerController.instance.EmitEvent("startGame",data,true,null);
      MultiplayerController.instance.StartGame();
    }
  }

  //PRIVATE MEMBERS
  private void _ClearAllJoinedPlayerComponents() {
    // Passing null puts each slot into its "Searching." state.
    UserComponent.SetUser(null);
    OpponentComponent.SetUser(null);
  }

  /// <summary>
  /// The two pages are mutually exclusive; each activator shows one and hides the other.
  /// </summary>
  public void ActivateLookingClientsPage(bool isTrue) {
    LookingClientsContainer.SetActive(isTrue);
    JoinLobbyContainer.SetActive(!isTrue);
  }

  public void ActivateJoinLobbyPage(bool isTrue) {
    LookingClientsContainer.SetActive(!isTrue);
    JoinLobbyContainer.SetActive(isTrue);
  }

  public void Refresh() {
    // Both slots are cleared first so a user who has left shows as searching again.
    _ClearAllJoinedPlayerComponents();
    if (MultiplayerController.instance.player != null) {
      UserComponent.SetUser(MultiplayerController.instance.player);
    }
    if (MultiplayerController.instance.opponent != null) {
      OpponentComponent.SetUser(MultiplayerController.instance.opponent);
    }
  }
}
