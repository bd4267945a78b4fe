/*
 * Credits the rewards gathered in SceneController.earnedRewards. After a short pause and a sound,
 * it adds each known currency to LocalStore and clears the rewards. It then waits two seconds,
 * shows a rank-up window if the rank rose, opens a crate window for each earned crate gift, and
 * closes. In DEVELOPMENT it first spawns flying CollectItemCtrl icons. earnedRewards must be
 * non-null when the window opens, because the coroutine iterates it directly.
 */
using UnityEngine;
using TMPro;

public class CollectRewardsWindowOptions: ClosableWindowOptions {
}

public class CollectRewardsWindowCtrl : ClosableWindowCtrl {
	public static CollectRewardsWindowCtrl instance;

	public GameObject CollectItem;
	public RectTransform CollectItemInstantiator;
	public RectTransform CollectionPointXP;
	public RectTransform CollectionPointCoin;

	RewardItemCtrl _coinRewardItem;

	public override void SetOptions (ClosableWindowOptions options) {
		// instance is set here rather than in Awake, so it points at the last window that was
		// given options.
		instance = this;
		base.SetOptions (options);
		_SetOptions(options as CollectRewardsWindowOptions);
	}
	private void _SetOptions (CollectRewardsWindowOptions options) {
		StartCoroutine(_StartCollect());
	}

	System.Collections.IEnumerator _StartCollect () {
		yield return new WaitForSeconds(0.5f);
		SoundController.instance.PlaySoundEffect("coin_collection", false, 0.2f);

		// Debug. Create fake collect items
		if (__Config.env == Data.ENVIRONMENT.DEVELOPMENT) {
			foreach (var kvp in SceneController.instance.earnedRewards) {
				var itemId = kvp.Key;
				var count = kvp.Value;
				// One icon per three units, rounded up: 10 coins make 4 icons.
				count = Mathf.CeilToInt(count / 3f);

				for (int i = 0; i < count; i++) {
					GameObject collectableInstance = Utils.CreateInstance(CollectItem, gameObject, true);
					RectTransform collectableRect = collectableInstance.GetComponent <RectTransform>();
					collectableRect.anchoredPosition = CollectItemInstantiator.anchoredPosition + new Vector2(Random.Range(-50, 50), Random.Range(-50, 50));
					collectableRect.rotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(0, 360)));
					collectableInstance.GetComponent <CollectItemCtrl>().SetData(itemId);

					yield return new WaitForSeconds(0.01f);
				}
			}
		}

		// The rank is read before crediting, so the check after the wait can detect a rank-up
		// caused by the xp just added.
		var previousRank = LocalStore.instance.currentRank;
		foreach (var kvp in SceneController.instance.earnedRewards) {
			var itemId = kvp.Key;
			var count = kvp.Value;

			if (itemId == (int)Data.ResourceItemIDs.COIN) {
				LocalStore.instance.coinCount += count;
			} else if (itemId == (int)Data.ResourceItemIDs.XP) {
				LocalStore.instance.xp += count;
			} else if (itemId == (int)Data.ResourceItemIDs.CASH) {
				LocalStore.instance.cashCount += count;
			} else if (itemId == (int)Data.ResourceItemIDs.FUEL) {
				LocalStore.instance.fuelCount += count;
			}
		}

		// Cleared after crediting so that the same rewards are not added a second time.
		SceneController.instance.earnedRewards = null;
		yield return new WaitForSeconds(2f);

		var currentRank = LocalStore.instance.currentRank;
		if (currentRank > previousRank) {
			// congrats! you just ranked up!
			UIController.instance.ShowNewRankWindow(currentRank);
		}

		if (SceneController.instance.earnedGifts != null) {
			foreach (var kvp in SceneController.instance.earnedGifts) {
				var itemId = kvp.Key;
				var count = kvp.Value;

				// Only crate gifts with a positive count open a crate window, one window
				// per id; booster packs are stored as a crate's booster rewards are.
				if (itemId == (int)Data.CrateIDs.LEGENDARY_CRATE || itemId == (int)Data.CrateIDs.MILITARY_CRATE) {
					if (count > 0) {
						UIController.instance.ShowCrateOpenWindow(itemId);
					}
				} else if (itemId == (int)Data.BoosterPackItemIDs.ATTACK_2X || itemId == (int)Data.BoosterPackItemIDs.PRODUCTION_2X || itemId == (int)Data.BoosterPackItemIDs.SHIELD) {
					LocalStore.instance.AddBoosterGift(itemId, count);
				}
			}
			// Cleared as the rewards are, so that a later rewards window does not hand them out again.
			SceneController.instance.earnedGifts = null;
		}

		Close();
	}
}
