/*
 * Renders its own camera into that camera's targetTexture and copies the pixels into a new
 * Texture2D on each call, then restores the previously active render texture; the camera needs a
 * targetTexture, whose size sets the image size.
 */
using UnityEngine;

public class RenderCameraCtrl : MonoBehaviour {
	public static RenderCameraCtrl instance;

	Camera _camera; //Camera to render

	void Awake(){
		instance = this;
		_camera = GetComponent<Camera> ();
	}
	public Texture2D Render(){
		RenderTexture activeRenderTexture = RenderTexture.active;
		RenderTexture.active = _camera.targetTexture;

		_camera.Render ();
		 
		Texture2D image = new Texture2D(_camera.targetTexture.width, _camera.targetTexture.height);
		image.ReadPixels(new Rect(0, 0, _camera.targetTexture.width, _camera.targetTexture.height), 0, 0);
		image.Apply();
		RenderTexture.active = activeRenderTexture;

		return image;
	}
}
