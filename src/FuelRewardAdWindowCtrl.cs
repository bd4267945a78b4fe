/*
 * Offers a rewarded ad. The callback passed to AdController adds 2 fuel and closes the window, so
 * nothing is granted unless that callback runs.
 */
using UnityEngine;
using TMPro;

public class FuelRewardAdWindowOptions: ClosableWindowOptions {
}

public class FuelRewardAdWindowCtrl : ClosableWindowCtrl {
	public static FuelRewardAdWindowCtrl instance;
	public TextMeshProUGUI RewardCountText;
	int _rewardCount;

	void Awake () {
		instance = this;
	}

	public override void SetOptions (ClosableWindowOptions options) {
		base.SetOptions (options);
		_SetOptions(options as FuelRewardAdWindowOptions);
	}
	void _SetOptions (FuelRewardAdWindowOptions options) {
		_rewardCount = 2;
		RewardCountText.text = _rewardCount.ToString();
	}
	
	public void OnClickWatchButton () {
		AdController.instance.ShowRewardAd(() => {
			LocalStore.instance.fuelCount += _rewardCount;
			Close();
		});
	}

}
