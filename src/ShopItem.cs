using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Shop item
/// </summary>
public class ShopItem : MonoBehaviour
{
    /// <summary>
    /// What item it is
    /// </summary>
    public eIAP productToBuy;

    /// <summary>
    /// Price of the item
    /// </summary>
    public Text priceText;

    /// <summary>
    /// How many parts
    /// </summary>
    public Text piecesText;

    /// <summary>
    /// Main shop panel
    /// </summary>
    public ShopPanelController shopPanel;

    /// <summary>
    /// Buy button
    /// </summary>
    public void OnBuy()
    {
        // An item with no product set does nothing and leaves PluginManager.productToBuy
        // unchanged.
        if (productToBuy == eIAP.none)
            return;

        // Stored globally so that BuyProduct, reached directly or through the popup's Buy Anyway
        // button, knows what to buy.
        PluginManager.productToBuy = productToBuy;

        // These smaller items get an upsell popup first, and the shop scrolls toward the larger
        // packs once that popup closes.
        if (productToBuy == eIAP.candyPackSmall || productToBuy == eIAP.candyPackMedium || productToBuy == eIAP.candyMagnet ||
            productToBuy == eIAP.helmet || productToBuy == eIAP.tripleJump || productToBuy == eIAP.twins)
        {
            // The coroutine waits for the popup to close and scrolls only if ScrollToLarge set the
            // flag in the meantime.
            shopPanel.StartIEScrollToLarge();

            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" +
            LanguageManager.Instance.GetTextValue("Message.BiggerPack") +
            "</color>", MessagePopupController.CharacterImageType.Negative,
            new MessagePopupController.ButtonType[] { MessagePopupController.ButtonType.NoInShop, MessagePopupController.ButtonType.BuyAnyway },
            MessagePopupController.IconType.None, string.Empty);
        }
        else
        {
            BuyProduct();
        }
    }

    public void BuyProduct()
    {
        shopPanel.BuyProduct();
    }
}
