/*
 * Speech bubble for a scene unit: SetData picks a random line from one of two dialogue sets by the
 * target's isEnemy flag. Each frame the bubble follows the target on screen, and it removes itself
 * once the target unloads or is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DialogueComponentCtrl : MonoBehaviour {
	public RectTransform RectTransform;
	public TextMeshProUGUI MessageText;

	public SceneItemBaseCtrl target;

	void Update () {
		// SetData must run before the first Update, because target is read here without a null
		// check.
		if (target.waitingToUnload || target.isDestroyed) {
			Destroy();
			return;
		}

		ResetPositions();
	}

	public void SetData (SceneItemBaseCtrl target) {
		this.target = target;

		Data.DialoguesData data = target.isEnemy ?
			Items.instance.GetDialogueItem((int)Data.MiscIDs.DIALOGUES_ENEMY) :
			Items.instance.GetDialogueItem((int)Data.MiscIDs.DIALOGUES_PLAYER); 
		
		string dialogue = data.dialogues[UnityEngine.Random.Range(0, data.dialogues.Length)];
		MessageText.text = dialogue;
	}

	public void ResetPositions () {
		if (target == null) return;

		Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(
			Camera.main, target.RenderHelper.RenderContainer.transform.position);

		Vector2 localPos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(
			GameOverlayWindowCtrl.instance.MiddleContainer, screenPos, Camera.main, out localPos);

		RectTransform.anchoredPosition = localPos;
	}

	public void Destroy () {
		// With an argument this call resolves to UnityEngine.Object.Destroy, not to this method.
		Destroy(gameObject);
	}
}
