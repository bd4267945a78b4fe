/*
 * Moves a bird horizontally from one end of the stage to the other and destroys it once it passes
 * the far end. SetData must run first to place it and set its per-frame velocity.
 */
using System;
using UnityEngine;

public class BirdItemCtrl : MonoBehaviour
{
    public GameObject Container;
    public float speedMin;
    public float speedMax;

    public Vector3 translationVector;
    bool isFromRight;

    /// <summary>
    /// Spawns near EndPoint when isFromRight, otherwise near StartPoint, offset by up to 0.5 in x
    /// and 1.9 to 2.5 upward, and flips the x scale so the sprite faces the way it flies.
    /// </summary>
    public void SetData(bool isFromRight)
    {
        if (SceneController.instance == null)
        {
            return;
        }
        this.isFromRight = isFromRight;
        this.transform.position = (isFromRight ? SceneController.instance.stage.WaypointsHelper.EndPoint.position : SceneController.instance.stage.WaypointsHelper.StartPoint.position) + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(1.9f, 2.5f), 0f);
        // Speed is a step per frame, because Update translates by this vector without
        // Time.deltaTime.
        this.translationVector = new Vector3((isFromRight ? -1 : 1) * UnityEngine.Random.Range(this.speedMin, this.speedMax), 0f, 0f);
        Vector3 scale = this.Container.transform.localScale;
        if (isFromRight)
        {
            scale.x = -1f * scale.x;
        }
        else
        {
            scale.x = Mathf.Abs(scale.x);
        }
        this.Container.transform.localScale = scale;
    }

    /// <summary>
    /// The bird stays frozen while the scene is paused or no stage is loaded.
    /// </summary>
    void Update()
    {
        if (SceneController.instance == null)
        {
            return;
        }
        if (SceneController.instance.stage == null)
        {
            return;
        }
        if (SceneController.instance.isPaused)
        {
            return;
        }
        this.transform.Translate(this.translationVector);
        if (this.isFromRight)
        {
            if (this.transform.position.x < SceneController.instance.stage.WaypointsHelper.StartPoint.position.x)
            {
                Destroy(this.gameObject);
            }
        }
        else if (this.transform.position.x > SceneController.instance.stage.WaypointsHelper.EndPoint.position.x)
        {
            Destroy(this.gameObject);
        }
    }
}
