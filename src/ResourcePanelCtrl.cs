/*
 * Shows the player's amount of one resource, chosen by resourceItemId, as text and optionally as a
 * progress bar and a refill timer. Start draws the panel once and subscribes Refresh to the change
 * event of LocalStore or SceneController that matches the id; OnDestroy removes the same
 * subscription. Refresh reads the current values each time rather than caching them. The click
 * handlers add fixed amounts only in the development environment.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using static Data;


public class ResourcePanelCtrl : MonoBehaviour {
	public int resourceItemId;
	public TextMeshProUGUI CountText;

	public ProgressPanelCtrl Progress;

	public CountDownTimerCtrl Timer;
	
	void Start() {
		// Without both controllers the panel neither refreshes nor subscribes, so its text keeps
		// whatever it already shows.
		if (SceneController.instance == null) {
			return;
		}

		if (UIController.instance == null) {
			return;
		}

		Refresh();

		if (resourceItemId == (int)ResourceItemIDs.CASH) {
			LocalStore.instance.OnChangeCashCountEvent += Refresh;
		}

		if (resourceItemId == (int)ResourceItemIDs.COIN) {
			LocalStore.instance.OnChangeCoinCountEvent += Refresh;
		}

		if (resourceItemId == (int)ResourceItemIDs.FUEL) {
			LocalStore.instance.OnChangeFuelCountEvent += Refresh;
		}

		if (resourceItemId == (int)ResourceItemIDs.XP) {
			LocalStore.instance.OnChangeXPCountEvent += Refresh;
		}

		if (resourceItemId == (int)ResourceItemIDs.COURAGE_POINTS) {
			SceneController.instance.OnChangeCouragePointsCountEvent += Refresh;
		}

		if (resourceItemId == (int)ResourceItemIDs.RAGE_POINTS) {
			SceneController.instance.OnChangeRagePointsEvent += Refresh;
		}
	}

	void OnDestroy() {
		if (resourceItemId == (int)ResourceItemIDs.CASH) {
			LocalStore.instance.OnChangeCashCountEvent -= Refresh;
		}

		if (resourceItemId == (int)ResourceItemIDs.COIN) {
			LocalStore.instance.OnChangeCoinCountEvent -= Refresh;
		}

		if (resourceItemId == (int)ResourceItemIDs.FUEL) {
			LocalStore.instance.OnChangeFuelCountEvent -= Refresh;
		}

		if (resourceItemId == (int)ResourceItemIDs.XP) {
			LocalStore.instance.OnChangeXPCountEvent -= Refresh;
		}

		if (resourceItemId == (int)ResourceItemIDs.COURAGE_POINTS) {
			SceneController.instance.OnChangeCouragePointsCountEvent -= Refresh;
		}

		if (resourceItemId == (int)ResourceItemIDs.RAGE_POINTS) {
			SceneController.instance.OnChangeRagePointsEvent -= Refresh;
		}
	}
	
	public void Refresh() {
		// Stays 0 for cash and coins, so their bar, if assigned, shows empty.
		var progress = 0f;

		switch (resourceItemId) {
			case (int)ResourceItemIDs.CASH:
				_SetCount(LocalStore.instance.cashCount);
				break;
			case (int)ResourceItemIDs.COIN:
				_SetCount(LocalStore.instance.coinCount);
				break;
			case (int)ResourceItemIDs.FUEL:
				var fuelItem = Items.instance.GetResourceItem((int)ResourceItemIDs.FUEL);

				progress = (float)LocalStore.instance.fuelCount / fuelItem.max;

				CountText.text = LocalStore.instance.fuelCount + "/" + fuelItem.max;

				if (Timer != null) {
					// The timer is visible only while fuel is refilling, and SetTime restarts it
					// from the freshly computed value on each refresh.
					Timer.gameObject.SetActive(SceneController.instance.fuelRefilling);

					if (SceneController.instance.fuelRefilling) {
						int fuelProductionTime = LocalStore.instance.GetFuelProductionTime();
						int productionAmount = (int)(fuelProductionTime / fuelItem.productionTime);

						// This is productionTime minus the remainder of the production time
						// divided by it: with productionTime 300 and a production time of 720, the
						// remainder is 120 and the timer starts at 180.
						int timerCounter = (int)fuelItem.productionTime - (fuelProductionTime - (int)fuelItem.productionTime * productionAmount);

						Timer.SetTime(timerCounter);
					}
				}
				break;
			case (int)ResourceItemIDs.COURAGE_POINTS:
				var couragePointsItem = Items.instance.GetResourceItem((int)ResourceItemIDs.COURAGE_POINTS);

				progress = (float)SceneController.instance.currentCouragePoints / couragePointsItem.max;

				_SetCount(SceneController.instance.currentCouragePoints);
				break;
			case (int)ResourceItemIDs.XP:
				var currentLevel = Items.instance.GetPlayerRankFromXP(LocalStore.instance.xp);
				Data.PlayerLevelItemData currentLevelItem = Items.instance.GetPlayerLevelItem(currentLevel);
				Data.PlayerLevelItemData nextLevelItem = Items.instance.GetPlayerLevelItem(currentLevel + 1);

				CountText.text= LocalStore.instance.xp + "/" + nextLevelItem.requiredXP;

				// Progress within the current rank: with required XP of 100 and 250 and 160 XP,
				// this gives 60 / 150 = 0.4, while the text reads 160/250.
				progress = (float)(LocalStore.instance.xp - currentLevelItem.requiredXP) / (nextLevelItem.requiredXP - currentLevelItem.requiredXP);
				break;
			case (int)ResourceItemIDs.RAGE_POINTS:
				var ragePointsItem = Items.instance.GetResourceItem((int)ResourceItemIDs.RAGE_POINTS);

				progress = (float)SceneController.instance.currentRagePoints / ragePointsItem.max;

				_SetCount(SceneController.instance.currentRagePoints);
				break;
		}

		if (Progress != null) {
			Progress.SetProgress(progress);
		}
	}

	void _SetCount(int count) {
		CountText.text = count.ToString();
	}

	public void OnClickFuelResourcePanel() {
		// Development-only shortcut; the other click handlers follow the same pattern with their
		// own resource and amount. Refresh is not called here directly.
		if (__Config.env == Data.ENVIRONMENT.DEVELOPMENT) {
            LocalStore.instance.fuelCount += 2;
		}
	}

	public void OnClickCourageResourcePanel() {
		if (__Config.env == Data.ENVIRONMENT.DEVELOPMENT) {
			SceneController.instance.currentCouragePoints += 10;
		}
	}

	public void OnClickRageResourcePanel() {
		if (__Config.env == Data.ENVIRONMENT.DEVELOPMENT) {
			SceneController.instance.currentRagePoints += 10;
		}
	}

	public void OnClickCoinResourcePanel() {
		if (__Config.env == Data.ENVIRONMENT.DEVELOPMENT) {
            LocalStore.instance.coinCount += 50;
		}
	}

	public void OnClickCashResourcePanel() {
		if (__Config.env == Data.ENVIRONMENT.DEVELOPMENT) {
            LocalStore.instance.cashCount += 50;
		}
	}
}
