/*
 * Window where the player chooses a multiplayer mode. Online play needs some network connection
 * and the remote-config flag; local play needs a local-area connection. Both close this window
 * before opening the next one. The NPC quick game button appears only in the DEVELOPMENT
 * environment, and the home and back buttons both return to the main menu.
 */
using UnityEngine;
using static Data;

public class MultiplayerWindowCtrl : ClosableWindowCtrl
{
  public static MultiplayerWindowCtrl instance;
  public GameObject NPCButton;

  public override void SetOptions(ClosableWindowOptions options)
  {
    instance = this;
    base.SetOptions(options);
    NPCButton.SetActive(__Config.env == ENVIRONMENT.DEVELOPMENT);
  }

  public void OnClickOnlineButton()
  {
    // Any reachability other than NotReachable passes this check, whether cellular or local
    // network.
    if (Application.internetReachability == NetworkReachability.NotReachable)
    {
      UIController.instance.ShowMessageWindow("No network connection!", 2f);
      return;
    }
    // With a connection but the remote-config flag off, the window stays open and shows a message.
    if (RemoteConfig.instance.onlineMultiplayerEnabled)
    {
      Close();
      UIController.instance.ShowOnlineGameWindow();
    }
    else
    {
      UIController.instance.ShowMessageWindow("Sorry! Not available.", 2f);
    }
  }

  public void OnClickLocalButton()
  {
    // Only ReachableViaLocalAreaNetwork passes, so a device on mobile data alone is sent back with
    // the Wi-Fi message.
    if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
    {
      UIController.instance.ShowMessageWindow("Make sure that Wi-Fi is turned on, then try again!", 3f);
      return;
    }
    Close();
    UIController.instance.ShowLocalGameWindow();
  }

  public void OnClickNPCButton()
  {
    // The NPC setup runs before the quick game is created in NPC mode.
    MultiplayerController.instance.InitNPCMultiplayer();
    MultiplayerController.instance.CreateQuickGame(MultiplayerMode.NPC, true);
  }

  public override void OnClickHomeButton()
  {
    Close();
    UIController.instance.ShowMainMenuWindow();
  }

  public override void OnClickBackButton()
  {
    Close();
    UIController.instance.ShowMainMenuWindow();
  }
}
