/*
 * Attaches a one-time tutorial tooltip to a button. Awake creates it under tooltipPosition unless
 * its id is already recorded as played, and the first click records the id and destroys the
 * tooltip.
 */
using UnityEngine;
using UnityEngine.UI;


public class TutorialTooltipCtrl : MonoBehaviour {
	public string tutorialToolTipId;
	public RectTransform tooltipPosition;
	public ToolTipComponentCtrl.Direction toolTipDirection;
	public string toolTipMessage;

	ToolTipComponentCtrl _toolTipInstance;

	void Awake() {
		if (UIController.instance == null) {
			return;
		}

		if (string.IsNullOrEmpty(tutorialToolTipId)) {
			return;
		}

		if (LocalStore.instance.IsTutorialTooltipPlayed(tutorialToolTipId)) {
			return;
		}

		// Needs a Button on this object; the listener is added only on this path.
		GetComponent<Button>().onClick.AddListener(OnClickThis);

		_toolTipInstance = Utils.CreateInstance(UIController.instance.ToolTipComponent.gameObject, tooltipPosition.gameObject, true).GetComponent<ToolTipComponentCtrl>();
		_toolTipInstance.SetData(toolTipMessage, toolTipDirection);
	}

	void OnEnable() {
		if (_toolTipInstance != null && _toolTipInstance.gameObject != null) {
			// Re-checks the played flag each time the object is enabled.
			_toolTipInstance.gameObject.SetActive(!LocalStore.instance.IsTutorialTooltipPlayed(tutorialToolTipId));
		}
	}

	public void OnClickThis() {
		if (_toolTipInstance != null) {
			LocalStore.instance.SetTutorialTooltipPlayed(tutorialToolTipId);
			GameObject.Destroy(_toolTipInstance.gameObject);
		}
	}

}
