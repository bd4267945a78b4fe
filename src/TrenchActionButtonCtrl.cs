/*
 * Controls a button over a trench that SceneController can open. Init shows the plain icon, or a
 * countdown instead when the mission defines a positive hold time for an unfinished trench. The
 * countdown coroutine ticks once per second, then restores the icon and reports the trench as
 * finished to the stage; clicks are ignored while isHolding is set. The overlay sets the button's
 * position and inner scale on each camera pan.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TrenchActionButtonCtrl : MonoBehaviour
{
    #region PUBLIC_VARIABLES
    public RectTransform RectTransform;
    public RectTransform Container;
    public GameObject Icon;
    public GameObject TimerPanel;
    public TextMeshProUGUI TimerText;
    public GameObject HoldLabel;

    public int trenchIndex;
    /// <summary>
    /// True only while the hold countdown runs; it blocks OnClickThis.
    /// </summary>
    public bool isHolding;
    #endregion

    #region PUBLIC_METHODS

    public void Init()
    {
        Icon.SetActive(true);
        TimerPanel.SetActive(false);

        // Expects both finishedHoldingTrenches and holdingTrenches to have an entry for
        // trenchIndex.
        if (SceneController.instance.stage.missionData != null &&
            SceneController.instance.stage.missionData.holdingTrenches != null &&
            !SceneController.instance.stage.finishedHoldingTrenches[trenchIndex] &&
            SceneController.instance.stage.missionData.holdingTrenches[trenchIndex] > 0)
        {
            Icon.SetActive(false);
            TimerPanel.SetActive(true);

            StartTimer();
        }
    }

    public void StartTimer()
    {
        isHolding = true;
        var holdTime = SceneController.instance.stage.missionData.holdingTrenches[trenchIndex];

        StartCoroutine(_StartTimer(holdTime));

        TimerText.text = holdTime.ToString();
    }

    IEnumerator _StartTimer(int holdTime)
    {
        // Counts down once per one-second wait. A hold time of 3 shows 3, then 2, 1 and 0, and
        // finishes after about 3 seconds.
        var timer = holdTime;
        while (timer > 0)
        {
            yield return new WaitForSeconds(1);
            timer--;
            TimerText.text = timer.ToString();
        }
        isHolding = false;
        Icon.SetActive(true);
        TimerPanel.SetActive(false);
        
        SceneController.instance.stage.SetFinishHoldTimeForTrench(trenchIndex);
    }

    public void SetPosition(Vector2 pos)
    {
        // Places the button 100 units above the given point.
        RectTransform.anchoredPosition = pos + new Vector2(0, 100);
    }

    public void SetInnerScale(float s)
    {
        var scale = new Vector3(s, s, s);
        Container.transform.localScale = scale;

        // The hold label shows only at scale 0.9 or larger.
        HoldLabel.SetActive(s >= 0.9f);
    }

    public void OnClickThis()
    {
        if (isHolding) return;

        GameOverlayWindowCtrl.instance.OnClickTrenchActionButton(trenchIndex);
    }

    #endregion
}
