/*
 * Sets a tooltip's message and points its bubble. Each direction chooses a sprite and puts the
 * pivot on the side facing the target, and the box is then placed at its anchor.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;


public class ToolTipComponentCtrl : MonoBehaviour {
	public enum Direction {
		LEFT,
		RIGHT,
		TOP,
		BOTTOM,
	}

	public Image BoxImage;
	public TextMeshProUGUI Text;

	public Sprite boxBubbleLeft;
	public Sprite boxBubbleRight;
	public Sprite boxBubbleTop;
	public Sprite boxBubbleBottom;

	public void SetData(string message, ToolTipComponentCtrl.Direction direction) {
		Text.text = message;

		RectTransform rectTransform = GetComponent<RectTransform>();

		switch (direction) {
			case ToolTipComponentCtrl.Direction.BOTTOM:
				BoxImage.sprite = boxBubbleBottom;
				rectTransform.pivot = new Vector2(0.5f, 1f);
				break;

			case ToolTipComponentCtrl.Direction.TOP:
				BoxImage.sprite = boxBubbleTop;
				rectTransform.pivot = new Vector2(0.5f, 0f);
				break;

			case ToolTipComponentCtrl.Direction.LEFT:
				BoxImage.sprite = boxBubbleLeft;
				rectTransform.pivot = new Vector2(1f, 0.5f);
				break;

			case ToolTipComponentCtrl.Direction.RIGHT:
				BoxImage.sprite = boxBubbleRight;
				rectTransform.pivot = new Vector2(0f, 0.5f);
				break;

		}

		// A zero anchored position puts the pivot on the anchor, so with TOP's pivot (0.5, 0) the
		// box grows upward from that point.
		rectTransform.anchoredPosition = Vector2.zero;
	}
}
