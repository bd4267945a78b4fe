/*
 * Places a machine gun at its aiming position while its unit is idle or attacking, and at its
 * running position in every other state.
 */
using UnityEngine;

public class MachineGunCtrl : MonoBehaviour
{
    public Vector3 runningPosition;
    public Vector3 aimingPosition;

    public void SetState(Data.State state)
    {
        if (state == Data.State.IDLE || state == Data.State.ATTACK)
        {
            this.transform.localPosition = this.aimingPosition;
        }
        else
        {
            this.transform.localPosition = this.runningPosition;
        }
    }
}
