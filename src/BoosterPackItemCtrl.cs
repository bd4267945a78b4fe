/*
 * Shows one booster pack in the battle UI and drops it when tapped. SetData fills in the icon, the
 * count or a countdown, and a glow colour chosen by item id, all only when the item id is known. A
 * tap drops the pack through SceneController unless a booster is already active or the war has
 * ended.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BoosterPackItemOptions
{
	public int itemId;
	public int count;
	/// <summary>
	/// -1 means no timer, so the count panel is shown.
	/// </summary>
	public int timer = -1;
}

public class BoosterPackItemCtrl : MonoBehaviour
{
	public Image Icon;
	public Image Glow;
	public GameObject CountPanel;
	public TextMeshProUGUI CountText;
	public CountDownTimerCtrl Timer;
	public Color boosterAttackColor;
	public Color boosterProductionColor;
	public Color boosterShieldColor;

	private BoosterPackItemOptions _data;

	public void SetData(BoosterPackItemOptions data)
	{
		_data = data;

		var itemData = Items.instance.GetBoosterPackItem(data.itemId);
		if (itemData != null)
		{
			Icon.sprite = UIController.instance.GetSpriteByName(itemData.spriteName);
			CountText.text = data.count.ToString();

			// A timer of 0 hides both panels, because 0 is not -1 and not above 0.
			CountPanel.SetActive(data.timer == -1);

			Timer.gameObject.SetActive(data.timer > 0);
			if (data.timer > 0) Timer.SetTime(data.timer);

			// Ids other than these three keep the glow's current colour.
			switch (data.itemId)
			{
				case (int)Data.BoosterPackItemIDs.ATTACK_2X:
					Glow.color = boosterAttackColor;
					break;
				case (int)Data.BoosterPackItemIDs.PRODUCTION_2X:
					Glow.color = boosterProductionColor;
					break;
				case (int)Data.BoosterPackItemIDs.SHIELD:
					Glow.color = boosterShieldColor;
					break;

			}
		}
	}

	public void OnClickThis()
	{
        // Any active booster blocks the drop, so only one can be active at a time.
        if (SceneController.instance.isAttack2XBoosterPackActive
			||
			SceneController.instance.isProduction2XBoosterPackActive
			||
			SceneController.instance.isShieldBoosterPackActive) return;

		if (GameOverlayWindowCtrl.instance != null
			&&
            !SceneController.instance.warEnded)
		{
			SceneController.instance.DropBoosterPacks(_data.itemId, null);
		}
	}
}
