/*
 * Configures a speech-bubble popup with a title and a data list. The direction picks both the
 * bubble sprite and the pivot, the list is filled through DataListComponentCtrl, and the popup is
 * then moved to the given world position. The last configured popup becomes the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;


public class PopupComponentOptions : UIBehaviourOptions {
	public string title;
	public Vector3 position;
	public PopupComponentCtrl.Direction direction;
	public DataListComponentOptions listOptions;
}

public class PopupComponentCtrl : UIBehaviour {
	public enum Direction {
		LEFT,
		RIGHT,
		TOP,
		BOTTOM,
	}

	public static PopupComponentCtrl instance;

	public Image BoxImage;
	public TextMeshProUGUI TitleText;
	public DataListComponentCtrl DataList;

	public Sprite boxBubbleLeft;
	public Sprite boxBubbleRight;
	public Sprite boxBubbleTop;
	public Sprite boxBubbleBottom;

	public void SetData(PopupComponentOptions data) {
		instance = this;

		// A null or empty title hides the title label.
		TitleText.gameObject.SetActive(!string.IsNullOrEmpty(data.title));
		TitleText.text = data.title;

		RectTransform rectTransform = GetComponent<RectTransform>();
		
		// The pivot sits on the edge facing the target, e.g. BOTTOM uses pivot (0.5, 1), so the
		// box extends below the point it is placed at.
		switch(data.direction) {
			case Direction.BOTTOM:
				BoxImage.sprite = boxBubbleBottom;
				rectTransform.pivot = new Vector2(0.5f, 1f);
				break;

			case Direction.TOP:
				BoxImage.sprite = boxBubbleTop;
				rectTransform.pivot = new Vector2(0.5f, 0f);
				break;

			case Direction.LEFT:
				BoxImage.sprite = boxBubbleLeft;
				rectTransform.pivot = new Vector2(1f, 0.5f);
				break;

			case Direction.RIGHT:
				BoxImage.sprite = boxBubbleRight;
				rectTransform.pivot = new Vector2(0f, 0.5f);
				break;

		}
		
		rectTransform.anchoredPosition = Vector2.zero;

		DataList.SetData(data.listOptions);

		transform.position = data.position;
	}
}
