/*
 * Flying reward icon: SetData picks a sprite for the item id and starts a coroutine that picks a
 * target after a random pause of 0.5 to 1 second. Update then pulls the icon toward that target
 * with rising speed and destroys it on arrival.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CollectItemCtrl : MonoBehaviour {

	public Image Image;

	float speed = 5;

	int itemId;
	Transform target;

	public void SetData (int itemId) {
		this.itemId = itemId;

		string spriteName = "";
		if (itemId == (int)Data.ResourceItemIDs.COIN) {
			spriteName = "coin_icon";
		} else if (itemId == (int)Data.ResourceItemIDs.XP) {
			spriteName = "xp_icon";
		} else if (itemId == (int)Data.ResourceItemIDs.FUEL) {
			spriteName = "fuel_icon";
		} else if (itemId == (int)Data.ResourceItemIDs.CASH) {
			spriteName = "cash_icon";
		} else if (itemId == (int)Data.BoosterPackItemIDs.ATTACK_2X) {
			spriteName = "booster_attack_icon";
		} else if (itemId == (int)Data.BoosterPackItemIDs.PRODUCTION_2X) {
			spriteName = "booster_production_icon";
		} else if (itemId == (int)Data.BoosterPackItemIDs.SHIELD) {
			spriteName = "booster_shield_icon";
		}
		Image.sprite = UIController.instance.GetSpriteByName(spriteName);

		StartCoroutine(_GoToTarget());
	}

	IEnumerator _GoToTarget () {
		// wait for some time
		yield return new WaitForSeconds(Random.Range(0.5f, 1f));

		// go to target
		target = WindowController.instance.BackButton.transform;

		// Coins fly to the coin panel and fuel to the fuel panel. XP and every other id keep the
		// back button as target.
		if (itemId == (int)Data.ResourceItemIDs.XP) {
			target = WindowController.instance.BackButton.transform;
		} else if (itemId == (int)Data.ResourceItemIDs.COIN) {
			target = WindowController.instance.CoinResourcePanel.transform;
		} else if (itemId == (int)Data.ResourceItemIDs.FUEL) {
			target = WindowController.instance.FuelResourcePanel.transform;
		}
	}

	void Update () {
		if (target == null) return;

		// go to target
		float step = speed * Time.deltaTime; // calculate distance to move

		transform.position = Vector3.MoveTowards(transform.position, target.position, step);
		// Speed starts at 5 units per second and grows by 30 each second, so after one second of
		// flight it is about 35.
		speed += Time.deltaTime * 30;

		// MoveTowards never overshoots, so the icon lands exactly on the target and this test ends
		// it.
		if (Vector3.Distance(transform.position, target.position) < 0.001f) {
			// Destroy
			Destroy(gameObject);
		}
	}

}
