/*
 * Gas attack visual made of two particle emitters. On ATTACK it plays both emitters in opposite
 * directions, with a reach set by the item's data and attack range. Any other state cuts particle
 * lifetime to zero.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;



public class GasPrefabCtrl : SceneItemPrefabCtrl
{
    public GameObject ParticleLeft;
    public GameObject ParticleRight;


    public override void SetState(Data.State state)
    {
        if (_parent == null)
        {
            return;
        }

        _currentState = state;

        if (state == Data.State.ATTACK)
        {
            ParticleLeft.SetActive(true);
            ParticleRight.SetActive(true);

        }
        // These components are fetched even when not attacking, because the lifetime reset below
        // also applies to them.
        ParticleSystem psL = ParticleLeft.GetComponent<ParticleSystem>();
        ParticleSystem psR = ParticleRight.GetComponent<ParticleSystem>();

        ParticleSystem.MainModule mainModuleLeft = psL.main;
        ParticleSystem.MainModule mainModuleRight = psR.main;

        if (state == Data.State.ATTACK)
        {
            psL.Play();
            psR.Play();

            float minAttackRadius = _parent.itemData.splashAttackRadiusSpeed;
            mainModuleRight.startSpeed = minAttackRadius;
            // The left emitter gets the negated speed, so the two streams spread away from the
            // unit on both sides.
            mainModuleLeft.startSpeed  = -minAttackRadius;

            // Lifetime is half the attack range, e.g. a range of 4 gives particles lasting 2
            // seconds.
            mainModuleLeft.startLifetime = mainModuleRight.startLifetime = _parent.attackRange / 2f;
        } else
        {
            // The emitters stay active, but new particles vanish at once.
            mainModuleLeft.startLifetime = 0;
            mainModuleRight.startLifetime = 0;
        }
    }
}
