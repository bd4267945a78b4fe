/*
 * The options carry an item id and a success callback, and the controller only exposes a static
 * instance field.
 */
using UnityEngine;
using TMPro;
using System;

public class BoosterPackPurchaseWindowOptions: ClosableWindowOptions {
	public int itemId;
	public Action OnSuccess;
}

public class BoosterPackPurchaseWindowCtrl : ClosableWindowCtrl {
	public static BoosterPackPurchaseWindowCtrl instance;
}
