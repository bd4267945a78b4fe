/*
 * At Awake, sets up a button with animation transitions, its own Animator and controller, and a
 * click listener. The listener tracks an optional analytics event and plays the tap sound.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;


public class DefaultButtonCtrl : MonoBehaviour {
	public RuntimeAnimatorController AnimatorController;
	public string analyticsEventName;
	
	void Awake() {
		gameObject.AddComponent<CanvasGroup>();
		Button button = GetComponent<Button>();
		button.transition = Selectable.Transition.Animation;

		button.onClick.AddListener(OnClickThis);

		Animator animator = gameObject.AddComponent<Animator>();

		// Unscaled time keeps button animations playing when Time.timeScale is 0.
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		animator.runtimeAnimatorController = AnimatorController;
	}
	
	public void OnClickThis() {
		if (!string.IsNullOrEmpty(analyticsEventName)) {
			AnalyticsController.instance.Track(analyticsEventName);
		}

		SoundController.instance.PlaySoundEffect("button_tap", false, 0.7f);
	}
}
