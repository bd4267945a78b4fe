/*
 * Waits instantiationTime seconds after Start, then adds the attack building with id buildingId at
 * this object's position, with the mask set by the gas-attack flag and in the attack state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackBuildingInstantiatorCtrl : MonoBehaviour {

    public int buildingId = -1;
    public float instantiationTime;

    private SceneItemBaseCtrl _itemInstance;

    void Start()
    {
        // -1 (the default) disables spawning.
        if (buildingId == -1)
            return;
        StartCoroutine(_Start());
    }

    IEnumerator _Start()
    {
        yield return new WaitForSeconds(instantiationTime);
        _itemInstance = SceneController.instance.AddAttackBuilding(buildingId, true, transform.position);
        _itemInstance.ActivateMask(SceneController.instance.isGasAttackEnemy);
        _itemInstance.RenderHelper.SetState(Data.State.ATTACK);
    }
}
