/*
 * One daily reward row: SetData lists the reward items and then takes one of two paths. If a
 * collection time is stored, it counts down from it and reveals the claim button when time runs
 * out. On first view, it stores the current time as collected and runs again so that the countdown
 * path applies. Claims are passed up to the parent DailyRewardsWindowCtrl.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System;

public class DailyRewardItemCtrl : MonoBehaviour {
	public GameObject RewardsPanel;
	public CountDownTimerCtrl Timer;
	public GameObject ClaimButton;

	Data.DailyRewardItemData _dailyRewardItemData;
	int _timeRemaining;
	bool _timerStarted;

	public void SetData (int rewardId) {
		ClaimButton.SetActive(false);
		_dailyRewardItemData = Items.instance.GetDailyRewardItem(rewardId);
		if (_dailyRewardItemData == null) return;

		// resources panel
		if (_dailyRewardItemData.rewards != null) {
			Utils.ClearAllChildren(RewardsPanel.transform);

			foreach (var kvp in _dailyRewardItemData.rewards) {
				var itemId = kvp.Key;
				var count = kvp.Value;
				var instance = Utils.CreateInstance(UIController.instance.ResourceItem.gameObject, RewardsPanel, true);
				instance.GetComponent <ResourceItemCtrl>().SetData(new ResourceItemOptions { itemId = itemId, count = count });
			}
		}

		DateTime lastCollectedTime = LocalStore.instance.GetLastCollectedTimeOfReward(rewardId);
		if (!Utils.IsDateTimeEquals(lastCollectedTime, DateTime.MinValue)) {
			TimeSpan diff = DateTime.Now - lastCollectedTime;
			// Example: an 86400-second reward collected 86000 seconds ago leaves 400. A negative
			// result ends the wait almost at once and shows the claim button.
			_timeRemaining = _dailyRewardItemData.time - (int)diff.TotalSeconds;
			Timer.SetTime(_timeRemaining, _dailyRewardItemData.time);

			StartCoroutine(_ShowClaimButtonAfterFinishTime(_timeRemaining));
		} else {
			DateTime collectedTime = DateTime.Now;

			// Test daily play reward
			if (rewardId == (int)Data.DailyRewardItemIDs.FOUR_HOUR_REWARD) {
				int diffHours = _dailyRewardItemData.time / 3600;
				int diffMin = (_dailyRewardItemData.time % 3600) / 60;
				int diffSec = (_dailyRewardItemData.time % 3600) % 60;
				// The TimeSpan goes back by the reward's time less 10 seconds. For
				// a time of 3600 it is -3590 seconds, which leaves 10 seconds on the countdown.
				collectedTime = collectedTime.Add(new TimeSpan(-diffHours, -diffMin, -diffSec + 10));
			}

			LocalStore.instance.SetRewardCollected(rewardId, collectedTime);
			// Runs once more so that the stored time is read back through the countdown path.
			SetData(rewardId);
		}
	}

	IEnumerator _ShowClaimButtonAfterFinishTime (float remainingTime) {
		yield return new WaitForSeconds(remainingTime);
		Timer.gameObject.SetActive(false);
		ClaimButton.SetActive(true);
	}

	public void OnClickClaimButton () {
		GetComponentInParent <DailyRewardsWindowCtrl>().ClaimDailyReward(_dailyRewardItemData.itemId);
	}
}
