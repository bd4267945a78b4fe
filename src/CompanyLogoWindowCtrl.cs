/*
 * Window controller that only records its latest awakened instance in a static field.
 */
using UnityEngine;
using TMPro;

public class CompanyLogoWindowCtrl : ClosableWindowCtrl {
	public static CompanyLogoWindowCtrl instance;

	void Awake () {
		instance = this;
	}
}
