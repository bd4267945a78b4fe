/*
 * Shows a resource icon and count. The two crate ids map to fixed sprite names, and any other id
 * takes its sprite from the Items table. The count text is tinted with a shared UIController color
 * for cash, courage, rage and XP items.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Data;


public class ResourceItemOptions {
	public int itemId;
	public int count;
}

public class ResourceItemCtrl : MonoBehaviour {

	public Image Icon;
	public TextMeshProUGUI CountText;
	public ResourceItemOptions data;

	public void SetData(ResourceItemOptions data) {
		this.data = data;
		
		var imageName = "";
		var color = Color.white;

		if (data.itemId == (int)CrateIDs.MILITARY_CRATE) {
			imageName = "crate_military_icon";
		} else if (data.itemId == (int)CrateIDs.LEGENDARY_CRATE) {
			imageName = "crate_legendary_icon";
		} else {
			var item = Items.instance.GetResourceItem(data.itemId);

			if (item != null) {
				imageName = item.spriteName;

				// Ids 149 and 150 and any id not listed keep the default white, as do the crate
				// ids and an item the lookup does not find.
				switch (item.itemId) {
					case 149:
					case 150:
						break;

					case (int)ResourceItemIDs.COIN:
						color = UIController.instance.coinColor;
						break;

					case (int)ResourceItemIDs.COURAGE_POINTS:
						color = UIController.instance.couragePointsColor;
						break;

					case (int)ResourceItemIDs.RAGE_POINTS:
						color = UIController.instance.ragePointsColor;
						break;

					case (int)ResourceItemIDs.XP:
						color = UIController.instance.xpColor;
						break;
				}
				
			}
		}

		Icon.sprite = UIController.instance.GetSpriteByName(imageName);

		CountText.text = data.count.ToString();
		CountText.color = color;
	}
}
