/*
 * Confirmation window for buying a shop item. It shows the item's description, sprite and cost,
 * and on confirmation passes the stored shop item id to IAPController.FinishBuy and closes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PurchaseItemWindowOptions : ClosableWindowOptions
{
  public int shopItemId;
  public string alertTitle;
}

public class PurchaseItemWindowCtrl : ClosableWindowCtrl
{
  public static PurchaseItemWindowCtrl instance;
  public Image Image;
  public ResourceItemCtrl CostResourceItem;
  public TextMeshProUGUI DescriptionText;
  /// <summary>
  /// Kept from SetOptions so the buy button knows which shop item id to finish.
  /// </summary>
  private PurchaseItemWindowOptions _options;

  void Awake()
  {
    instance = this;
  }

  public override void SetOptions(ClosableWindowOptions options)
  {
    base.SetOptions(options);
    _SetOptions(options as PurchaseItemWindowOptions);
  }

  private void _SetOptions(PurchaseItemWindowOptions options)
  {
    // Stored before the lookup, so the buy button still has the id even when the shop item is not
    // found.
    _options = options;
    Data.ShopItemData shopItem = Items.instance.GetShopItem(options.shopItemId);
    if (shopItem == null)
    {
      // With no shop item for the id, the description, image and cost are left as they were.
      return;
    }
    DescriptionText.text = shopItem.description;
    Image.sprite = UIController.instance.GetSpriteByName(shopItem.spriteName);
    CostResourceItem.SetData(new ResourceItemOptions()
    {
      itemId = shopItem.cost.costType,
      count = shopItem.cost.cost
    });
  }

  /// <summary>
  /// Closes right after handing the id to FinishBuy.
  /// </summary>
  public void OnClickBuyButton()
  {
    IAPController.instance.FinishBuy(_options.shopItemId);
    Close();
  }

  public void OnClickCloseButton()
  {
    Close();
  }

}
