/*
 * Feedback form: opening it clears the text. Posting passes non-empty text to Slackbot.Send,
 * clears the field and records an analytics event. Back and home close the form and open the
 * settings or main menu window.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FeedbackWindowOptions: ClosableWindowOptions {
}

public class FeedbackWindowCtrl : ClosableWindowCtrl {
	public static FeedbackWindowCtrl instance;
	public TMP_InputField InputField;

	Color _buttonColor;

	void Awake () {
		instance = this;
	}
	public override void SetOptions (ClosableWindowOptions options) {
		base.SetOptions (options);
		_SetOptions(options as FeedbackWindowOptions);
	}
	void _SetOptions (FeedbackWindowOptions options) {
		_ClearText();
	}
	
	public void OnClickPostButton () {
		string text = InputField.text;
		// Null or empty text posts nothing and leaves the field as it is.
		if (string.IsNullOrEmpty(text)) return;

		Slackbot.Send(text, true);

		_ClearText();

		AnalyticsController.instance.Track("post_feedback");
	}
	void _ClearText () {
		InputField.text = "";
	}

	public override void OnClickBackButton () {
		Close();
		UIController.instance.ShowSettingsWindow();
	}
	public override void OnClickHomeButton () {
		Close();
		UIController.instance.ShowMainMenuWindow();
	}

}
