/*
 * Loading screen for a mission. Init fills it by SceneController's current mission type. Bosses
 * show the border, the boss name, the boss level and an armature preview. Campaign missions show
 * the mission number from the options. It then runs a fixed progress animation, tells
 * SceneController the mission is loaded and closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MissionLoadingWindowOptions : ClosableWindowOptions
{
  public int mission;
}

public class MissionLoadingWindowCtrl : ClosableWindowCtrl
{
  //==PUBLIC FIELDS==
  public static MissionLoadingWindowCtrl instance;
  public GameObject BossContainer;
  public TextMeshProUGUI BossNameText;
  public ProgressPanelCtrl ProgressPanel;
  public TextMeshProUGUI MissionText;
  public GameObject BorderPanel;
  public GameObject ArmatureUIPrefabPlaceHolder;
  //==PRIVATE FIELDS==
  private MissionLoadingWindowOptions _options;
  //==PUBLIC MEMBERS==
  public override void SetOptions (ClosableWindowOptions options) {
    instance = this;
    base.SetOptions(options);
    // Forwards to the typed overload. Campaign missions read _options.mission, so the options must
    // be MissionLoadingWindowOptions.
    SetOptions(options as MissionLoadingWindowOptions);
  }
  public void SetOptions(MissionLoadingWindowOptions options) {
    _options = options;
    Init();
  }

  public void Init() {
    // The border, placeholder and boss container are visible only for boss missions.
    BorderPanel.SetActive (SceneController.instance.currentMissionType == Data.MissionType.BOSSES);
    ArmatureUIPrefabPlaceHolder.SetActive (SceneController.instance.currentMissionType == Data.MissionType.BOSSES);
    BossContainer.SetActive(SceneController.instance.currentMissionType == Data.MissionType.BOSSES);
    if (SceneController.instance.currentMissionType == Data.MissionType.BOSSES) {
      Data.BossItemData bossData = Items.instance.GetBossItem(SceneController.instance.currentMission);
      int bossLevel = LocalStore.instance.GetBossLevel(bossData.itemId);
      BossNameText.text = bossData.name;
      MissionText.text = $"LEVEL {bossLevel}";
      //Set Armature UI
      Utils.ClearAllChildren(ArmatureUIPrefabPlaceHolder.transform);
      ArmatureUIPrefabCtrl armatureUIPrefabCtrl = UIController.instance.GetArmatureUIPrefabById(bossData.linkedUnit);
      if (armatureUIPrefabCtrl != null) {
        ArmatureUIPrefabCtrl newInstance = Utils.CreateInstance(armatureUIPrefabCtrl.gameObject,ArmatureUIPrefabPlaceHolder,true).GetComponent<ArmatureUIPrefabCtrl>();
        // Local position and scale are reset so the preview sits at the placeholder's origin at
        // its own size.
        newInstance.transform.localPosition = Vector3.zero;
        newInstance.transform.localScale = Vector3.one;
      }
    }
    else if (SceneController.instance.currentMissionType == Data.MissionType.CAMPAIGN) {
      MissionText.text = $"MISSION {_options.mission}";
    }
    StartCoroutine(_StartLoading());
  }

  private IEnumerator _StartLoading() {
    // A fixed schedule of 0, 0.2, 0.5, 0.8 and 0.9 at half-second steps, about 2 seconds in all,
    // not tied to real loading. The bar never reaches 1 before the window closes.
    ProgressPanel.SetProgress(0);
    yield return new WaitForSeconds(0.5f);
    ProgressPanel.SetProgress(0.2f);
    yield return new WaitForSeconds(0.5f);
    ProgressPanel.SetProgress(0.5f);
    yield return new WaitForSeconds(0.5f);
    ProgressPanel.SetProgress(0.8f);
    yield return new WaitForSeconds(0.5f);
    ProgressPanel.SetProgress(0.9f);
    // OnMissionLoaded is called before Close.
    SceneController.instance.OnMissionLoaded();
    Close();
  }
}
