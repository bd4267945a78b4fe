/*
 * Money bonus item visual. Init binds the owning item, starts in IDLE and asks the overlay window
 * for a tap point. Destroying this object also destroys that tap point. Only the ATTACK and
 * DESTROYED states fire animator triggers.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;



public class MoneyBonusItemPrefabCtrl : SceneItemPrefabCtrl
{
    public Animator Animator;
    private MoneyBonusItemTapPointCtrl moneyBonusItemTapPoint;


    private void OnDestroy()
    {
        if (moneyBonusItemTapPoint != null && moneyBonusItemTapPoint.gameObject != null)
        {
            GameObject.Destroy(moneyBonusItemTapPoint.gameObject);
        }
    }


    private void OnEnable()
    {
        // Enabling or disabling re-applies the stored state, so a stored ATTACK or DESTROYED fires
        // its trigger again.
        SetState(_currentState);
    }


    private void OnDisable()
    {
        SetState(_currentState);
    }


    public override void Init()
    {
        _parent = GetComponentInParent<SceneItemBaseCtrl>();
        SetState(Data.State.IDLE);

        moneyBonusItemTapPoint = GameOverlayWindowCtrl.instance.CreateMoneyBonusItemTapPoint(_parent);
    }


    public override void SetState(Data.State state)
    {
        if (state == Data.State.ATTACK)
        {
            Animator.SetTrigger("attack");
        }
        if (state == Data.State.DESTROYED)
        {
            Animator.SetTrigger("destroyed");
        }

        // The state is stored even when no trigger fires, e.g. for IDLE or WALK.
        _currentState = state;
    }
}
