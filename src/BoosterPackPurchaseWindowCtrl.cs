/*
 * Confirmation window for buying a booster pack in a mission. It shows the pack's name,
 * description, sprite and cost; the buy button pays the cost and, once paid, adds one pack to the
 * player's booster packs, runs the caller's OnSuccess (which uses it) and closes. A cost that
 * cannot be paid leaves the window open.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class BoosterPackPurchaseWindowOptions: ClosableWindowOptions {
	public int itemId;
	public Action OnSuccess;
}

public class BoosterPackPurchaseWindowCtrl : ClosableWindowCtrl {
	public static BoosterPackPurchaseWindowCtrl instance;
	public Image Image;
	public TextMeshProUGUI NameText;
	public TextMeshProUGUI DescriptionText;
	public ResourceItemCtrl CostResourceItem;

	BoosterPackPurchaseWindowOptions _options;

	void Awake () {
		instance = this;
	}

	public override void SetOptions (ClosableWindowOptions options) {
		base.SetOptions (options);
		_SetOptions(options as BoosterPackPurchaseWindowOptions);
	}

	void _SetOptions (BoosterPackPurchaseWindowOptions options) {
		_options = options;
		Data.BoosterPackItemData boosterPack = Items.instance.GetBoosterPackItem(options.itemId);
		NameText.text = boosterPack.name;
		DescriptionText.text = boosterPack.description;
		Image.sprite = UIController.instance.GetSpriteByName(boosterPack.spriteName);
		CostResourceItem.SetData(new ResourceItemOptions() {
			itemId = boosterPack.cost.costType,
			count = boosterPack.cost.cost
		});
	}

	public void OnClickBuyButton () {
		Data.BoosterPackItemData boosterPack = Items.instance.GetBoosterPackItem(_options.itemId);
		if (!SceneController.instance.UseCost(boosterPack.cost.costType, boosterPack.cost.cost)) {
			return;
		}
		LocalStore.instance.AddBoosterGift(_options.itemId, 1);
		if (_options.OnSuccess != null) {
			_options.OnSuccess();
		}
		Close();
	}

	public void OnClickCloseButton () {
		Close();
	}
}
