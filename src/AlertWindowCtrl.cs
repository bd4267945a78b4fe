/*
 * Two-button alert: SetOptions copies the title, message and button labels into the text fields,
 * and each button runs its optional callback before closing. The close button appears only when
 * enableCloseButton is set and closes without any callback.
 */
using UnityEngine;
using TMPro;

public class AlertWindowOptions: ClosableWindowOptions {
	public string alertTitle;
	public string message;
	public string button1String;
	public string button2String;
	public System.Action button1Callback;
	public System.Action button2Callback;
	public bool enableCloseButton;
}

public class AlertWindowCtrl : ClosableWindowCtrl {
	/// <summary>
	/// Points at the most recently awakened alert window.
	/// </summary>
	public static AlertWindowCtrl instance;

	public TextMeshProUGUI TitleText;
	public TextMeshProUGUI MessageText;
	public TextMeshProUGUI Button1Text;
	public TextMeshProUGUI Button2Text;
	public GameObject CloseButton;

	private AlertWindowOptions _options;

	void Awake () {
		instance = this;
	}

	public override void SetOptions (ClosableWindowOptions options) {
		base.SetOptions (options);
		_SetOptions(options as AlertWindowOptions);
	}
	private void _SetOptions (AlertWindowOptions options) {
		_options = options;
		TitleText.text = options.alertTitle;
		MessageText.text = options.message;
		Button1Text.text = options.button1String;
		Button2Text.text = options.button2String;

		CloseButton.SetActive(options.enableCloseButton);
	}

	/// <summary>
	/// The callback runs before Close, so whatever it does happens while this window is still open.
	/// </summary>
	public void OnClickButton1 () {
		if (_options.button1Callback != null) {
			_options.button1Callback();
		}
		Close();
	}
	public void OnClickButton2 () {
		if (_options.button2Callback != null) {
			_options.button2Callback();
		}
		Close();
	}
	public void OnClickCloseButton () {
		Close();
	}

}
