/*
 * Keeps a tap target over a bonus scene item. SetData links it to the item, subscribes to camera
 * pans and places it at once; each pan then maps the item's world position into the overlay's
 * MiddleContainer. Tapping kills the item, adds the bonus to courage points capped at the resource
 * maximum, and plays a pickup sound. OnDestroy drops the pan subscription.
 */
using static Data;
using UnityEngine;
using UnityEngine.UI;

public class MoneyBonusItemTapPointCtrl : MonoBehaviour
{
    #region PUBLIC_VARIABLES
    public RectTransform RectTransform;
    #endregion

    #region PRIVATE_VARIABLES
    private SceneItemBaseCtrl _parent;
    #endregion

    #region PUBLIC_METHODS

    public void SetData(SceneItemBaseCtrl parent)
    {
        _parent = parent;

        if (CameraController.instance != null)
        {
            CameraController.instance.OnUpdateScenePan += OnUpdateScenePan;
        }

        OnUpdateScenePan();
    }

    void OnDestroy()
    {
        if (CameraController.instance != null)
        {
            CameraController.instance.OnUpdateScenePan -= OnUpdateScenePan;
        }
    }

    public void OnUpdateScenePan()
    {
        // Skips placement before SetData or when no overlay window exists.
        if (_parent == null) return;

        if (GameOverlayWindowCtrl.instance == null) return;

        var screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, _parent.transform.position);
        Vector2 localPos;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(GameOverlayWindowCtrl.instance.MiddleContainer, screenPos, Camera.main, out localPos);

        // Inactive tap points keep their old position.
        if (RectTransform != null && gameObject.activeSelf)
        {
            RectTransform.anchoredPosition = localPos;
        }
    }

    public void OnClickThis()
    {
        // Taps on an item already in the destroyed state pay nothing.
        if(_parent.RenderHelper.GetCurrentState() == State.DESTROYED)
        {
            return;
        }

        _parent.Kill();


        _parent.UIHelper.ShowRaisingText(Items.instance.moneyBonusThresholdLimit.ToString(), UIController.instance.couragePointsColor, "courage_points_icon", 2, true);

        var resource = Items.instance.GetResourceItem((int)ResourceItemIDs.COURAGE_POINTS);

        SceneController.instance.currentCouragePoints += Items.instance.moneyBonusThresholdLimit;
        // The result is clamped between 0 and the courage maximum. With 90 points, a bonus of 20
        // and a maximum of 100, the result is 100.
        SceneController.instance.currentCouragePoints = Mathf.Clamp(SceneController.instance.currentCouragePoints, 0, resource.max);

        SoundController.instance.PlaySoundEffect("cashbox_pickup", false, 0.7f);
    }

    public void OnTapMoneyBonusItemInstance()
    {

    }

    #endregion
}
