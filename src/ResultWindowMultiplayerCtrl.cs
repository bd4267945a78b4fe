/*
 * Result window for a multiplayer match. It shows both players, marks the winner, and shows
 * spending and death counts. For online modes it offers a triple-coin reward after a rewarded ad,
 * once per showing; for local Wi-Fi games it hides that offer and offers a try-again button
 * instead.
 */
using UnityEngine;
using TMPro;
using static Data;

public class ResultWindowMultiplayerOptions : ClosableWindowOptions
{
  public bool victory;
}

public class ResultWindowMultiplayerCtrl : ClosableWindowCtrl
{

  public static ResultWindowMultiplayerCtrl instance;
  public TextMeshProUGUI SpentText;
  public TextMeshProUGUI DeathsText;
  public UserComponentCtrl UserComponent;
  public UserComponentCtrl OpponentComponent;
  public TextMeshProUGUI CoinCountText;
  public GameObject X3Panel;
  public GameObject TryAgainButton;
  /// <summary>
  /// Reset on every SetOptions so the triple reward can be taken once per result screen.
  /// </summary>
  private bool _isUsedX3Reward;
  private int _gainedCoinCount;

  void Awake()
  {
    instance = this;
  }

  public override void SetOptions(ClosableWindowOptions options)
  {
    base.SetOptions(options);
    _SetOptions(options as ResultWindowMultiplayerOptions);
  }

  private void _SetOptions(ResultWindowMultiplayerOptions options)
  {
    _isUsedX3Reward = false;

    X3Panel.SetActive(true);
    // The first SetActive(true) is overridden at once: the panel ends up shown for every mode
    // except LOCAL_WIFI.
    X3Panel.SetActive(MultiplayerController.instance.mode != MultiplayerMode.LOCAL_WIFI);

    SpentText.text = SceneController.instance.totalExpense.ToString();
    DeathsText.text = SceneController.instance.deathCount.ToString();
    GameOverlayWindowCtrl.instance.DeactivateAllItemButtons();

    //User component
    UserComponent.SetUser(MultiplayerController.instance.player);

    //Opponent component
    OpponentComponent.SetUser(MultiplayerController.instance.opponent);

    // Exactly one side is marked the winner: the player on victory, the opponent otherwise.
    UserComponent.SetAsWinner(options.victory);
    OpponentComponent.SetAsWinner(!options.victory);

    // Try again is offered only in LOCAL_WIFI mode.
    TryAgainButton.SetActive(MultiplayerController.instance.mode == MultiplayerMode.LOCAL_WIFI);
  }

  public void OnClickMainMenuButton()
  {
    SceneController.instance.UnloadMission();
    MultiplayerController.instance.DestroyQuickGame();
    UIController.instance.ShowMainMenuWindow();
    Close();
    AdController.instance.ShowNonRewardAd();
  }
  public void OnClickTryAgainButton()
  {
    // With the opponent gone, only a message is shown and no restart is sent.
    if (!MultiplayerController.instance.opponentConnected)
    {
      UIController.instance.ShowMessageWindow("Opponent disconnected!", 3f);
      return;
    }
    // The restart event goes to the opponent with an empty JSON object before the local game
    // restarts.
    JSONObject data = new JSONObject();
    MultiplayerController.instance.EmitEvent("restartGame", data);
    MultiplayerController.instance.RestartGame();
  }
  public void OnClickGainResourcesPanel()
  {
    // Three guards in turn: no offer in LOCAL_WIFI mode, none when the coin count is zero or less,
    // and none once the triple reward has been used.
    if (MultiplayerController.instance.mode == MultiplayerMode.LOCAL_WIFI)
    {
      return;
    }
    if (_gainedCoinCount <= 0)
    {
      return;
    }
    if (_isUsedX3Reward)
    {
      return;
    }
    AdController.instance.ShowRewardAd(() =>
    {
      AnalyticsController.instance.Track("reward_ad_finished");
      // Triples the count, so 40 becomes 120, then shows it, marks the reward used and hides the
      // panel.
      _gainedCoinCount = 3 * _gainedCoinCount;
      CoinCountText.text = _gainedCoinCount.ToString();
      _isUsedX3Reward = true;
      X3Panel.SetActive(false);
    });
  }
}
