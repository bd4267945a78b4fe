/*
 * Displays one reward. Icon and tint come from the item looked up by id, the count doubles once
 * the reward has been used, and a multiplier badge stays visible until then. Clicks are forwarded
 * to OnClickCallback.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;


public class RewardItemOptions {
	public int itemId;
	public int count;
	public int rewardMultiplyer;
	public bool rewardUsed;
}

public class RewardItemCtrl : MonoBehaviour {
	
	public Image Image;

	public Image Icon;

	public TextMeshProUGUI CountText;

	public TextMeshProUGUI MultiplyerText;

	public GameObject MultiplyerPanel;
	
	public Color coinColor;
	public Color moneyColor;
	public Color ragePointsColor;
	public Color xpColor;

	public System.Action OnClickCallback;

	public void SetData(RewardItemOptions data) {
		// If no item matches the id, the method changes nothing.
		var item = Items.instance.GetResourceItem(data.itemId);

		if (item != null) {
			Icon.sprite = UIController.instance.GetSpriteByName(item.spriteName);
			
			// The factor is a fixed 2, independent of rewardMultiplyer: a count of 25 shows 50
			// once used.
			var count = data.count * (data.rewardUsed ? 2 : 1);
			CountText.text = count.ToString();

			var color = Color.white;

			switch (item.itemId) {
				case 149:
				case 150:
					break;

				case (int)Data.ResourceItemIDs.COIN:
					color = coinColor;
					break;

				case (int)Data.ResourceItemIDs.COURAGE_POINTS:
					// Courage points take the moneyColor field.
					color = moneyColor;
					break;

				case (int)Data.ResourceItemIDs.RAGE_POINTS:
					color = ragePointsColor;
					break;

				case (int)Data.ResourceItemIDs.XP:
					color = xpColor;
					break;
			}

			CountText.color = color;
			Image.color = color;

			MultiplyerPanel.SetActive(!data.rewardUsed);
			MultiplyerText.text = "x" + data.rewardMultiplyer.ToString();
		}
	}

	public void OnClickThis() {
		if (OnClickCallback != null) {
			OnClickCallback();
		}
	}
}
