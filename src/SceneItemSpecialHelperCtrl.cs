/*
 * Gives an item a repeating money bonus. SceneItemBaseCtrl sets it up only when specialItemTime is
 * above zero, and Update then spawns a bonus item once that many seconds pass while the war runs.
 * The item shows the SPECIAL state while a bonus is waiting.
 */
using UnityEngine;
using UnityEngine.Events;

public class SceneItemSpecialHelperCtrl : MonoBehaviour
{
    private SceneItemBaseCtrl _parent = null;

    private float startTime;
    /// <summary>
    /// True from spawning a bonus until its callback runs; it blocks a second spawn.
    /// </summary>
    private bool bonusMoneyIsReady;

    public void SetParent(SceneItemBaseCtrl parent)
    {
        _parent = parent;

        Init();
    }

    public void Init()
    {
        startTime = Time.time;
        bonusMoneyIsReady = false;
    }

    public void Unload()
    {
        bonusMoneyIsReady = false;
        // Clearing _parent makes Update return until SetParent runs again.
        _parent = null;
    }

    public void OnUnitKilled()
    {
    }

    public void Update()
    {
        if(_parent == null)
        {
            return;
        }

        if(SceneController.instance.isPaused)
        {
            return;
        }

        if(SceneController.instance.warStarted == false)
        {
            return;
        }

        if(_parent.isDestroyed)
        {
            return;
        }

        // Update timer
        if(Time.time - startTime >= _parent.itemData.specialItemTime && bonusMoneyIsReady == false)
        {
            // The flag is set before the spawn, so later frames spawn nothing more; the callback
            // clears it and restarts the timer.
            bonusMoneyIsReady = true;
            SceneController.instance.CreateMoneyBonusItem(_parent.GetPosition() + new Vector3(0.5f, 0), delegate
            {
                bonusMoneyIsReady = false;
                startTime = Time.time;
            });
        }

        // Update state
        Data.State nextState = bonusMoneyIsReady ? Data.State.SPECIAL : Data.State.IDLE;

        // Set only on change, so the state is not re-applied every frame.
        if(nextState != _parent.RenderHelper.GetCurrentState())
        {
            _parent.RenderHelper.SetState(nextState);
        }
    } 
}
