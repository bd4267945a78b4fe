/*
 * Draws one unit stat row, such as damage, health, range or speed. SetData takes the unit's stored
 * level, gets the stat at that level, the next level and the highest level, and sizes two filler
 * bars as fractions of the full bar width measured in Awake. The row hides itself when the current
 * value is not above zero.
 */
using static Data;
using TMPro;
using UnityEngine;

public class ConfigurationItemComponentCtrl : MonoBehaviour {

    public enum Type {
        DAMAGE, HEALTH, RANGE, SPEED
    }

    public RectTransform ProgressBar;
    public RectTransform ProgressFiller;
    public RectTransform ProgressFillerNextLevel;
    public TextMeshProUGUI ValueText;

    Type _type;
    int _itemLevel;
    float _barFullWidth;

    void Awake() {
        // The bar's width from the layout in Awake is the 100% reference for both fillers.
        _barFullWidth = ProgressBar.sizeDelta.x;
    }

    public void SetData(int itemId, Type type) {
        _type = type;
        _itemLevel = LocalStore.instance.GetItemLevel(itemId);

        SceneItemData sceneItemData = Items.instance.GetSceneItemById(itemId);

        // The highest level is taken as the number of entries in the unit-level table.
        int maxLevel = Items.instance.GetUnitLevels().Count;

        // The three values are for whichever stat _type selects.
        float value = Utils.GetLevelItemValue(sceneItemData, _itemLevel, false, _type);
        float maxValue = Utils.GetLevelItemValue(sceneItemData, maxLevel, false, _type);
        float nextLevelValue = Utils.GetLevelItemValue(sceneItemData, _itemLevel + 1, false, _type);

        ValueText.text = value.ToString();

        // For example, with a current value of 30, a maximum of 60 and a 200-wide bar, the filler
        // becomes 100 wide. A next-level value of 40 makes the second filler about 133 wide.
        _SetProgress(ProgressFiller, value / maxValue);
        _SetProgress(ProgressFillerNextLevel, nextLevelValue / maxValue);

        // Units whose value for this stat is 0 or less get no row at all.
        gameObject.SetActive(value > 0);
    }

    void _SetProgress(RectTransform filler, float val) {
        // Clamping keeps a filler within the bar, even when a next level beyond the maximum
        // reports a larger value.
        val = Mathf.Clamp(val, 0f, 1f);

        float width = _barFullWidth * val;

        Vector2 size = filler.sizeDelta;
        size.x = width;

        filler.sizeDelta = size;
    }
}
