/*
 * One numbered node on the campaign path. A node is active (white) when its mission is at most
 * wins plus one, and selected when it is the next mission to play, or the last mission once all
 * are won. Refresh also reports the selected node to the parent MissionsWindowCtrl as if it were
 * clicked. For example, with 4 wins missions 1 to 5 are white, mission 5 is enlarged in orange
 * with the arrow, and mission 6 and later are grey.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class CampaignItemCtrl : UIBehaviour
{
  //==PUBLIC FIELDS==
  public GameObject IndicatorArrow;
  public Image TopPanelImage;
  public Image VerticalLineImage;
  public GameObject HorizontalLineRight;
  public GameObject HorizontalLineLeft;
  public TextMeshProUGUI MissionText;
  public int mission;
  //==PUBLIC MEMBERS==
  //Events
  public override void SetData (UIBehaviourOptions data)	{
    base.SetData (data);
    mission = data.id;
    MissionText.text = $"{mission}";
  }

  public void SetActive (bool isTrue) {
    // The chained assignment gives the panel, line and text the same color.
    TopPanelImage.color = VerticalLineImage.color = MissionText.color = isTrue ? Color.white : Color.grey;
  }

  public void SetSelected (bool isTrue) {
    TopPanelImage.transform.localScale = isTrue ? Vector3.one * 1.5f : Vector3.one;
    // The orange highlight applies only to unlocked nodes, so locked ones keep the grey set by
    // SetActive. Selection also scales the panel by 1.5.
    if (mission <= LocalStore.instance.campaignWins + 1 || (mission == 1) && LocalStore.instance.campaignWins == 0) {
      TopPanelImage.color = VerticalLineImage.color = isTrue ? new Color(1f,0.61f,0f,1) : Color.white;
    }
    IndicatorArrow.SetActive(isTrue);
  }



  public void OnClickThis () {
    GetComponentInParent<MissionsWindowCtrl>().OnClickMissionItem(this);
  }

  public void Refresh () {
    int missionMax = Items.instance.missionsCount;
    SetActive(mission <= LocalStore.instance.campaignWins + 1 || (mission == 1) && LocalStore.instance.campaignWins == 0 || (mission == missionMax && LocalStore.instance.campaignWins == missionMax));
    SetSelected(mission == LocalStore.instance.campaignWins + 1 || (mission == 1) && LocalStore.instance.campaignWins == 0 || (mission == missionMax && LocalStore.instance.campaignWins == missionMax));
    // Connector lines are hidden past the first and last missions.
    HorizontalLineRight.SetActive(mission < missionMax);
    HorizontalLineLeft.SetActive(mission > 1);
    // Only the selected node notifies the parent window, so it becomes the current choice.
    if (mission == LocalStore.instance.campaignWins + 1 || (mission == 1) && LocalStore.instance.campaignWins == 0 || (mission == missionMax && LocalStore.instance.campaignWins == missionMax)) {
      GetComponentInParent<MissionsWindowCtrl>().OnClickMissionItem(this);
    }
  }
}
