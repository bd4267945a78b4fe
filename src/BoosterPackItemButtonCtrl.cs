/*
 * Booster button: a click opens the purchase window, whose success path drops the booster packs
 * and then starts a countdown of the booster's duration. While the countdown runs, the glow shows
 * and the text reads minutes and seconds. Both stop when time is up.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BoosterPackItemButtonCtrl: MonoBehaviour {
	public GameObject Glow;
	public GameObject DisableOverlay;
	public TextMeshProUGUI Text;
	public GameObject LockImage;

	public int id;
	public bool isLocked;

	Data.BoosterPackItemData _boosterPackItemData;

	bool _startedUsingBoosterPack = false;
	float _remainingTime = 0f;

	/// <summary>
	/// Must run before a purchase, because StartUsingBoosterPack reads the data loaded here.
	/// </summary>
	public void Init () {
		if (Items.instance == null) return;
		_boosterPackItemData = Items.instance.GetBoosterPackItem(id);
		Glow.gameObject.SetActive(false);

		RefreshText();
	}

	public void RefreshText () {
		if (_startedUsingBoosterPack) {
			string minutes = Mathf.Floor(_remainingTime / 60).ToString("00");
			// Example: 125.4 seconds shows as 02:05.
			string seconds = Mathf.Floor(_remainingTime % 60).ToString("00");
			Text.text = string.Format("{0}:{1}", minutes, seconds);
		}
	}


	public void OnClickThis () {
		UIController.instance.ShowBoosterPackPurchaseWindow(id, () => {
			SceneController.instance.DropBoosterPacks(id, () => {
				StartUsingBoosterPack();
				RefreshText();
			});
		});
	}

	public void StartUsingBoosterPack () {
		_startedUsingBoosterPack = true;
		_remainingTime = _boosterPackItemData.duration;

		Glow.SetActive(true);
		Glow.gameObject.SetActive(true);
	}

	public void StopUsingBoosterPack () {
		_startedUsingBoosterPack = false;
		Glow.gameObject.SetActive(false);
	}

	void Update () {
		if (!_startedUsingBoosterPack) {
			return;
		}

		_remainingTime -= Time.deltaTime;
		
		if (_remainingTime <= 0) {
			StopUsingBoosterPack();
		}

		// Once the timer stops, RefreshText writes nothing, so the last shown time stays on the
		// label.
		RefreshText();
	}

	public void SetLocked (bool isTrue) {
		isLocked = isTrue;
		LockImage.SetActive(isTrue);
		DisableOverlay.SetActive(isTrue);
	}

}
