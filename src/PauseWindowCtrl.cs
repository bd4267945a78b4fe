/*
 * Pause menu shown during a mission. Opening it pauses the scene, titles the window with the
 * current boss name or campaign number, and shows the retry cost. Resume unpauses and closes. Menu
 * and retry both show a non-reward ad and unpause before they unload or restart the mission, and
 * retry does so only after the cost in fuel is paid. The mute button switches all sound on
 * or off.
 */
using static Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PauseWindowOptions : ClosableWindowOptions
{
}

public class PauseWindowCtrl : ClosableWindowCtrl
{
  public static PauseWindowCtrl instance;
  public TextMeshProUGUI MissionText;
  public StateChangerCtrl SoundButtonStateChanger;
  public ResourceItemCtrl PlayButtonResourceItem;

  void Awake()
  {
    instance = this;
  }

  public override void SetOptions(ClosableWindowOptions options)
  {
    base.SetOptions(options);
    _SetOptions(options as PauseWindowOptions);
  }

  private void _SetOptions(PauseWindowOptions options)
  {
    // Pausing happens as soon as the window is filled in, and the resume, menu and retry paths
    // each undo it.
    SceneController.instance.Pause(true);

    if (SceneController.instance.currentMissionType == MissionType.BOSSES)
    {
      // For boss missions, currentMission is used as the boss id.
      BossItemData bossData = Items.instance.GetBossItem(SceneController.instance.currentMission);
      int bossLevel = LocalStore.instance.GetBossLevel(bossData.itemId);
      MissionText.text = "BOSS " + bossData.name;
    }
    else if (SceneController.instance.currentMissionType == MissionType.CAMPAIGN)
    {
      MissionText.text = "CAMPAIGN " + SceneController.instance.currentMission.ToString();
    }
    // Shows the same cost that OnClickRetryButton spends.
    PlayButtonResourceItem.SetData(new ResourceItemOptions()
    {
      count = Items.instance.missionCost,
      itemId = (int)ResourceItemIDs.FUEL
    });
  }

  public void OnClickResumeButton()
  {
    SceneController.instance.Pause(false);
    Close();
  }

  public void OnClickMuteButton()
  {
    // Counts as muted only when both sound effects and music are off. If only the music is on,
    // muted is false, so Mute(true) runs and the button gets state false.
    bool muted = !SoundController.instance.isSoundEffectsOn && !SoundController.instance.isMusicOn;
    SoundController.instance.Mute(!muted);
    SoundButtonStateChanger.ChangeState(muted);
  }

  public void OnClickMenuButton()
  {
    // Unpausing happens before the main menu is shown and the mission is unloaded.
    AdController.instance.ShowNonRewardAd();
    SceneController.instance.Pause(false);
    UIController.instance.ShowMainMenuWindow();
    SceneController.instance.UnloadMission();
    Close();
  }

  public void OnClickRetryButton()
  {
    // When UseCost fails, nothing happens and the game stays paused.
    if (SceneController.instance.UseCost((int)ResourceItemIDs.FUEL, Items.instance.missionCost))
    {
      AdController.instance.ShowNonRewardAd();
      SceneController.instance.Pause(false);
      SceneController.instance.RestartMission();
      Close();
    }
  }

  public override void Close()
  {
    base.Close();
  }
}
