/*
 * Runs the in-app purchase shop: it fills the ShopItem prices from the store plugin, hides
 * one-time items the player already owns, sets the horizontal scroll and handles the purchase,
 * offerwall and free-candy flows. Opening the panel subscribes the purchase callbacks and starts
 * polling coroutines, and closing it unsubscribes them and stops the price and candy/offerwall
 * loops. A purchase goes through static PluginManager fields: ShopItem.OnBuy sets productToBuy,
 * BuyProduct sends it to the store behind a "Blocker Popup", and each purchase callback closes
 * that blocker. The owned-item count from CheckPurchased shifts the scroll targets used by
 * CheckScroll and IEScrollToLarge.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;

/// <summary>
/// Controller of the shop panel
/// </summary>
public class ShopPanelController : GummyGuiPanel
{
    public ShopItem[] shopItems;
    private Dictionary<eIAP, IAPProduct> iaps;

    public Text totalCandy;
    public ScrollRect storeScroll;
    public GameObject background;

    public Text offerwallText;
    public Image offerwallBackground;
    public GameObject offerwallButton;
    public GameObject offerwallShine;

    private bool watchedAd;
    /// <summary>
    /// Counts the shop items hidden as already owned. Each CheckPurchased run recounts it from
    /// zero, and the scroll code shifts its target by 0.05 of the normalized width per hidden item.
    /// </summary>
    private int itemsOwned;

    private void Awake()
    {
        // GameObject.Find only returns active objects, so the backdrop shows only while an "Ingame
        // Panel" or "Results Panel" is active.
        background.SetActive(GameObject.Find("Ingame Panel") != null || GameObject.Find("Results Panel") != null);

        foreach (var shopItem in shopItems)
        {
            // This placeholder stays on any item whose product GetPrices never gets back from the
            // store.
            shopItem.priceText.text = "ERROR";
        }
        StartCoroutine(CheckPurchased());
    }

    protected override void StartOpenedAnimation()
    {
        base.StartOpenedAnimation();
    }

    /// <summary>
    /// Subscibe events of the shop
    /// </summary>
    protected internal override void OnOpened(Dictionary<object, object> messages)
    {
        base.OnOpened(messages);

        // The handlers are added on each opening and removed in OnWillClosed; without that
        // pairing, a second opening would register them twice and each callback would run twice.
        PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;

        StartCoroutine(CheckPurchased());
        // These are started by name so OnWillClosed can stop them with StopCoroutine(string);
        // CheckScroll runs once and ends by itself.
        StartCoroutine("GetPrices");
        StartCoroutine("GetTimer");
        StartCoroutine("CheckScroll");
        AnalyticsManager.LogEvent("iap-shop-visited", null);
    }

    private void OnEnable()
    {
        StartCoroutine(CheckPurchased());
    }

    /// <summary>
    /// Unsubscribe events of the shop
    /// </summary>
    protected internal override void OnWillClosed(string id)
    {
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;

        SaveManager.Instance.Save();
        StopCoroutine("GetPrices");
        StopCoroutine("GetTimer");
        base.OnWillClosed(id);
    }

    /// <summary>
    /// Check if item purchased
    /// </summary>
    /// <returns></returns>
    private IEnumerator CheckPurchased()
    {
        // SaveManager may not exist yet when Awake runs, so the check yields frame by frame until
        // it does.
        while (SaveManager.Instance == null)
        {
            yield return null;
        }
        // The count is reset first because this runs from Awake, OnEnable, OnOpened and every
        // successful purchase, and repeated runs must not add up.
        itemsOwned = 0;
        foreach (var shopitem in shopItems)
        {
            // Each of the three one-time products is hidden once its owned state is set. Items are
            // only deactivated here and never reactivated.
            if (shopitem.productToBuy == eIAP.allCustoms && SaveManager.Instance.GetPlayerData().unlockedAllCustomizationItems)
            {
                itemsOwned++;
                shopitem.gameObject.SetActive(false);
            }
            if (shopitem.productToBuy == eIAP.freeCheckpoint && SaveManager.Instance.GetPlayerData().freeCheckpointsPurchased)
            {
                itemsOwned++;
                shopitem.gameObject.SetActive(false);
            }
            if (shopitem.productToBuy == eIAP.evilHeroes)
            {
                // The evilHeroes item counts as owned once character style index 1 in the graphics
                // collection is acquired.
                var heroStyle = SaveManager.Instance.GetGraphicsCollection().characterStyles[1];
                if (heroStyle.styleAcquired)
                {
                    itemsOwned++;
                    shopitem.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Gets prices for each item
    /// </summary>
    private IEnumerator GetPrices()
    {
        // Polls every 1.2 s while the panel is open, so prices still appear if the store only
        // becomes available after opening.
        while (true)
        {
            if (PluginManager.iap != null && PluginManager.iap.IsAvailable())
            {
                iaps = PluginManager.iap.GetIAPProducts();
                foreach (var shopItem in shopItems)
                {
                    if (iaps.ContainsKey(shopItem.productToBuy))
                    {
                        // Price and currency are joined with no separator; for example, price 0.99
                        // and currency "USD" give "0.99USD".
                        shopItem.priceText.text = iaps[shopItem.productToBuy].price + string.Empty + iaps[shopItem.productToBuy].currency;
                    }
                }
            }
            yield return new WaitForSeconds(1.2f);
        }
    }

    private IEnumerator GetTimer()
    {
        // Every 0.1 s this refreshes the candy count from the save data. It also enables the
        // offerwall button, or greys it out, depending on whether the ad plugin has an offerwall
        // ready.
        while (true)
        {
            totalCandy.text = SaveManager.Instance.GetPlayerData().totalCandies.ToString();

            if (PluginManager.ads != null && PluginManager.ads.IsOfferwallAvailable())
            {
                offerwallText.text = LanguageManager.Instance.GetTextValue("Shop.FreeCandy");
                offerwallBackground.color = new Color(1, 0.7f, 0, 1);
                offerwallButton.GetComponent<Button>().interactable = true;
                offerwallShine.SetActive(true);
            }   
            else
            {
                offerwallText.text = LanguageManager.Instance.GetTextValue("Text.NotAvailable");
                offerwallBackground.color = Color.grey;
                offerwallButton.GetComponent<Button>().interactable = false;
                offerwallShine.SetActive(false);
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator CheckScroll()
    {
        yield return new WaitForSeconds(0.1f);

        // OpenShopAtClover sets atClover and this clears it, so only the opening after that call
        // uses the clover offset; every other opening starts at the left edge (0).
        if (PluginManager.atClover)
        {
            if (Camera.main.aspect > 1.7) // 16 / 9 = 1.777 | 16 / 10 = 1.6
            {
                storeScroll.horizontalNormalizedPosition = 0.7f;
            }
            else
            {
                // On narrower screens the offset shrinks for each hidden owned item; for example,
                // two owned items give 0.67 - 0.05 * 2 = 0.57.
                storeScroll.horizontalNormalizedPosition = 0.67f - 0.05f * itemsOwned;
            }

            PluginManager.atClover = false;
        }
        else
        {
            storeScroll.horizontalNormalizedPosition = 0;
        }
        yield break;
    }

    /// <summary>
    /// Closes the open popup, such as the bigger-pack message from ShopItem.OnBuy, and raises
    /// scrollToLarge, which the waiting IEScrollToLarge coroutine then acts on.
    /// </summary>
    public void ScrollToLarge()
    {
        if (GummyPanelManager.Instance.GetTopPopup() != null)
        {
            GummyPanelManager.Instance.CloseTopPopup();
        }

        PluginManager.scrollToLarge = true;
    }

    public void StartIEScrollToLarge()
    {
        StartCoroutine(IEScrollToLarge());
    }

    private IEnumerator IEScrollToLarge()
    {
        // ShopItem.OnBuy starts this just before opening its message popup, so after the 0.1 s
        // wait that popup is on top and the loop holds until it and any later popup close.
        yield return new WaitForSeconds(0.1f);

        while (GummyPanelManager.Instance.GetTopPopup() != null)
        {
            yield return null;
        }

        // It scrolls only when ScrollToLarge raised the flag; if the popup closed another way, for
        // example through BuyProduct, the position is kept. The flag is cleared either way so a
        // later run cannot reuse it.
        if (PluginManager.scrollToLarge)
        {
            if (Camera.main.aspect > 1.6f) // 16 / 9 = 1.777 | 16 / 10 = 1.6
            {
                storeScroll.horizontalNormalizedPosition = 0.1f;
            }
            else
            {
                // For example, with one hidden owned item the target is 0.15 + 0.05 * 1 = 0.2.
                storeScroll.horizontalNormalizedPosition = 0.15f + 0.05f * itemsOwned;
            }
        }

        PluginManager.scrollToLarge = false;
        yield break;
    }

    public void BuyProduct()
    {
        Logger.Log("Figyelni: product: " + PluginManager.productToBuy);
        if (PluginManager.productToBuy == eIAP.none)
            return;

        // For the four large products the top popup is left open. For any other product it is
        // closed first, which removes the bigger-pack message ShopItem.OnBuy opens for small
        // products.
        if (PluginManager.productToBuy != eIAP.candyPackLarge && PluginManager.productToBuy != eIAP.allBoost && 
        PluginManager.productToBuy != eIAP.allCustoms && PluginManager.productToBuy != eIAP.cloverfield)
        {
            if (GummyPanelManager.Instance.GetTopPopup() != null)
            {
                GummyPanelManager.Instance.CloseTopPopup();
            }
        }

        if (PluginManager.iap.IsAvailable())
        {
            // The blocker stays open until OnPurchaseSuccess, OnPurchaseFailed or
            // OnPurchaseCancelled closes it, and those run only while the OnOpened subscriptions
            // are in place.
            GummyPanelManager.Instance.OpenPopup("Blocker Popup", null);
            PluginManager.iap.PurchaseProduct(PluginManager.productToBuy);
        }
        else
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" +
            LanguageManager.Instance.GetTextValue("Message.StoreNoAvailable") + "\n" +
            LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Error, MessagePopupController.IconType.None, string.Empty);
        }
        // It is cleared after every attempt, whether or not the store was available, so a later
        // call without a fresh OnBuy returns at the none check.
        PluginManager.productToBuy = eIAP.none;
    }

    /// <summary>
    /// Callback when product purchased
    /// </summary>
    /// <param name="id"></param>
    private void OnPurchaseSuccess(eIAP id)
    {
        // When a CharacterHandler exists, its coin count is resynced from the saved candy total
        // and the game state is notified, so the in-game counter matches the save.
        if (CharacterHandler.Instance != null)
        {
            CharacterHandler.Instance.Coins = SaveManager.Instance.GetPlayerData().totalCandies;
            GameStateController.Instance.OnCandyChange(CharacterHandler.Instance.Coins);
        }

        SaveManager.Instance.Save();

        // The ownership check runs again so a one-time item just bought is hidden and itemsOwned
        // is updated.
        StartCoroutine(CheckPurchased());

        if (id == eIAP.cloverfield)
        {
            // Only for cloverfield purchases, the clover statistics from the save are attached to
            // the analytics event as strings.
            Dictionary<string, string> testParams = new Dictionary<string, string>();
            testParams.Add("totalCloverUsed", SaveManager.Instance.GetPlayerData().totalCloverUsed.ToString());
            testParams.Add("adsWatchedForClover", SaveManager.Instance.GetPlayerData().adsWatchedForClover.ToString());
            testParams.Add("totalPickedUpClover", SaveManager.Instance.GetPlayerData().totalPickedUpClover.ToString());
            testParams.Add("totalmissedCloverOnMap", SaveManager.Instance.GetPlayerData().totalmissedCloverOnMap.ToString());
            testParams.Add("missedClover", SaveManager.Instance.GetPlayerData().missedClover.ToString());
            testParams.Add("missedCloverOnMap", SaveManager.Instance.GetPlayerData().missedCloverOnMap.ToString());
            AnalyticsManager.LogEvent("BoughtCloverfield", testParams);
        }

        GummyPanelManager.Instance.ClosePopup("Blocker Popup");
    }

    private void Annuity()
    {
        DateTime startDate = DateTime.Today;
        Logger.Log("days: " + startDate.Subtract(DateTime.Today.AddDays(1)).Days);
    }
    /// <summary>
    /// Callback when purchase failed
    /// </summary>
    private void OnPurchaseFailed(eIAP item, string error = "")
    {
        // A null error becomes empty, and text from the first '(' onward is dropped; for example,
        // "Payment declined (code 5)" shows as "Payment declined ".
        string reason = error ?? string.Empty;
        int detailStart = reason.IndexOf('(');
        if (detailStart >= 0)
            reason = reason.Substring(0, detailStart);

        GummyPanelManager.Instance.ClosePopup("Blocker Popup");
        GummyPanelManager.Instance.OpenMessagePopup("<size=140><color=#ff0000ff>" +
            LanguageManager.Instance.GetTextValue("Message.PurchaseFailed") + "\n" +
            reason + "</color></size>", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
    }

    /// <summary>
    /// Callback when user cancelled purchase
    /// </summary>
    private void OnPurchaseCancelled(eIAP item)
    {
        GummyPanelManager.Instance.ClosePopup("Blocker Popup");
        GummyPanelManager.Instance.OpenMessagePopup("<size=140><color=#ff0000ff>" +
            LanguageManager.Instance.GetTextValue("Message.PurchaseCancelled") + "</color></size>",
                MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
    }

    public void ButtonOfferWall()
    {
        if (PluginManager.ads != null && PluginManager.ads.IsOfferwallAvailable())
        {
            // The handler is added just before the offerwall shows, and CurrencyEarned removes it
            // on the first currency event.
            PluginManager.ads.OnVirtualCurrencyEarned += CurrencyEarned;
            PluginManager.ads.ShowOfferwall();
        }
        else
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" +
            LanguageManager.Instance.GetTextValue("Message.OfferwallNotRdy") + "\n" +
            LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
        }
    }

    /// <summary>
    /// Callback when user received candies from offerwall
    /// </summary>
    private void CurrencyEarned(int earned)
    {
        PluginManager.ads.OnVirtualCurrencyEarned -= CurrencyEarned;
        // The handler detaches for any amount, but only a positive amount shows a popup, with the
        // amount put into the localized text's placeholder.
        if (earned > 0)
        {
            string messageText = string.Format(LanguageManager.Instance.GetTextValue("Message.RecievedCandyOfferwall"), earned);
            GummyPanelManager.Instance.OpenMessagePopup(messageText,
                MessagePopupController.CharacterImageType.EatingCandy, MessagePopupController.IconType.None, string.Empty);
        }
    }

    /// <summary>
    /// Open shop after boost panel
    /// </summary>
    public void OpenShop()
    {
        GummyPanelManager.Instance.CloseTopPopup();
        GummyPanelManager.Instance.OpenPanel("Shop Panel", null);
    }

    public void OpenShopAtClover()
    {
        GummyPanelManager.Instance.CloseTopPopup();
        // This sets the flag CheckScroll reads after the panel opens, so this opening scrolls to
        // the clover offset.
        PluginManager.atClover = true;
        GummyPanelManager.Instance.OpenPanel("Shop Panel", null);
    }

    /// <summary>
    /// Save and show free 30 candy message
    /// </summary>
    public static void FreeCandyReward()
    {
        // The method is static, so it needs no shop instance. It adds 30 candies to the save,
        // resyncs in-game coins when a CharacterHandler exists, saves and then shows the reward
        // popup.
        SaveManager.Instance.GetPlayerData().totalCandies += 30;
        if (CharacterHandler.Instance != null)
        {
            CharacterHandler.Instance.Coins = SaveManager.Instance.GetPlayerData().totalCandies;
            GameStateController.Instance.OnCandyChange(CharacterHandler.Instance.Coins);
        }

        SaveManager.Instance.Save();
        // Random.Range with int bounds excludes the upper bound, so the index always falls within
        // congratulationVariants.
        GummyPanelManager.Instance.OpenMessagePopup("<size=170><color=#ffff00ff>" +
            LanguageManager.Instance.GetTextValue(MessageVariants.congratulationVariants[UnityEngine.Random.Range(0, MessageVariants.congratulationVariants.Length)]) + "</color></size>\n" +
            LanguageManager.Instance.GetTextValue("Message.RecievedCandy"),
                MessagePopupController.CharacterImageType.EatingCandy, MessagePopupController.IconType.IconCandy, "x 30");
    }

    public void ShowInterstitial()
    {
        // When there is no ad plugin or no video ad is ready, nothing happens and no message is
        // shown.
        if (PluginManager.ads != null && PluginManager.ads.IsVideoAdAvailable())
        {
            PluginManager.ads.ShowVideoAd();
        }
    }

    public void FreeCandyVideo()
    {
        // The top popup closes before the connectivity check, so it is gone whichever message
        // follows.
        GummyPanelManager.Instance.CloseTopPopup();

        bool internetAvailable = false;
        // As in the review popup, only the callback can set the flag, and it is read right after
        // IsConnected returns.
        PluginManager.Instance.IsConnected((connected) => { internetAvailable = connected; });
        if (!internetAvailable)
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" +
            LanguageManager.Instance.GetTextValue("Message.NoInternet") + "\n" +
            LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
            return;
        }

        // Only the SuperSonic network's fullscreen ad is checked, and the ad is shown with the
        // string "FreeCandy".
        if (PluginManager.ads != null && PluginManager.ads.IsFullscreenAdAvailable(eAdNetwork.SuperSonic))
        {
            PluginManager.ads.ShowFullscreenAd("FreeCandy");
        }
        else
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" +
            LanguageManager.Instance.GetTextValue("Message.CantFindAds") + "\n" +
            LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
        }
    }
}
