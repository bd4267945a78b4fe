/*
 * Turns a gift entry into a booster pack item shown at 0.7 scale under this object, but only for
 * the three booster pack ids; any other id adds nothing.
 */
using UnityEngine;


public class GiftItemOptions {
	public int itemId;
	public int count;
}

public class GiftItemCtrl : MonoBehaviour {

	public void SetData(GiftItemOptions data) {
		var isValid = false;

		switch (data.itemId) {
			case (int)Data.BoosterPackItemIDs.ATTACK_2X: {
				isValid = true;


				break;
			}

			case (int)Data.BoosterPackItemIDs.PRODUCTION_2X: {
				isValid = true;


				break;
			}

			case (int)Data.BoosterPackItemIDs.SHIELD: {
				isValid = true;


				break;
			}
		}

		if (isValid) {
			// Each valid call instantiates another child.
			var newItem = Utils.CreateInstance(UIController.instance.BoosterPackItem.gameObject, gameObject, true).GetComponent<BoosterPackItemCtrl>();
			newItem.transform.localPosition = Vector3.zero;
			newItem.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

			newItem.SetData(new BoosterPackItemOptions() { itemId = data.itemId, count = data.count });
		}
	}
}
