/*
 * Base for windows managed by WindowController. SetOptions stores the options, restores the
 * default home and back handlers and plays the show trigger. Close plays the hide trigger and
 * hands the window to CloseWindowActions, or closes it at once when there is no animator.
 */
using UnityEngine;


public class ClosableWindowOptions {
	public string title;
	public bool noQueue;
	public string singleton;
	public bool showBG;
	public bool showBackButton;
	public bool showHomeButton;
	public bool showCashResourcePanel;
	public bool showCoinResourcePanel;
	public bool showFuelResourcePanel;
	public bool isOverAnotherWindow;
	public bool showTruckContainer;
	public bool popupOverlay;
}

public class ClosableWindowCtrl : MonoBehaviour {
	public Animator WindowAnimator;
	
	public ClosableWindowOptions options;

	public System.Action backButtonAction;
	public System.Action homeButtonAction;

	public virtual void SetOptions(ClosableWindowOptions options) {
		this.options = options;

		homeButtonAction = OnClickHomeButton;
		backButtonAction = OnClickBackButton;

		_Init();
	}

	void _Init() {
		if (WindowAnimator != null) {
			WindowAnimator.SetTrigger("show");
		}
	}

	public virtual void Close() {
		if (WindowAnimator != null) {
			WindowAnimator.SetTrigger("hide");
			WindowController.instance.CloseWindowActions(this);
		} else {
			WindowController.instance.CloseWindow(this);
		}
	}

	public void CloseEvent() {
		WindowController.instance.CloseWindowEvent(this);
	}

	/// <summary>
	/// Reads options, so SetOptions must run first; the shared background is toggled only for
	/// windows whose options set showBG.
	/// </summary>
	public virtual void Hide() {
		if (options.showBG) {
			WindowController.instance.BG.SetActive(false);
		}

		gameObject.SetActive(false);
	}

	public virtual void Unhide() {
		if (options.showBG) {
			WindowController.instance.BG.SetActive(true);
		}

		gameObject.SetActive(true);
	}

	/// <summary>
	/// Home and back behave the same here: close this window, then open the main menu.
	/// </summary>
	public virtual void OnClickHomeButton() {
		Close();
		UIController.instance.ShowMainMenuWindow();
	}

	public virtual void OnClickBackButton() {
		Close();
		UIController.instance.ShowMainMenuWindow();
	}
}
