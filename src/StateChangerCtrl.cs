/*
 * Switches the Image and TextMeshPro text on this object between enabled and disabled looks. The
 * components are cached in Awake, so ChangeState does nothing before Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StateChangerCtrl : MonoBehaviour {
	public Sprite EnabledSprite;
	public Sprite DisabledSprite;

	public Color EnabledSpriteColor = new Color(1f, 1f, 1f, 1f);
	public Color DisabledSpriteColor = new Color(1f, 1f, 1f, 1f);

	public Color EnabledTextColor = new Color(1f, 1f, 1f, 1f);
	public Color DisabledTextColor = new Color(1f, 1f, 1f, 1f);

	private Image _image;
	private TextMeshProUGUI _text;

	private void Awake() {
		_image = GetComponent<Image>();
		_text = GetComponent<TextMeshProUGUI>();
	}

	public void ChangeState(bool isEnable) {
		// The sprite swaps only when both sprites are assigned, while the colors always apply;
		// unset colors default to opaque white.
		if (_image != null && EnabledSprite != null && DisabledSprite != null) {
			_image.sprite = isEnable ? EnabledSprite : DisabledSprite;
		}

		if (_image != null) {
			_image.color = isEnable ? EnabledSpriteColor : DisabledSpriteColor;
		}

		if (_text != null) {
			_text.color = isEnable ? EnabledTextColor : DisabledTextColor;
		}
	}
}
