/*
 * Daily rewards window that builds one DailyRewardItemCtrl row per daily reward and handles the
 * claims those rows send up.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class DailyRewardsWindowOptions: ClosableWindowOptions {
}

public class DailyRewardsWindowCtrl : ClosableWindowCtrl {
	public static DailyRewardsWindowCtrl instance;

	public DailyRewardItemCtrl DailyRewardItem;
	public GameObject MiddleContainer;

	void Awake () {
		instance = this;
	}

	public override void SetOptions (ClosableWindowOptions options) {
		base.SetOptions (options);
		_SetOptions(options as DailyRewardsWindowOptions);
	}
	void _SetOptions (DailyRewardsWindowOptions options) {
		_LoadRewardItems();
	}

	void _LoadRewardItems () {
		// Rows are rebuilt from scratch each time, so every countdown restarts from its stored
		// time.
		Utils.ClearAllChildren(MiddleContainer.transform);

		foreach (var dailyRewardItem in Items.instance.GetAllDailyRewards()) {
			GameObject dailyRewardItemInstance = Utils.CreateInstance(DailyRewardItem.gameObject, MiddleContainer, true);
			dailyRewardItemInstance.GetComponent <DailyRewardItemCtrl>().SetData(dailyRewardItem.itemId);
		}
	}

	public void OnClickMainMenuButton () {
	}

	/// <summary>
	/// Queues the reward's items in SceneController, stamps the collection time as now to restart
	/// that row's countdown, and rebuilds every row to show it.
	/// </summary>
	public void ClaimDailyReward (int rewardId) {
		Data.DailyRewardItemData data = Items.instance.GetDailyRewardItem(rewardId);
		SceneController.instance.AddToEarnedRewards(data.rewards);
		SceneController.instance.CheckAndUpdateEarnedRewards();

		DateTime collectedTime = DateTime.Now;

		LocalStore.instance.SetRewardCollected(rewardId, collectedTime);
		_LoadRewardItems();
	}

}
