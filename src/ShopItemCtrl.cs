/*
 * Fills one shop card from the ShopItemData found by the id in its options. The price comes from
 * the matching Unity IAP product's localized string when a product exists; otherwise it comes from
 * the item's own cost and resource icon. The background colour follows the first reward type, and
 * a click passes the item id to IAPController.Buy.
 */
using static Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using TMPro;

public class ShopItemCtrl : UIBehaviour {

    public Image BG;
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI RewardText;
    public Text PriceStringText;
    public TextMeshProUGUI CostText;
    public Image Thumb;
    public Image ResourceIcon;

    public Color CoinColor;
    public Color CashColor;
    public Color CrateColor;

    ShopItemData shopItemData;

    public override void SetData(UIBehaviourOptions data) {
        base.SetData(data);

        shopItemData = Items.instance.GetShopItem(data.id);

        // An unknown id leaves the card as it was, and OnClickThis then does nothing.
        if (shopItemData == null) return;

        Product product = IAPController.instance.GetProduct(shopItemData.id);

        RewardText.text = shopItemData.name;
        // A REAL_CASH cost shows the price-string text instead of the resource icon; every other cost
        // type shows the icon.
        PriceStringText.gameObject.SetActive(shopItemData.cost.costType == (int)ResourceItemIDs.REAL_CASH);
        ResourceIcon.gameObject.SetActive(shopItemData.cost.costType != (int)ResourceItemIDs.REAL_CASH);

        if (product != null && shopItemData.cost.costType == (int)ResourceItemIDs.REAL_CASH) {
            // Takes what stands before the localized price's first digit; for "$4.99" this shows "$",
            // and the cost text below shows "4.99".
            PriceStringText.text = Regex.Match(product.metadata.localizedPriceString, @"^\D*").Value;
        } else {
            // Other cost types, and REAL_CASH without a product, look up the resource item for
            // the cost type to get the icon sprite.
            ResourceItemData resourceItemData = Items.instance.GetResourceItem(shopItemData.cost.costType);
            ResourceIcon.sprite = UIController.instance.GetSpriteByName(resourceItemData.spriteName);
        }

        if (product != null) {
            // Whenever a product exists, the cost text is the localized price from its first
            // digit on. Without a product it shows the configured cost number.
            CostText.text = Regex.Replace(product.metadata.localizedPriceString, @"^\D*", "");
        } else {
            CostText.text = shopItemData.cost.cost.ToString();
        }

        Thumb.sprite = UIController.instance.GetSpriteByName(shopItemData.spriteName);

        int resType = GetRewardType();

        // Reward type CASH selects CashColor, COIN selects CoinColor, and anything else, including
        // -1 for no rewards, selects CrateColor.
        if (resType == (int)ResourceItemIDs.CASH) {
            BG.color = CashColor;
        } else if (resType == (int)ResourceItemIDs.COIN) {
            BG.color = CoinColor;
        } else {
            BG.color = CrateColor;
        }
    }

    public void OnClickThis() {
        if (shopItemData == null) return;
        IAPController.instance.Buy(shopItemData.itemId);
    }

    int GetRewardType() {
        if (shopItemData == null) return -1;

        // Returns the key of the first pair the rewards dictionary enumerates, or -1 when the
        // dictionary is empty.
        foreach (KeyValuePair<int, int> rewardData in shopItemData.rewards) {
            return rewardData.Key;
        }

        return -1;
    }
}
