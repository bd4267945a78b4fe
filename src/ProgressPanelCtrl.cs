/*
 * Progress bar panel: SetProgress fills the bar image by a fraction from 0 to 1 and SetText sets
 * the label shown on it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProgressPanelCtrl : MonoBehaviour {

	public Image FillImage;
	public TextMeshProUGUI LabelText;

	public void SetProgress (float progress) {
		if (FillImage != null) {
			FillImage.fillAmount = Mathf.Clamp01(progress);
		}
	}

	public void SetText (string text) {
		if (LabelText != null) {
			LabelText.text = text;
		}
	}

}
