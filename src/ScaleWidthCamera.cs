/*
 * Sizes an orthographic camera so the view spans targetWidth pixels at pixelsToUnits pixels per
 * unit, refreshing on start, on inspector edits and every frame in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScaleWidthCamera : MonoBehaviour {

    public Camera MainCamera;
    public int targetWidth = 640;
    public float pixelsToUnits = 100;

    void Start()
    {
        Refresh();
    }

    void Update()
    {
        //call Refresh every frame at editor time 
        if (!Application.isPlaying)
        {

            Refresh();

        }

    }

    void OnValidate() {

        Refresh();

    }

    public void Refresh()
    {
        if (MainCamera == null) return;

        // The float cast keeps targetWidth / Screen.width from truncating. Example: 640 on a 1080
        // by 1920 screen gives h 1138, orthographicSize 5.69 and camera y 2.845.
        int h = Mathf.RoundToInt((float)targetWidth / Screen.width * Screen.height);
        MainCamera.orthographicSize = (h / pixelsToUnits / 2);
        MainCamera.transform.localPosition = new Vector3(0, MainCamera.orthographicSize / 2, -10);
    }
}
