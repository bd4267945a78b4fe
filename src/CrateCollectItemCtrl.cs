/*
 * One reward slot from an opened crate. SetData stores the id and count. Open shows the icon and
 * "+count" and plays the open animation. Collect works once: it spawns flying icons and then
 * credits the reward to LocalStore.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class CrateCollectItemCtrl : MonoBehaviour {

	public GameObject CollectItem;

	public GameObject Glow;
	public Image ItemImage;
	public Animator Animator;
	public TextMeshProUGUI CountText;

	int itemId;
	int count;
	bool collected;

	public void SetData (int itemId, int count) {
		this.itemId = itemId;
		this.count = count;
	}

	public void Open () {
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
		ItemImage.sprite = UIController.instance.GetSpriteByName(spriteName);
		CountText.text = "+" + count.ToString();
		Animator.SetTrigger("open");
	}

	public void Collect () {
		// The flag turns repeat calls into no-ops, so a reward is credited at most once.
		if (collected) return;
		collected = true;
		StartCoroutine(_Collect());
		Animator.SetTrigger("collect");
	}

	IEnumerator _Collect () {
		// Integer division: count 10 spawns 3 icons and count 2 spawns none, while the full count
		// is still credited below.
		for (int i = 0; i < count / 3; i++) {
			GameObject collectableInstance = Utils.CreateInstance(CollectItem, gameObject, true);
			collectableInstance.transform.position = transform.position;
			RectTransform collectableRect = collectableInstance.GetComponent <RectTransform>();
			collectableRect.rotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(0, 360)));
			collectableInstance.GetComponent <CollectItemCtrl>().SetData(itemId);

			yield return new WaitForSeconds(0.01f);
		}

		// add rewards
		if (itemId == (int)Data.ResourceItemIDs.COIN) {
			LocalStore.instance.coinCount += count;
		} else if (itemId == (int)Data.ResourceItemIDs.XP) {
			LocalStore.instance.xp += count;
		} else if (itemId == (int)Data.ResourceItemIDs.FUEL) {
			LocalStore.instance.fuelCount += count;
		} else if (itemId == (int)Data.ResourceItemIDs.CASH) {
			LocalStore.instance.cashCount += count;
		} else if (itemId == (int)Data.BoosterPackItemIDs.ATTACK_2X || itemId == (int)Data.BoosterPackItemIDs.PRODUCTION_2X || itemId == (int)Data.BoosterPackItemIDs.SHIELD) {
			LocalStore.instance.AddBoosterGift(itemId, count);
		}
	}

}
