/*
 * Machine-gun nest visual. Half a second after Init it spawns a helper scene item at a marker
 * position and gives it the owner's sorting order. It then forwards every state change to that
 * helper and kills the helper when the owner is killed.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Events;



public class SackMGGuyPrefabCtrl : SceneItemPrefabCtrl
{
    public Transform SackMGGuyControllerPosition;
    private SceneItemBaseCtrl _sackMGGuyController;


    public override void Init()
    {
        _parent = GetComponentInParent<SceneItemBaseCtrl>();

        // The spawn is delayed, so the IDLE set just below reaches the helper only once it has
        // spawned.
        StartCoroutine(_InstantiateSackMGGuyController());

        SetState(Data.State.IDLE);
    }


    public override void SetState(Data.State state)
    {
        if (_parent == null)
        {
            return;
        }

        _currentState = state;

        base.SetState(state);

        // Until the delayed spawn completes, state changes are not forwarded.
        if (_sackMGGuyController != null)
        {
            _sackMGGuyController.RenderHelper.SetState(state);
        }
    }


    private IEnumerator _InstantiateSackMGGuyController()
    {
        yield return new WaitForSeconds(0.5f);

        _sackMGGuyController = SceneController.instance.AddSceneItem((int)Data.SceneItemIDs.ARTILLERY_CONTROLLER, null, true, SackMGGuyControllerPosition.position);
        _sackMGGuyController.RenderHelper.prefabInstance.SetSortingOrder(_parent.RenderHelper.sortingOrder);
        _sackMGGuyController.RenderHelper.SetState(_currentState);
        // The helper's lifetime is tied to the owner, so it does not stay on the field after the
        // owner dies.
        _parent.OnItemKilledEvent += () =>
        {
            _sackMGGuyController.Kill();
        };
    }
}
