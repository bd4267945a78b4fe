/*
 * Shows or hides a button's notification badge, glow and shiny effect together and sets the badge
 * text. Each part is optional, and Awake starts with everything hidden.
 */
using Coffee.UIExtensions;
using TMPro;
using UnityEngine;


public class NotifyButtonCtrl : MonoBehaviour {
	public GameObject NotificationComponent;
	public GameObject Glow;
	public TextMeshProUGUI NotificationText;

	public UIShiny UIShiny;

	void Awake() {
		ShowNotificationComponent(false, null);
	}

	public void ShowNotificationComponent(bool isTrue, string text) {
		if (NotificationComponent != null) {
			NotificationComponent.SetActive(isTrue);
		}

		if (Glow != null) {
			Glow.SetActive(isTrue);
		}

		if (NotificationText != null) {
			NotificationText.text = text;
		}

		if (UIShiny != null) {
			UIShiny.enabled = isTrue;
		}
	}
}
