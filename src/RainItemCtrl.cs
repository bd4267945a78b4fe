/*
 * Keeps a rain object at a fixed horizontal offset from the main camera and re-places it on each
 * scene pan; Init stores the offset and subscribes, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class RainItemCtrl : MonoBehaviour
{
    float initialPositionX;

    public void Init()
    {
        this.initialPositionX = this.transform.position.x;
        CameraController.instance.OnUpdateScenePan += this.OnUpdateScenePan;
    }

    public void OnUpdateScenePan()
    {
        this.UpdatePosition();
    }

    public void UpdatePosition()
    {
        Vector3 position = this.transform.position;
        // An initial x of 2 with the camera at x 5 puts the rain at 7.
        position.x = this.initialPositionX + Camera.main.gameObject.transform.position.x;
        this.transform.position = position;
    }

    void OnDestroy()
    {
        CameraController.instance.OnUpdateScenePan -= this.OnUpdateScenePan;
    }
}
