using System.Collections;

using UnityEngine;
using UnityEngine.Events;



/// <summary>
/// Artillery unit visual. Init finds the owning scene item and starts in IDLE. SetState records the
/// state and applies the base behaviour before passing selected states on to a helper item, if one
/// has been spawned.
/// </summary>
public class ArtilleryPrefabCtrl : SceneItemPrefabCtrl
{
    public GameObject ArtilleryController;
    public GameObject Particle;
    public GameObject Projectile;
    public Transform ProjectileStartPosition;
    public Transform TargetPosition;
    public Transform ArtilleryControllerPosition;

    public float speed;
    public float arcHeight;
    private bool _projectileStarted;
    private SceneItemBaseCtrl _artilleryController;


    public override void Init()
    {
        _parent = GetComponentInParent<SceneItemBaseCtrl>();

        SetState(Data.State.IDLE);
    }


    public override void SetState(Data.State state)
    {
        // States are ignored until Init has found the owning item.
        if (_parent == null)
        {
            return;
        }

        _currentState = state;

        base.SetState(state);

        // Only ATTACK and IDLE are forwarded; WALK and any other state stay on this unit alone.
        if (_artilleryController != null)
        {
            if (state == Data.State.ATTACK || state == Data.State.IDLE)
                _artilleryController.RenderHelper.SetState(state);
        }
    }


    private IEnumerator _InstantiateArtilleryController()
    {
        yield return new WaitForSeconds(0.5f);

        Vector3 pos = ArtilleryControllerPosition.position;
        pos.z = 0;
        _artilleryController = SceneController.instance.AddSceneItem((int)Data.SceneItemIDs.ARTILLERY_CONTROLLER, null, true, pos);
        _artilleryController.RenderHelper.prefabInstance.SetSortingOrder(_parent.RenderHelper.sortingOrder);
        _artilleryController.OnItemKilledEvent += () =>
        {
            _parent.isDestroyed = true;
        };
    }
}
