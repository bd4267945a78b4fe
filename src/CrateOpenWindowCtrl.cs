/*
 * Crate-opening window: SetOptions shows the crate's sprite. A click plays the open animation, has
 * the crate data generate rewards, fans one CrateCollectItemCtrl per reward around the crate,
 * opens them a quarter second apart and closes three seconds later. Collecting and crediting each
 * reward is left to the spawned items.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CrateOpenWindowOptions: ClosableWindowOptions {
	public int crateId = 0;
}

public class CrateOpenWindowCtrl : ClosableWindowCtrl {
	public static CrateOpenWindowCtrl instance;

	public GameObject CrateCollectItem;
	public Animator CrateAnimator;
	public Button CrateButton;
	public GameObject Glow;
	public ResourceItemCtrl CostResourceItem;
	public TextMeshProUGUI DescriptionText;

	CrateOpenWindowOptions _options;

	void Awake () {
		instance = this;
	}

	public override void SetOptions (ClosableWindowOptions options) {
		base.SetOptions (options);
		_SetOptions(options as CrateOpenWindowOptions);
	}
	void _SetOptions (CrateOpenWindowOptions options) {
		_options = options;

		Data.CrateItemData crateItemData = Items.instance.GetCrateItem(options.crateId);
		CrateButton.GetComponent <Image>().sprite = UIController.instance.GetSpriteByName(crateItemData.spriteName);
	}
	
	public void OnClickCrate () {
		// Disabling the button keeps further clicks from starting a second reward roll.
		CrateButton.enabled = false;
		StartCoroutine(_StartCollect());
	}

	System.Collections.IEnumerator _StartCollect () {
		Glow.SetActive(false);
		CrateAnimator.SetTrigger("open");
		yield return new WaitForSeconds(1);

		Data.CrateItemData crateItemData = Items.instance.GetCrateItem(_options.crateId);
		System.Collections.Generic.Dictionary <int, int> rewards = crateItemData.GenerateRewards();

		float currentAngle = 0;
		System.Collections.Generic.List <CrateCollectItemCtrl> crateCollectItemInstances = new System.Collections.Generic.List <CrateCollectItemCtrl>();
		foreach (var kvp in rewards) {
			var itemId = kvp.Key;
			var count = kvp.Value;
			
			GameObject crateCollectItemInstance = Utils.CreateInstance(CrateCollectItem, gameObject, true);
			crateCollectItemInstance.GetComponent <RectTransform>().anchoredPosition = GetCrateCollectItemPosition(currentAngle, 100);
			var collectItem = crateCollectItemInstance.GetComponent <CrateCollectItemCtrl>();
			collectItem.SetData(itemId, count);

			// Spreads the items evenly over a half circle, so 3 rewards sit at 0, 90 and 180
			// degrees. With one reward the float division gives infinity, but only after the
			// single item has been placed at 0.
			currentAngle += 180f / (rewards.Count -1);
			crateCollectItemInstances.Add(collectItem);
		}

		yield return new WaitForSeconds(1f);

		foreach (var collectItem in crateCollectItemInstances) {
			collectItem.Open();
			yield return new WaitForSeconds(0.25f);
		}

		yield return new WaitForSeconds(3f);

		Close();
	}

	/// <summary>
	/// Public hook that swaps the crate sprite to the open image; no method in this class calls it.
	/// </summary>
	public void ChangeCrateImageToOpen () {
		CrateButton.GetComponent <Image>().sprite = UIController.instance.GetSpriteByName("crate_open");
	}

	/// <summary>
	/// Converts an angle in degrees to a point on a circle of the given radius around the crate
	/// button's anchored position: angle 90 with radius 100 adds about (0, 100).
	/// </summary>
	Vector2 GetCrateCollectItemPosition (float angle, float radius)
	{
		float rad = angle * Mathf.Deg2Rad;
		float x = Mathf.Cos(rad);
		float y = Mathf.Sin(rad);
		Vector2 relPosition = new Vector2(x, y);
		relPosition *= radius;

		return CrateButton.GetComponent <RectTransform>().anchoredPosition + relPosition;
	}
}
