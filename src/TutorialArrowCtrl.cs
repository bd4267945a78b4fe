/*
 * Keeps a tutorial arrow over a scene object: each frame it rotates the arrow and moves it to the
 * screen position of the target in its parent rectangle. Nothing happens until SetTarget gives it
 * a target.
 */
using UnityEngine;

public class TutorialArrowCtrl : MonoBehaviour
{
    public GameObject Arrow;
    public RectTransform RectTransform;

    GameObject _target = null;

    float angle;

    void Update()
    {
        if(_target == null)
        {
            return;
        }

        Vector3 offset = Vector3.zero;
        // Only the exact angles 0, 90, 180 and -90 add a half-unit offset. For example, 0 places
        // the arrow 0.5 units above the target and 90 places it 0.5 units to the left. Any other
        // angle points at the target's centre.
        if(angle == 0)
        {
            offset = new Vector3(0f, 0.5f, 0f);
        }
        else if(angle == 90)
        {
            offset = new Vector3(-0.5f, 0f, 0f);
        }
        else if(angle == 180)
        {
            offset = new Vector3(0f, -0.5f, 0f);
        }
        else if(angle == -90)
        {
            offset = new Vector3(0.5f, 0f, 0f);
        }

        Vector3 rotation = RectTransform.localEulerAngles;
        rotation.z = angle;
        RectTransform.localEulerAngles = rotation;

        // The target is projected to screen space with the main camera and then mapped into the
        // parent's local space, so the arrow follows a moving target or camera.
        Vector2 targetPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, _target.transform.position + offset);

        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), targetPosition, Camera.main, out pos);

        RectTransform.anchoredPosition = pos;

        Arrow.SetActive(true);
    }

    public void SetTarget(GameObject target)
    {
        // The arrow is hidden until the next Update has moved it to the new target.
        Arrow.SetActive(false);
        _target = target;
    }

    public void SetAngle(float angle)
    {
        this.angle = angle;
    }
}
