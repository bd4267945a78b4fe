/*
 * Shows the trench graphics only on campaign missions and the roadblock graphics only on boss
 * missions; with no SceneController both stay as placed.
 */
using UnityEngine;

public class TrenchItemCtrl : MonoBehaviour
{
    public GameObject TrenchContainer;
    public GameObject RoadblockContainer;

    void Awake()
    {
        if (SceneController.instance == null) return;
        TrenchContainer.SetActive(SceneController.instance.currentMissionType == Data.MissionType.CAMPAIGN);
        RoadblockContainer.SetActive(SceneController.instance.currentMissionType == Data.MissionType.BOSSES);
    }
}
