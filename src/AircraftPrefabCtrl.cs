/*
 * Turns ATTACK, WALK and IDLE states into the matching animator triggers. It does not call the
 * base SetState, and any other state changes nothing.
 */
using UnityEngine;
using UnityEngine.Events;



public class AircraftPrefabCtrl : SceneItemPrefabCtrl
{
    public Animator Animator;


    public override void SetState(Data.State state)
    {
        switch (state)
        {
            case Data.State.ATTACK:
                Animator.SetTrigger("attack");
                break;
            case Data.State.WALK:
                Animator.SetTrigger("walk");
                break;
            case Data.State.IDLE:
                Animator.SetTrigger("idle");
                break;
        }
    }
}
