/*
 * Row that shows one unlocked unit's thumbnail and name, looked up by its scene item id.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UnlockedUnitItemOptions
{
  public int itemId;
}

public class UnlockedUnitItemCtrl : MonoBehaviour
{
  public Image Thumb;
  public TextMeshProUGUI NameText;

  public void SetData(UnlockedUnitItemOptions options)
  {
    // The thumbnail sprite is found by the thumbName in the scene item's render data.
    Data.SceneItemData sceneItem = Items.instance.GetSceneItemById(options.itemId);
    Thumb.sprite = UIController.instance.GetSpriteByName(sceneItem.renderData.thumbName);
    NameText.text = sceneItem.name;
  }
}
