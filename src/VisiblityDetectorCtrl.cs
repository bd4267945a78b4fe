/*
 * Tracks whether a unit is on screen using two renderer visibility detectors, one flagged left and
 * one right. The unit's render container is switched off only when both are off screen and back on
 * when either is visible. Units whose render data doesn't request this are left alone.
 */
using UnityEngine;

public class VisiblityDetectorCtrl : MonoBehaviour {

	public SceneItemBaseCtrl parent;
	public bool isLeft;


	/// <summary>
	/// Unity calls this when this object's renderer enters any camera's view.
	/// </summary>
	void OnBecameVisible() {
        if (!parent.itemData.renderData.invisibleOnOutOfScreen)
        {
            return;
        }
        
        if (isLeft)
        {
			parent.leftVisibleOnScreen = true;
		}
		else 
        {
			parent.rightVisibleOnScreen = true;
		}
        Refresh();
	}

	void OnBecameInvisible() {
        if (!parent.itemData.renderData.invisibleOnOutOfScreen)
        {
            return;
        }
        
        if (isLeft)
        {
			parent.leftVisibleOnScreen = false;
		}
		else 
        {
			parent.rightVisibleOnScreen = false;
		}
        Refresh();
	}



	/// <summary>
	/// The isVisibleOnScreen check means SetActive only runs when the combined state actually
	/// changes.
	/// </summary>
	public void Refresh(){
        if (!parent.leftVisibleOnScreen && !parent.rightVisibleOnScreen) {
			if (parent.isVisibleOnScreen) {
				parent.RenderHelper.RenderContainer.gameObject.SetActive (false);
				parent.isVisibleOnScreen = false;
			}
		} 
		if (parent.leftVisibleOnScreen || parent.rightVisibleOnScreen) {
			if (!parent.isVisibleOnScreen) {
				parent.RenderHelper.RenderContainer.gameObject.SetActive (true);
				parent.isVisibleOnScreen = true;
			}
		}
	}
}
