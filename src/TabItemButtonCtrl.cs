/*
 * Tab header button: SetSelected raises and tints its background, and a click passes tabIndex to
 * the nearest TabComponentCtrl above it, which decides the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TabItemButtonCtrl : MonoBehaviour {

	public RectTransform BG;
	public Color normalColor = Color.white;
	public Color selectColor = Color.white;

	[HideInInspector] public int tabIndex;
	[HideInInspector] public bool isSelected;

	public void SetSelected (bool isTrue) {
		isSelected = isTrue;
		var position = BG.anchoredPosition;
		// Selected tabs sit at y 0, and unselected ones sit 4 units lower.
		position.y = isTrue ? 0 : -4;
		BG.anchoredPosition = position;
		BG.GetComponent <Image>().color = isTrue ? selectColor : normalColor;
	}

	public void OnClickThis () {
		GetComponentInParent <TabComponentCtrl>().SelectTab(tabIndex);
	}

}
