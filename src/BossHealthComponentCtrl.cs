/*
 * Boss health panel: SetData picks a thumbnail and reads the boss's full health for its level.
 * Refresh must be called by others as health changes; it shows current health as text and as a
 * fraction on the progress bar.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BossHealthComponentCtrl : MonoBehaviour {

	public Image ThumbImage;
	public ProgressPanelCtrl ProgressBar;
	public TextMeshProUGUI HealthText;
	public Sprite [] bossThumbnails;

	SceneItemBaseCtrl bossItem;
	float fullHealth;

	public void SetData (SceneItemBaseCtrl bossItem) {
		if (bossItem == null) return;

		this.bossItem = bossItem;

		ThumbImage.sprite = GetThumbnail(bossItem.itemData.itemId);

		fullHealth = Utils.GetLevelItemValue(
			bossItem.itemData, bossItem.itemLevel, true,
			ConfigurationItemComponentCtrl.Type.HEALTH);

		Refresh();
	}

	public Sprite GetThumbnail (int id) {
		for (int i = 0; i < bossThumbnails.Length; i++) {
			Sprite image = bossThumbnails[i];
			// Sprites are matched by name to the item id, so id 42 needs a sprite named 42; with
			// no match the method returns null.
			if (image.name == id.ToString()) {
				return image;
			}
		}

		return null;
	}

	public void Refresh () {
		if (bossItem == null) return;
		HealthText.text = "Health: " + bossItem.healthPoints.ToString();
		ProgressBar.SetProgress(bossItem.healthPoints / fullHealth);
	}

}
