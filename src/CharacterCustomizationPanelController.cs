/*
 * Runs the character customization screen, where the player tries headwear, glasses and accessory
 * items on a character model, browses character styles, and buys items with candy, a rewarded
 * video or a store purchase. OnOpened calls Initialize, which builds one card per item on the
 * first opening only; InitializeRefresh then selects the headwear category and Load fills
 * equippedCards from the save. equippedCards maps each item category's integer value to the card
 * worn in that slot, and SetItem, ColorCard, RefreshShopButton and Save all read it. Two
 * coroutines started in OnOpened keep the candy count and store prices current until OnWillClosed
 * stops them. Store result handlers are attached just before each purchase request and detached by
 * whichever result arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using P31Logger;
using ALLETOR.GuiManager;
using SmartLocalization;
using System;

public class CharacterCustomizationPanelController : GummyGuiPanel
{
    #region Singleton
    /// <summary>
    /// Cached on first read of Instance, which searches the scene with FindObjectOfType while the
    /// cache is null, so Instance is null when no such panel exists.
    /// </summary>
    private static CharacterCustomizationPanelController instance;
    public static CharacterCustomizationPanelController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CharacterCustomizationPanelController>();
            }
            return instance;
        }
    }
    #endregion

    #region Inspector
    public Text totalCandy;
    public Text totalDiamonds;
    public Text selectedItemName;
    public Text selectedCategoryName;
    public RawImage characterRotationPanel;
    public ModellCharacterSprite model;
    public List<Transform> sortDirectChildrenTransforms;
    /// <summary>
    /// The first three values double as integer keys of equippedCards (headwear 0, glass 1,
    /// accessory 2); characterStyle has no item slot and is bought through the store instead.
    /// </summary>
    public enum CategoryType
    {
        headwear,
        glass,
        accessory,
        characterStyle
    };

    /// <summary>
    /// Links one character style index to its locked and acquired panel objects; RefreshStylePanel
    /// shows exactly one of the two for the previewed style.
    /// </summary>
    [System.Serializable]
    public class StylePanel
    {
        public int styleIndex;
        public GameObject stylePanel;
        public GameObject stylePanelCompleted;
    }


    /// <summary>
    /// Inspector entry that GetCategoryData turns into the categories dictionary on first use, so
    /// each CategoryType may appear only once; a repeat makes Dictionary.Add throw.
    /// </summary>
    [System.Serializable]
    public struct CategoryReference
    {
        public CategoryType type;
        public Category category;
    }
    public List<CategoryReference> categoryDataList;
    /// <summary>
    /// ColorCard paints a card's selection image with cardSelectedColor when the card is equipped,
    /// cardBoughtColor when bought but not worn, and hides it otherwise.
    /// </summary>
    public Color cardSelectedColor = Color.magenta;
    public Color cardBoughtColor = Color.green;
    public List<StylePanel> stylePanels = new List<StylePanel>();

    public CharacterCard selectedCard;
    /// <summary>
    /// Key is (int)CategoryType, value is the worn card. Initialize fills keys 0 to 2 with null,
    /// while Load and RemoveAllItems replace the dictionary with an empty one, so an empty slot may
    /// be a missing key or a null value and every reader checks both.
    /// </summary>
    private Dictionary<int, CharacterCard> equippedCards;

    /// <summary>
    /// All cards of the three item categories keyed by graphicsData.id, filled by InitializeCards;
    /// an id shared by two items makes Add throw there.
    /// </summary>
    public Dictionary<string, CharacterCard> cards;
    private Dictionary<CategoryType, Category> categories;

    public Button shopButton;
    public Button watchVideoButton;
    public Text shopCostText;
    public Text shopIAPText;
    public Button equipButton;

    /// <summary>
    /// Index of the SpriteRotator model being dressed; Save and SetItem read and write that
    /// character's saved items.
    /// </summary>
    [HideInInspector]
    public int characterIndex;
    #endregion

    #region Internal
    /// <summary>
    /// Parallel arrays indexed by style index, empty until GetIAPPrice fills them on its first
    /// step.
    /// </summary>
    private eIAP[] characterIAPProducts = new eIAP[] { };
    private string[] characterIAPPrices = new string[] { };
    private Dictionary<eIAP, IAPProduct> iaps;
    /// <summary>
    /// Set by the first Initialize call so cards are built once; later openings only reload the
    /// existing cards from the save.
    /// </summary>
    private bool initialized;

    public CategoryType selectedCategory;

    private bool shouldReturnToMap;
    private List<Coroutine> gridAlignerCoroutines = new List<Coroutine>();
    #endregion

    /// <summary>
    /// The style being previewed. It indexes characterStyles, characterIAPPrices and
    /// characterIAPProducts and is matched against StylePanel.styleIndex; CheckSkin and
    /// OnWillClosed write it into selectedCharacterStyleIndex only when that style is acquired,
    /// else they revert it.
    /// </summary>
    public int tempSelectedIndex;

    public AudioClip cashregister;

    /// <summary>
    /// Display price of the unlock-everything product, written by GetIAPPrice as price plus
    /// currency or a localized error text.
    /// </summary>
    public string allCustomIAP;

    /// <summary>
    /// State of the running ScrollToNewItem: the coroutine, the input-blocking CanvasGroup it added
    /// and the category it scrolls, kept so ButtonSelectedCategory can stop it and tidy up.
    /// </summary>
    Coroutine scrollingCoroutine;
    CanvasGroup tempCGroup;
    CategoryType prevCategory;

    #region MonoBehaviour

    #endregion

    /// <summary>
    /// Hides both panels of every style so RefreshStylePanel can then show a single one.
    /// </summary>
    private void DisableAllStylePanels()
    {
        foreach (StylePanel panel in stylePanels)
        {
            panel.stylePanel.gameObject.SetActive(false);
            panel.stylePanelCompleted.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the first panel with a matching styleIndex, or null; RefreshStylePanel uses the
    /// result directly, so every style index needs a panel in stylePanels.
    /// </summary>
    private StylePanel GetStylePanelWithIndex(int index)
    {
        foreach (StylePanel panel in stylePanels)
        {
            if (panel.styleIndex == index)
            {
                return panel;
            }
        }
        return null;
    }

    /// <summary>
    /// shouldReturnToMap is set by OnOpened from its messages; otherwise the panel manager's
    /// previous panel is reopened.
    /// </summary>
    public void BackButton()
    {
        if (shouldReturnToMap)
            GummyPanelManager.Instance.OpenPanel("New Map Panel", null);
        else
        {
            GummyPanelManager.Instance.OpenPanel(GummyPanelManager.Instance.GetPreviousPanelID(), null);
        }
    }

    /// <summary>
    /// Buys the card currently in the selected category's slot, not selectedCard. The analytics
    /// event is logged first, before affordability is checked. Styles go to the store flow; other
    /// items are paid with candy or granted after a video, then marked bought, saved, and shown as
    /// owned.
    /// </summary>
    public void BuySelectedItem(bool watchedVideoForIt = false)
    {
        if (watchedVideoForIt)
        {
            var dataWatched = new Dictionary<string, string> { { "source", "customization_item" } };
            AnalyticsManager.LogEvent("video-ad-watched", dataWatched);
        }
        else
        {
            var dataPurchased = new Dictionary<string, string> { { "source", "customization_item" } };
            AnalyticsManager.LogEvent("purchase-coin", dataPurchased);
        }
        if (selectedCategory == CategoryType.characterStyle)
        {
            BuyCharacterStyle();
            return;
        }
        if (!watchedVideoForIt)
        {
            // Example: with 150 candies and a cost of 100 the check passes and 50 remain; with 90
            // candies the popup below opens instead.
            if (SaveManager.Instance.GetPlayerData().totalCandies >= equippedCards[(int)selectedCategory].graphicsData.cost)
            {
                SoundManager.Instance.CreateOneShot(cashregister, 1f, 1f, AudioConfigDatabase.Instance.GetAudioMixerGroup(AudioMixerGroupTypes.Ambient));
                SaveManager.Instance.GetPlayerData().totalCandies -= equippedCards[(int)selectedCategory].graphicsData.cost;
                AchievementManager.candyUsed += equippedCards[(int)selectedCategory].graphicsData.cost;
                AchievementManager.IncrementalAchievements(4);
                totalCandy.text = "" + SaveManager.Instance.GetPlayerData().totalCandies;
            }
            else
            {
                // Returning here leaves the item unbought and nothing saved.
                GummyPanelManager.Instance.OpenMessagePopup(LanguageManager.Instance.GetTextValue("Message.CantAffordItem") + "\n" + LanguageManager.Instance.GetTextValue("Message.AcquireCandy"), MessagePopupController.CharacterImageType.Negative, new MessagePopupController.ButtonType[] { MessagePopupController.ButtonType.FreeCandy, MessagePopupController.ButtonType.Shop, MessagePopupController.ButtonType.Close }, MessagePopupController.IconType.None, string.Empty);
                return;
            }
        }
        else
        {
            // Random.Range with int arguments excludes the upper bound, so any index of
            // congratulationVariants can be picked.
            GummyPanelManager.Instance.OpenMessagePopup("<size=190><color=#ffff00ff>" + LanguageManager.Instance.GetTextValue(MessageVariants.congratulationVariants[UnityEngine.Random.Range(0, MessageVariants.congratulationVariants.Length)]) + "</color></size>\n" + LanguageManager.Instance.GetTextValue("Message.NewItemAwarded"), MessagePopupController.CharacterImageType.Customization, MessagePopupController.IconType.None, string.Empty);
        }
        equippedCards[(int)selectedCategory].graphicsData.itemBought = true;
        // Raises the slot sprite's alpha to 1, undoing the 0.6 preview transparency SetItem gives
        // unbought items.
        var color = model.GetSpriteWithCategory(selectedCategory).color;
        color.a = 1f;
        model.GetSpriteWithCategory(selectedCategory).color = color;
        // The card is still in equippedCards, so ColorCard gives it cardSelectedColor.
        ColorCard(equippedCards[(int)selectedCategory],true);
        equippedCards[(int)selectedCategory].candyImage.gameObject.SetActive(false);
        equippedCards[(int)selectedCategory].costText.gameObject.SetActive(false);
        equippedCards[(int)selectedCategory].videoImage.gameObject.SetActive(false);
        RefreshShopButton();
        // Writes only this category's slot for characterIndex; SaveManager.Save below persists it
        // together with the bought flag and new candy total.
        Save(selectedCategory);
        AchievementManager.IncrementalAchievements(8);
        PluginManager.social.ReportAchievement(eAchievement.customizationall, 1f);
        SaveManager.Instance.Save();
    }

    private void BuyCharacterStyle()
    {
        // Handlers are added on every purchase attempt the store can take and removed by whichever
        // result callback fires first. If two attempts start before a result arrives, handlers are added twice.
        // tempSelectedIndex doubles as the index into characterIAPProducts. Style 0 maps to
        // eIAP.none.
        Logger.Log("Figyelni: product: " + characterIAPProducts[tempSelectedIndex]);
        if (PluginManager.iap.IsAvailable())
        {
            PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
            PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
            PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;
            // The blocker popup stays open until OnPurchaseSuccess, OnPurchaseFailed or
            // OnPurchaseCancelled closes it.
            GummyPanelManager.Instance.OpenPopup("Blocker Popup", null);
            PluginManager.iap.PurchaseProduct(characterIAPProducts[tempSelectedIndex]);
        }
        else
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + LanguageManager.Instance.GetTextValue("Message.StoreNoAvailable") + "\n" + LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Error, MessagePopupController.IconType.None, string.Empty);
        }
        // Cleared whether or not the store was available.
        PluginManager.productToBuy = eIAP.none;
    }

    public void BuySelectedItemWithVideo()
    {
        // internetAvailable is read as soon as IsConnected returns, so only a callback run inside
        // that call can set it to true; a callback run later has no effect on this choice.
        bool internetAvailable = false;
        PluginManager.Instance.IsConnected((connected) =>
        {
            internetAvailable = connected;
        });

        if (!internetAvailable)
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + LanguageManager.Instance.GetTextValue("Message.NoInternet") + "\n" + LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
        }
        else
        {
            if (PluginManager.ads != null && PluginManager.ads.IsFullscreenAdAvailable(eAdNetwork.SuperSonic))
            {
                // The reward comes back through OnVideoFinished, which OnOpened subscribes and
                // OnWillClosed unsubscribes.
                PluginManager.ads.ShowFullscreenAd("CustomizationItemReward");
            }
            else
            {
                GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + LanguageManager.Instance.GetTextValue("Message.CantFindAds") + "\n" + LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
            }
        }
    }

    /// <summary>
    /// Only the customization item reward grants the slot's item; rewards of other kinds are
    /// ignored here.
    /// </summary>
    void OnVideoFinished(eAdReward reward)
    {
        if (reward == eAdReward.customizationitem)
            BuySelectedItem(watchedVideoForIt: true);
    }

    /// <summary>
    /// A cancelled video grants nothing, so there is nothing to undo.
    /// </summary>
    void OnVideoCancelled()
    {
    }

    /// <summary>
    /// Takes off every item of the current model. The old cards are collected before equippedCards
    /// is replaced, so ColorCard no longer finds them equipped and paints them bought or plain.
    /// Save then writes null into all three slots, and RefreshShopButton hides both buy buttons.
    /// </summary>
    public void RemoveAllItems()
    {
        List<CharacterCard> cardsToColorize = new List<CharacterCard> ();

        foreach (KeyValuePair<int, CharacterCard> card in equippedCards)
        {
            cardsToColorize.Add (card.Value);
        }

        // Empty dictionary: every slot is now a missing key, which all readers treat as empty.
        equippedCards = new Dictionary<int, CharacterCard>();

        foreach (CharacterCard card in cardsToColorize)
        {
            ColorCard (card);
        }
        model.accessories.sprite = null;
        model.headwear.sprite = null;
        model.glasses.sprite = null;
        model.accessories.gameObject.SetActive (false);
        model.headwear.gameObject.SetActive (false);
        model.glasses.gameObject.SetActive (false);
        model.mouth.gameObject.SetActive (true);
        model.eyes.gameObject.SetActive (true);
        model.ResetDefaultSprites();
        Save();
        RefreshShopButton();
    }

    /// <summary>
    /// CharacterCard decides what equipping means.
    /// </summary>
    public void EquipSelectedItem()
    {
        selectedCard.EquipThisCard();
    }
    #region Buttons

    /// <summary>
    /// CheckSkin after switching reverts a previewed style the player does not own.
    /// </summary>
    public void ButtonShowHeadwearsCategory()
    {
        ButtonSelectedCategory(CategoryType.headwear);
        CheckSkin();

    }

    public void ButtonShowGlassesCategory()
    {
        ButtonSelectedCategory(CategoryType.glass);
        CheckSkin();

    }

    public void ButtonShowAccessoriesCategory()
    {
        ButtonSelectedCategory(CategoryType.accessory);
        CheckSkin();

    }

    /// <summary>
    /// Keeps a previewed style only if it is acquired; otherwise resets the preview to the saved
    /// style and refreshes the style panel, the rotator and its opacity.
    /// </summary>
    private void CheckSkin()
    {
        if (SaveManager.Instance.GetGraphicsCollection().characterStyles[tempSelectedIndex].styleAcquired)
        {
            SaveManager.Instance.GetPlayerData().selectedCharacterStyleIndex = tempSelectedIndex;
        }
        else
        {
            tempSelectedIndex = SaveManager.Instance.GetPlayerData().selectedCharacterStyleIndex;
            RefreshStylePanel();
            SpriteRotator.Instance.RefreshCharacterStyles(usePreview: true);
            RefreshRotatorColor();
        }
    }

    /// <summary>
    /// No CheckSkin here, so unowned styles can be previewed in this category.
    /// </summary>
    public void ButtonShowCharacterStylesCategory()
    {
        ButtonSelectedCategory(CategoryType.characterStyle);
        RefreshStylePanel();
    }
    /// <summary>
    /// Wraps forward: with two styles, index 1 goes to 0. The rotator shows the new style with
    /// usePreview false.
    /// </summary>
    public void ButtonNextStyle()
    {
        int index = tempSelectedIndex;
        if (index == SaveManager.Instance.GetGraphicsCollection().characterStyles.Count - 1)
        {
            index = 0;
        }
        else
        {
            index += 1;
        }
        tempSelectedIndex = index;
        RefreshStylePanel();
        SpriteRotator.Instance.RefreshCharacterStyles(usePreview: false);
        RefreshShopButton();
    }
    /// <summary>
    /// Wraps backward: index 0 goes to the last style, Count minus 1.
    /// </summary>
    public void ButtonPreviousStyle()
    {
        int index = tempSelectedIndex;
        if (index == 0)
        {
            index = SaveManager.Instance.GetGraphicsCollection().characterStyles.Count - 1;
        }
        else
        {
            index -= 1;
        }
        tempSelectedIndex = index;
        RefreshStylePanel();
        SpriteRotator.Instance.RefreshCharacterStyles(usePreview: false);
        RefreshShopButton();
    }

    /// <summary>
    /// Refreshes the buy button first, then shows the acquired or locked panel for the previewed
    /// style and its store price; index 0 maps to an empty price string.
    /// </summary>
    public void RefreshStylePanel()
    {
        int index = tempSelectedIndex;
        RefreshShopButton();
        DisableAllStylePanels();
        var style = SaveManager.Instance.GetGraphicsCollection().characterStyles[index];
        if (style.styleAcquired)
        {
            GetStylePanelWithIndex(index).stylePanelCompleted.gameObject.SetActive(true);
        }
        else
        {
            GetStylePanelWithIndex(index).stylePanel.gameObject.SetActive(true);
        }
        shopIAPText.text = characterIAPPrices[index];
    }

    /// <summary>
    /// The rotation image is fully opaque for an owned style and half transparent (alpha 0.5) for a
    /// preview.
    /// </summary>
    public void RefreshRotatorColor()
    {
        var style = SaveManager.Instance.GetGraphicsCollection().characterStyles[tempSelectedIndex];
        if(style.styleAcquired)
        {
            var graphicColor = characterRotationPanel.color;
            graphicColor.a = 1f;
            characterRotationPanel.color = graphicColor;
        }
        else
        {
            var graphicColor = characterRotationPanel.color;
            graphicColor.a = 0.5f;
            characterRotationPanel.color = graphicColor;
        }
    }

    /// <summary>
    /// Fills the style product list (index 0 is none, index 1 evilHeroes) and then, once a second
    /// until stopped, rewrites each product's price text and allCustomIAP from the store. Example:
    /// price "0.99" and currency "USD" give "0.99 USD". Missing products get a localized error
    /// text, and an unavailable store gets a not-available text.
    /// </summary>
    IEnumerator GetIAPPrice()
    {
        characterIAPProducts = new eIAP[]
        {
            eIAP.none,
            eIAP.evilHeroes
        };
        // Slot 0 is set to an empty string once and never rewritten, because the loop skips
        // eIAP.none.
        characterIAPPrices = new string[characterIAPProducts.Length];
        characterIAPPrices[0] = string.Empty;
        int index = 0;
        while (true)
        {
            foreach (eIAP prod in characterIAPProducts)
            {
                if (prod == eIAP.none)
                {
                    continue;
                }
                // Position in characterIAPProducts, equal to the style index: evilHeroes gives 1.
                index = Array.IndexOf(characterIAPProducts, prod);
                if (PluginManager.iap != null && PluginManager.iap.IsAvailable())
                {
                    iaps = PluginManager.iap.GetIAPProducts();
                    if (iaps.ContainsKey(prod))
                    {
                        characterIAPPrices[index] = iaps[prod].price + " " + iaps[prod].currency;
                    }
                    else
                    {
                        characterIAPPrices[index] = LanguageManager.Instance.GetTextValue("Text.IAPError");
                    }
                    // Rewritten on every non-none product of each pass, together with that
                    // product's price.
                    if (iaps.ContainsKey(eIAP.allCustoms))
                    {
                        allCustomIAP = iaps[eIAP.allCustoms].price + " " + iaps[eIAP.allCustoms].currency;
                    }
                    else
                    {
                        allCustomIAP = LanguageManager.Instance.GetTextValue("Text.IAPError");
                    }
                }
                else
                {
                    characterIAPPrices[index] = LanguageManager.Instance.GetTextValue("Text.IAPNotAvailable");
                    allCustomIAP = LanguageManager.Instance.GetTextValue("Text.IAPNotAvailable");
                }
            }
            // StartCoroutine runs this up to the first yield at once, so both arrays are filled
            // before OnOpened calls RefreshStylePanel.
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Deactivates every category, then activates the chosen one, passing the three empty scroll
    /// handlers. It refreshes the title, buy buttons and new labels, and hides the category's
    /// badge. Any scroll still running is stopped, its input blocker removed and that category's
    /// new items marked seen. Item categories then start a fresh scroll.
    /// </summary>
    public void ButtonSelectedCategory(CategoryType category)
    {
        foreach(CategoryType cat in Enum.GetValues(typeof(CategoryType)))
        {
            GetCategoryData(cat).Deactive(StartScrolling, Scrolling, EndScrolling);
        }
        GetCategoryData(category).Active(StartScrolling, Scrolling, EndScrolling);
        selectedCategory = category;
        // Key built from the enum name, e.g. glass gives
        // "GUI.CharacterCustomization.Category.glass".
        selectedCategoryName.text = LanguageManager.Instance.GetTextValue("GUI.CharacterCustomization.Category." + selectedCategory.ToString());
        RefreshShopButton();
        SetNewText(category);
        // Unity's object check is false for a missing or destroyed image, so categories without a
        // badge are skipped.
        if (GetCategoryData(category).notificationImage)
        {
            GetCategoryData(category).notificationImage.gameObject.SetActive(false);
        }
        if (scrollingCoroutine != null)
        {
            StopCoroutine(scrollingCoroutine);
            if (tempCGroup != null)
            {
                // Without this the scroll list would keep ignoring touches, because the added
                // CanvasGroup has blocksRaycasts off.
                Destroy(tempCGroup);
            }
            scrollingCoroutine = null;
            SeenNewItems(prevCategory);
        }
        // Styles have no scroll list of cards, so scrollingCoroutine stays null for them.
        if(category != CategoryType.characterStyle)
        scrollingCoroutine = StartCoroutine(ScrollToNewItem(category));
    }

    /// <summary>
    /// After 0.1 s, blocks touches on the category's scroll list and looks for a card of that layer
    /// that is both new and unlocked; the first match the enumeration of cards yields is used. With
    /// none found it clears its state and ends; otherwise it moves the list each frame until the
    /// card is near x = 0, then marks the category seen.
    /// </summary>
    IEnumerator ScrollToNewItem(CategoryType category)
    {
        // Stored before the first yield so ButtonSelectedCategory knows which category to mark
        // seen if it stops this run early.
        prevCategory = category;
        yield return new WaitForSeconds(.1f);
        ScrollRect scrRect = GetCategoryData(category).scrollRect;
        tempCGroup = scrRect.gameObject.AddComponent<CanvasGroup>();
        tempCGroup.blocksRaycasts = false;
        var layerToLookFor = CharacterGraphicsData.OverrideLayer.None;
        switch (category)
        {
            case CategoryType.headwear:
                layerToLookFor = CharacterGraphicsData.OverrideLayer.Headwear;
                break;
            case CategoryType.glass:
                layerToLookFor = CharacterGraphicsData.OverrideLayer.Glass;
                break;
            case CategoryType.accessory:
                layerToLookFor = CharacterGraphicsData.OverrideLayer.Accessory;
                break;
        }

        bool isThereANewItem = false;
        RectTransform scrollTo = null;
        RectTransform cardRT = null;
        foreach (KeyValuePair<string, CharacterCard> card in cards)
        {
            if (card.Value.graphicsData.layer == layerToLookFor && card.Value.graphicsData.isNewItem
                    && card.Value.graphicsData.itemUnlocked)
            {
                cardRT = card.Value.GetComponent<RectTransform>();
                scrollTo = cardRT;
                isThereANewItem = true;
                break;
            }
        }
        if (!isThereANewItem)
        {
            scrollingCoroutine = null;
            Destroy(tempCGroup);
            yield break;
        }
        // Stops once the card's world x is within 20 units of 0.
        while (Mathf.Abs(scrollTo.position.x) > 20)
        {
            // Step is max(dt*0.1*x*0.004, dt*0.05) with the card's sign. Example: dt 0.016 and x
            // 500 give 0.0032, above the floor 0.0008. For negative x the first term is negative,
            // so the step is always the floor, 0.0008, moved in the negative direction.
            scrRect.horizontalNormalizedPosition += Mathf.Clamp(Time.deltaTime * .1f * scrollTo.position.x * .004f, Time.deltaTime * .05f, Mathf.Infinity) * Mathf.Sign(cardRT.transform.position.x);
            yield return null;
        }
        Destroy(tempCGroup);
        SeenNewItems(category);
    }

    /// <summary>
    /// Shows or hides each unlocked item card's new label from its isNewItem flag; for
    /// characterStyle the list stays empty and nothing changes.
    /// </summary>
    public void SetNewText(CategoryType cat)
    {
        List<CharacterGraphicsData> targetData = new List<CharacterGraphicsData>();
        switch (cat)
        {
            case CategoryType.headwear:
                targetData = SaveManager.Instance.GetGraphicsCollection().characterHeadwears;
                break;
            case CategoryType.glass:
                targetData = SaveManager.Instance.GetGraphicsCollection().characterGlasses;
                break;
            case CategoryType.accessory:
                targetData = SaveManager.Instance.GetGraphicsCollection().characterAccessories;
                break;
        }
        
        foreach (CharacterGraphicsData graphicsData in targetData)
        {
            if (graphicsData.itemUnlocked)
            {
                cards[graphicsData.id].newText.gameObject.SetActive(graphicsData.isNewItem);
            }
        }
    }

    /// <summary>
    /// Clears isNewItem on unlocked items of the saved collection; card labels change only on the
    /// next SetNewText.
    /// </summary>
    public void SeenNewItems(CategoryType cat)
    {
        List<CharacterGraphicsData> targetData = new List<CharacterGraphicsData>();
        switch (cat)
        {
            case CategoryType.headwear:
                targetData = SaveManager.Instance.GetGraphicsCollection().characterHeadwears;
                break;
            case CategoryType.glass:
                targetData = SaveManager.Instance.GetGraphicsCollection().characterGlasses;
                break;
            case CategoryType.accessory:
                targetData = SaveManager.Instance.GetGraphicsCollection().characterAccessories;
                break;
        }
        
        foreach (CharacterGraphicsData graphicsData in targetData)
        {
            if (graphicsData.isNewItem && graphicsData.itemUnlocked)
            {
                graphicsData.isNewItem = false;
            }
        }
    }

    /// <summary>
    /// Style category: buy button only for an unowned previewed style, showing the store price.
    /// Item category: no card in the slot hides both buttons, a video-exclusive card shows the
    /// video button, any other card shows the buy button with its candy cost, and a bought card
    /// hides both.
    /// </summary>
    public void RefreshShopButton()
    {
        
        // equippedCards is null until the first Initialize builds it, which this check relies on
        // at the start of that call.
        if (equippedCards == null && selectedCategory != CategoryType.characterStyle)
        {
            shopButton.gameObject.SetActive(false);
            watchVideoButton.gameObject.SetActive(false);
        }
        else {
            if (selectedCategory == CategoryType.characterStyle)
            {
                shopButton.gameObject.SetActive(!SaveManager.Instance.GetGraphicsCollection().characterStyles[tempSelectedIndex].styleAcquired);
                watchVideoButton.gameObject.SetActive(false);
                shopIAPText.gameObject.SetActive(true);
                shopCostText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                shopIAPText.gameObject.SetActive(false);
                shopCostText.transform.parent.gameObject.SetActive(true);
                if (!equippedCards.ContainsKey((int)selectedCategory) || equippedCards[(int)selectedCategory] == null)
                {
                    shopButton.gameObject.SetActive(false);
                    watchVideoButton.gameObject.SetActive(false);
                }
                else
                {
                    if (!equippedCards[(int)selectedCategory].graphicsData.videoExclusiveItem)
                    {
                        shopButton.gameObject.SetActive(true);
                        shopCostText.text = equippedCards[(int)selectedCategory].graphicsData.cost.ToString();
                        watchVideoButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        shopButton.gameObject.SetActive(false);
                        watchVideoButton.gameObject.SetActive(true);
                    }
                }
                // Applied last so that a bought item hides whatever the checks above turned on.
                if (equippedCards.ContainsKey((int)selectedCategory) && equippedCards[(int)selectedCategory] != null && equippedCards[(int)selectedCategory].graphicsData.itemBought)
                {
                    shopButton.gameObject.SetActive(false);
                    watchVideoButton.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Reloads the current character first, which drops its unsaved previews, then switches to
    /// newIndex. Example: from 0 to 2, Load(0) runs before Load(2).
    /// </summary>
    public void ButtonNextCharacter(int newIndex)
    {
        Load(characterIndex);
        characterIndex = newIndex;
        Load(newIndex);
        RefreshShopButton();
    }
    #endregion

    /// <summary>
    /// Puts a card into its category's slot, or takes it off when the same item is already worn.
    /// differsFromSaved compares the id with characterIndex's saved item. Layers other than glass,
    /// headwear and accessory fall to headwear. An unsaved, unbought preview is drawn at alpha 0.6.
    /// </summary>
    public void SetItem(CharacterGraphicsData graphicsData, SpriteRenderer image, CharacterCard card, bool setByUser = false)
    {
        CategoryType cat = CategoryType.headwear;
        var differsFromSaved = true;
        switch (graphicsData.layer)
        {
            case CharacterGraphicsData.OverrideLayer.Glass:
                cat = CategoryType.glass;
                if (graphicsData.id == SaveManager.Instance.GetCharacterGraphicsData(characterIndex, CategoryType.glass).id)
                    differsFromSaved = false;
                break;
            case CharacterGraphicsData.OverrideLayer.Headwear:
                cat = CategoryType.headwear;
                if (graphicsData.id == SaveManager.Instance.GetCharacterGraphicsData(characterIndex, CategoryType.headwear).id)
                    differsFromSaved = false;
                break;
            case CharacterGraphicsData.OverrideLayer.Accessory:
                cat = CategoryType.accessory;
                if (graphicsData.id == SaveManager.Instance.GetCharacterGraphicsData(characterIndex, CategoryType.accessory).id)
                    differsFromSaved = false;
                break;
        }
        // Missing key: the slot was empty, so the card simply goes in.
        if (!equippedCards.ContainsKey((int)cat))
        {
            equippedCards.Add((int)cat, card);
            if (setByUser)
            {
                model.ChooseRandomEmotionWithRandomBody();
            }
        }
        else if (equippedCards[(int)cat] != null)
        {
            // A different item is worn: the new card takes the slot and the old one is deactivated
            // and recolored after leaving equippedCards, so it is no longer painted as selected.
            if (equippedCards[(int)cat].graphicsData.id != graphicsData.id)
            {
                var cardToColorize = equippedCards[(int)cat];
                equippedCards[(int)cat] = card;
                cardToColorize.DeactiveCard ();
                ColorCard (cardToColorize);
                if (setByUser)
                {
                    model.ChooseRandomEmotionWithRandomBody();
                }
            }
            else
            {
                // Same item again acts as a toggle: the slot becomes null, and the renderer is
                // hidden below.
                model.ResetDefaultSprites();
                equippedCards[(int)cat].DeactiveCard();
                equippedCards[(int)cat] = null;
            }
        }
        else
        {
            equippedCards[(int)cat] = card;
            if (setByUser)
            {
                model.ChooseRandomEmotionWithRandomBody();
            }
        }
        // Example: trying an unbought hat that is not saved gives alpha 0.6; a saved or bought one
        // gives 1.
        if (differsFromSaved && !graphicsData.itemBought)
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0.6f);
        else
            image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
        image.sprite = graphicsData.sprite;
        // Checked after the switch above, so a toggled-off item hides its renderer even though the
        // sprite was just set.
        image.gameObject.SetActive(equippedCards[(int)cat] != null);
        // Then NewItem updates eyes and mouth from the slots, and Refresh hides renderers left
        // without a sprite.
        ColorCard (card);
        NewItem ();
        Refresh();
    }

    /// <summary>
    /// Precedence is equipped, then bought, then plain white. With alsoSetActualColor the selection
    /// image takes the color and is hidden when white. A null card, as in an empty slot, is
    /// ignored.
    /// </summary>
    public void ColorCard (CharacterCard card, bool alsoSetActualColor = true)
    {
        if (card == null)
        {
            return;
        }
        if (equippedCards.ContainsValue (card))
        {
            card.defaultColor = cardSelectedColor;
        } 
        else if (card.graphicsData.itemBought)
        {
            card.defaultColor = cardBoughtColor;
        } 
        else 
        {
            card.defaultColor = Color.white;
        }

        if (alsoSetActualColor)
        {
            card.selectedImage.color = card.defaultColor;
            card.selectedImage.gameObject.SetActive(card.defaultColor != Color.white);
        }
    }

    /// <summary>
    /// Depth offset from the layer's enum value: a value of 2 gives -0.02.
    /// </summary>
    public static float GetZByLayer(CharacterGraphicsData.OverrideLayer layer)
    {
        return 0.01f * (int)layer * -1;
    }

    /// <summary>
    /// Builds the categories dictionary from categoryDataList on first call; an unknown type makes
    /// the indexer throw.
    /// </summary>
    public Category GetCategoryData(CategoryType type)
    {
        if (categories == null)
        {
            categories = new Dictionary<CategoryType, Category>();
            foreach(CategoryReference cr in categoryDataList)
            {
                categories.Add(cr.type, cr.category);
            }
        }
        return categories[type];
    }

    /// <summary>
    /// Hides the eyes if any worn item in the three slots has isDisableEyes, and the mouth
    /// likewise, on the SpriteRotator model for characterIndex.
    /// </summary>
    private void NewItem()
    {
        var disableEyes = IsDisableEyes(CategoryType.accessory) || IsDisableEyes(CategoryType.glass) || IsDisableEyes(CategoryType.headwear);
        var disableMouth = IsDisableMouth(CategoryType.accessory) || IsDisableMouth(CategoryType.glass) || IsDisableMouth(CategoryType.headwear);
        SpriteRotator.Instance.GetModellByIndex(characterIndex).eyes.gameObject.SetActive(!disableEyes);
        SpriteRotator.Instance.GetModellByIndex(characterIndex).mouth.gameObject.SetActive(!disableMouth);
    }

    /// <summary>
    /// A missing key or null slot counts as not hiding anything.
    /// </summary>
    private bool IsDisableEyes(CategoryType type)
    {
        if (!equippedCards.ContainsKey((int)type))
        {
            return false;
        }
        if (equippedCards[(int)type] == null)
        {
            return false;
        }
        return equippedCards[(int)type].graphicsData.isDisableEyes;
    }

    private bool IsDisableMouth(CategoryType type)
    {
        if (!equippedCards.ContainsKey((int)type))
        {
            return false;
        }
        if (equippedCards[(int)type] == null)
        {
            return false;
        }
        return equippedCards[(int)type].graphicsData.isDisableMouth;
    }

    /// <summary>
    /// Empty handlers handed to Category.Active and Deactive by ButtonSelectedCategory.
    /// </summary>
    private void StartScrolling(int index)
    {
    }
    private void Scrolling(int index)
    {
    }
    private void EndScrolling(int index)
    {
    }

    protected internal override void OnOpened(Dictionary<object, object> messages = null)
    {
        // Paired with the removals in OnWillClosed so rewards are only handled while the panel is
        // open.
        PluginManager.ads.OnVideoFinished += OnVideoFinished;
        PluginManager.ads.OnVideoCancelled += OnVideoCancelled;
        base.OnOpened(messages);
        // Opening with ShouldReturnToMap pushes the menu and map into history and makes BackButton
        // go to the map, from which Back leads on to the menu.
        shouldReturnToMap = messages != null && messages.ContainsKey("ShouldReturnToMap");
        if (shouldReturnToMap)
        {
            GummyPanelManager.Instance.AddPanelHistory("Main Menu panel");
            GummyPanelManager.Instance.AddPanelHistory("New Map Panel");
        }
        Initialize();
        // Started by name because StopCoroutine with a string only stops coroutines started that
        // way, as OnWillClosed does.
        StartCoroutine("CandyCheck");
        StartCoroutine("GetIAPPrice");
        totalDiamonds.text = "" + SaveManager.Instance.GetPlayerData().totalDiamondPickedUp;
        totalDiamonds.transform.parent.GetComponentInChildren<MapDiamond>().Initialize(true, SaveManager.Instance.GetPlayerData().totalDiamondPickedUp > 0);

        // A one-time flag that opens on the style category previewing style 1, and is cleared so
        // the next opening behaves normally.
        if (PluginManager.showEvilHeroes)
        {
            PluginManager.showEvilHeroes = false;
            // Runs after Initialize, whose InitializeRefresh has already selected headwear up to
            // its first yield, so this selection wins.
            ButtonSelectedCategory(CategoryType.characterStyle);
            // Set after the category switch, so the buy button is refreshed for style 1 by
            // RefreshStylePanel below.
            tempSelectedIndex = 1;
        }
        else
        {
            tempSelectedIndex = SaveManager.Instance.GetPlayerData().selectedCharacterStyleIndex;
        }
        SpriteRotator.Instance.ReRollCharacterAnimations();
        RefreshStylePanel();
        SpriteRotator.Instance.RefreshCharacterStyles(usePreview: true);
        RefreshRotatorColor();
    }

    /// <summary>
    /// Resets the grid's anchoredPosition to (-6.2, 0) every frame until the coroutine is stopped.
    /// </summary>
    IEnumerator KeepGridTogether(RectTransform grid)
    {
        while (true)
        {
            grid.anchoredPosition = new Vector2(-6.2f, 0f);
            yield return null;
        }
    }

    /// <summary>
    /// First call: three null slots, a copy of the saved collection sorted with CustomItemComparer,
    /// cards built per category, then InitializeRefresh. Later calls only reinitialize the
    /// SpriteRotator and each card from its saved data by id.
    /// </summary>
    private void Initialize()
    {
        // Called before the initialized check; on the first opening equippedCards is still null
        // and both buy buttons are hidden.
        RefreshShopButton();
        if (initialized)
        {
            SpriteRotator.Instance.ReInitializeFromSave();
            foreach (KeyValuePair<string, CharacterCard> card in cards)
            {
                card.Value.Initialize(SaveManager.Instance.GetSavedCharacterGraphicsDataWithID(card.Value.graphicsData.id));
            }
            return;
        }
        initialized = true;
        characterIndex = 0;
        equippedCards = new Dictionary<int, CharacterCard>();
        cards = new Dictionary<string, CharacterCard>();
        for (int i = 0; i < 3; i++)
        {
            equippedCards.Add(i, null);
        }
        CharacterConfigDatabase.CharacterGraphicsCollection sortedCollection = CharacterConfigDatabase.CharacterGraphicsCollection.Copy(SaveManager.Instance.GetGraphicsCollection());
        sortedCollection.characterAccessories.Sort(CharacterConfigDatabase.CustomItemComparer);
        sortedCollection.characterGlasses.Sort(CharacterConfigDatabase.CustomItemComparer);
        sortedCollection.characterHeadwears.Sort(CharacterConfigDatabase.CustomItemComparer);

        InitializeCards(sortedCollection.characterHeadwears, cards, GetCategoryData(CategoryType.headwear).sampleCharacterCard, GetCategoryData(CategoryType.headwear).scrollRect, CategoryType.headwear);
        InitializeCards(sortedCollection.characterGlasses, cards, GetCategoryData(CategoryType.glass).sampleCharacterCard, GetCategoryData(CategoryType.glass).scrollRect, CategoryType.glass);
        InitializeCards(sortedCollection.characterAccessories, cards, GetCategoryData(CategoryType.accessory).sampleCharacterCard, GetCategoryData(CategoryType.accessory).scrollRect, CategoryType.accessory);
        StartCoroutine(InitializeRefresh());
    }

    /// <summary>
    /// Redraws the candy count every 0.5 s so changes made elsewhere show while the panel is open.
    /// </summary>
    IEnumerator CandyCheck()
    {
        while (true)
        {
            totalCandy.text = SaveManager.Instance.GetPlayerData().totalCandies.ToString();
            yield return new WaitForSeconds(.5f);
        }
    }

    /// <summary>
    /// Clones the hidden template card once per item under the template's parent and links it to
    /// this controller. Every GuiButton on the clone is marked as dynamically created, and the eyes
    /// are hidden for items with isDisableEyes. The clone is registered in cards by id and in the
    /// category's initializedCards.
    /// </summary>
    void InitializeCards<T1, T2>(List<T2> graphics, Dictionary<string, T1> cardDict, T1 sampleCard, ScrollRect scrollRect, CategoryType cat) where T1 : CharacterCard where T2 : CharacterGraphicsData
    {
        scrollRect.gameObject.SetActive(true);
        sampleCard.gameObject.SetActive(false);
        foreach (T2 characterData in graphics)
        {
            T1 card = Instantiate(sampleCard);
            // worldPositionStays false keeps the template's local layout values.
            card.transform.SetParent(sampleCard.transform.parent, false);
            card.gameObject.SetActive(true);
            card.controller = this;
            card.Initialize(characterData);
            card.GetComponent<GuiButton>().InitDinamicCreated(true);
            GuiButton[] guiButtons = card.GetComponentsInChildren<GuiButton>();
            for (int i = 0; i < guiButtons.Length; i++)
            {
                guiButtons[i].InitDinamicCreated(true);
            }
            card.eyes.gameObject.SetActive(!characterData.isDisableEyes);
            cardDict.Add(card.graphicsData.id, card);
            GetCategoryData(cat).initializedCards.Add(card);
        }
    }

    /// <summary>
    /// Selects headwear at once, waits one frame, then loads the saved items and hides empty
    /// renderers.
    /// </summary>
    IEnumerator InitializeRefresh()
    {
        RefreshCategoryNotificationSigns();
        ButtonSelectedCategory(CategoryType.headwear);
        yield return null;
        Load(characterIndex);
        Refresh();
    }

    private void Refresh()
    {
        RefreshCharacterImages();
    }

    private void RefreshCharacterImages()
    {
        if (model.accessories.sprite == null)
        {
            model.accessories.gameObject.SetActive(false);
        }
        if (model.headwear.sprite == null)
        {
            model.headwear.gameObject.SetActive(false);
        }
        if (model.glasses.sprite == null)
        {
            model.glasses.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Style category has no badge, so only the three item categories are refreshed.
    /// </summary>
    public void RefreshCategoryNotificationSigns()
    {
        RefreshCategoryNotificationSign(CategoryType.accessory);
        RefreshCategoryNotificationSign(CategoryType.glass);
        RefreshCategoryNotificationSign(CategoryType.headwear);
    }

    /// <summary>
    /// Shows a category's badge when it holds at least one unlocked new item and is not the
    /// selected category.
    /// </summary>
    public void RefreshCategoryNotificationSign(CategoryType cat)
    {
        var itemFound = false;
        List<CharacterGraphicsData> targetData = new List<CharacterGraphicsData>();
        switch (cat)
        {
            case CategoryType.headwear:
                targetData = SaveManager.Instance.GetGraphicsCollection().characterHeadwears;
                break;
            case CategoryType.glass:
                targetData = SaveManager.Instance.GetGraphicsCollection().characterGlasses;
                break;
            case CategoryType.accessory:
                targetData = SaveManager.Instance.GetGraphicsCollection().characterAccessories;
                break;
        }
        foreach (CharacterGraphicsData graphicsData in targetData)
        {
            if (graphicsData.isNewItem && graphicsData.itemUnlocked)
            {
                itemFound = true;
                break;
            }
        }
        GetCategoryData(cat).notificationImage.gameObject.SetActive(itemFound && cat != selectedCategory);
    }

    /// <summary>
    /// Writes a copy of the slot's graphics data for characterIndex, or null when the slot is
    /// missing or empty; characterStyle matches no case and writes nothing.
    /// </summary>
    public void Save(CategoryType categoryToSave)
    {
        CharacterCard card = null;
        switch (categoryToSave)
        {
            case CategoryType.headwear:
                CharacterGraphicsData headwear = null;
                // The slots are keyed by the CategoryType values, as elsewhere. An empty slot saves
                // null.
                if (equippedCards.TryGetValue((int)CategoryType.headwear, out card))
                {
                    if (card != null)
                        headwear = equippedCards[(int)CategoryType.headwear].graphicsData.Copy();
                }
                SaveManager.Instance.SetCharacterItem(characterIndex, headwear, CategoryType.headwear);
                break;
            case CategoryType.glass:
                CharacterGraphicsData glass = null;
                if (equippedCards.TryGetValue((int)CategoryType.glass, out card))
                {
                    if (card != null)
                        glass = equippedCards[(int)CategoryType.glass].graphicsData.Copy();
                }
                SaveManager.Instance.SetCharacterItem(characterIndex, glass, CategoryType.glass);
                break;
            case CategoryType.accessory:
                CharacterGraphicsData accessory = null;
                if (equippedCards.TryGetValue((int)CategoryType.accessory, out card))
                {
                    if (card != null)
                        accessory = equippedCards[(int)CategoryType.accessory].graphicsData.Copy();
                }
                SaveManager.Instance.SetCharacterItem(characterIndex, accessory, CategoryType.accessory);
                break;
        }

    }
    /// <summary>
    /// Saves all three item slots of characterIndex.
    /// </summary>
    public void Save()
    {
        Save(CategoryType.accessory);
        Save(CategoryType.headwear);
        Save(CategoryType.glass);
       
    }

    /// <summary>
    /// Switches model to SpriteRotator's model for index, clears its three item sprites and equips
    /// each saved item through SetItem. The old cards are recolored after equippedCards is emptied,
    /// and the new ones after loading. Saved ids with no card, or whose data has no sprite, leave
    /// that slot missing.
    /// </summary>
    private void Load(int index)
    {
        List<CharacterCard> cardsToColorize = new List<CharacterCard>();

        foreach (KeyValuePair<int, CharacterCard> oldCard in equippedCards)
        {
            cardsToColorize.Add(oldCard.Value);
        }

        equippedCards = new Dictionary<int, CharacterCard>();

        foreach (CharacterCard oldCard in cardsToColorize)
        {
            ColorCard(oldCard);
        }
        // model is reassigned here, so BuySelectedItem, RemoveAllItems and RefreshCharacterImages
        // act on the last loaded character.
        model = SpriteRotator.Instance.GetModellByIndex(index);
        model.accessories.gameObject.SetActive(true);
        model.headwear.gameObject.SetActive(true);
        model.glasses.gameObject.SetActive(true);
        model.eyes.gameObject.SetActive(true);
        model.mouth.gameObject.SetActive(true);
        model.accessories.sprite = null;
        model.headwear.sprite = null;
        model.glasses.sprite = null;
        string accessoryId = string.Empty;
        string glassesId = string.Empty;
        string headwearId = string.Empty;

        CharacterGraphicsData targetData = null;
        if ((targetData = SaveManager.Instance.GetCharacterGraphicsData(index, CategoryType.accessory)) != null)
            accessoryId = targetData.id;
        if ((targetData = SaveManager.Instance.GetCharacterGraphicsData(index, CategoryType.glass)) != null)
            glassesId = targetData.id;
        if ((targetData = SaveManager.Instance.GetCharacterGraphicsData(index, CategoryType.headwear)) != null)
            headwearId = targetData.id;

        CharacterCard card = null;
        if (cards.TryGetValue(accessoryId, out card))
        {
            var data = card.graphicsData;
            if (data.sprite != null)
                SetItem(data, model.accessories, card);
        }
        if (cards.TryGetValue(glassesId, out card))
        {
            var data = card.graphicsData;
            if (data.sprite != null)
                SetItem(data, model.glasses, card);
        }
        if (cards.TryGetValue(headwearId, out card))
        {
            var data = card.graphicsData;
            if (data.sprite != null)
                SetItem(data, model.headwear, card);
        }

        foreach (KeyValuePair<int, CharacterCard> equipped in equippedCards)
        {
            ColorCard(equipped.Value);
        }
        // Counts include null slots. Example: the first Load after Initialize has 3 old entries;
        // with one saved item, 3 > 1 and default sprites are reset.
        if (cardsToColorize.Count > equippedCards.Count)
        {
            model.ResetDefaultSprites();
        }
    }

    /// <summary>
    /// Unsubscribes ads, keeps or reverts the previewed style and saves. Load(characterIndex) then
    /// redraws the model from the save, dropping unsaved previews, and the two named coroutines are
    /// stopped.
    /// </summary>
    protected internal override void OnWillClosed(string id)
    {
        PluginManager.ads.OnVideoFinished -= OnVideoFinished;
        PluginManager.ads.OnVideoCancelled -= OnVideoCancelled;
        if (SaveManager.Instance.GetGraphicsCollection().characterStyles[tempSelectedIndex].styleAcquired)
        {
            SaveManager.Instance.GetPlayerData().selectedCharacterStyleIndex = tempSelectedIndex;
        }
        else
        {
            tempSelectedIndex = SaveManager.Instance.GetPlayerData().selectedCharacterStyleIndex;
            RefreshStylePanel();
            SpriteRotator.Instance.RefreshCharacterStyles(usePreview: true);
        }
        SaveManager.Instance.Save();
        SpriteRotator.Instance.RefreshCharacterStyles(usePreview: true);
        RefreshRotatorColor();
        Load(characterIndex);
        RefreshShopButton();
        StopCoroutine("CandyCheck");
        StopCoroutine("GetIAPPrice");
        base.OnWillClosed(id);
    }

    protected override IEnumerator CloseThis()
    {
        return base.CloseThis();
    }

    /// <summary>
    /// Same store flow as BuyCharacterStyle, for the product that unlocks every customization item,
    /// after closing the top popup.
    /// </summary>
    public void BuyCustomizationUnlock()
    {
        GummyPanelManager.Instance.CloseTopPopup();
        Logger.Log("product: " + eIAP.allCustoms);
        if (PluginManager.iap.IsAvailable())
        {
            PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
            PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
            PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;
            GummyPanelManager.Instance.OpenPopup("Blocker Popup", null);
            PluginManager.iap.PurchaseProduct(eIAP.allCustoms);
        }
        else
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + LanguageManager.Instance.GetTextValue("Message.StoreNoAvailable") + "\n" + LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Error, MessagePopupController.IconType.None, string.Empty);
        }
        PluginManager.productToBuy = eIAP.none;
    }

    /// <summary>
    /// Detaches all three handlers first. allCustoms only sets unlockedAllCustomizationItems and
    /// refreshes badges and new flags here. evilHeroes marks the style at tempSelectedIndex
    /// acquired, so it relies on the preview index still pointing at the bought style. The save is
    /// written and the blocker closed for every product.
    /// </summary>
    private void OnPurchaseSuccess(eIAP id)
    {
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
        switch (id)
        {
            case eIAP.allCustoms:
                SaveManager.Instance.GetPlayerData().unlockedAllCustomizationItems = true;
                RefreshCategoryNotificationSigns();
                SeenNewItems(Instance.selectedCategory);
                break;
            case eIAP.evilHeroes:
                var style = SaveManager.Instance.GetGraphicsCollection().characterStyles[tempSelectedIndex];
                style.styleAcquired = true;
                RefreshStylePanel();
                RefreshRotatorColor();
                break;
            default:
                Logger.LogWarning("GoogleIAB unknown iap item: " + id);
                break;
        }
        SaveManager.Instance.Save();
        GummyPanelManager.Instance.ClosePopup("Blocker Popup");
    }

    private void OnPurchaseFailed(eIAP item, string error = "")
    {
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
        GummyPanelManager.Instance.ClosePopup("Blocker Popup");
        // Keeps the text before the first '(': "Item unavailable (code 5)" shows "Item unavailable
        // ". Without '(' the whole text is shown, and the default empty error shows only the
        // title.
        int detailsStart = error.IndexOf('(');
        string shortError = detailsStart >= 0 ? error.Substring(0, detailsStart) : error;
        GummyPanelManager.Instance.OpenMessagePopup("<size=140><color=#ff0000ff>" + LanguageManager.Instance.GetTextValue("Message.PurchaseFailed") + "\n" + shortError + "</color></size>", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
    }

    /// <summary>
    /// Same cleanup as a failure, with a cancellation message.
    /// </summary>
    private void OnPurchaseCancelled(eIAP item)
    {
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
        GummyPanelManager.Instance.ClosePopup("Blocker Popup");
        GummyPanelManager.Instance.OpenMessagePopup("<size=140><color=#ff0000ff>" + LanguageManager.Instance.GetTextValue("Message.PurchaseCancelled") + "</color></size>", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
    }

    /// <summary>
    /// Sets every accessory, headwear and glasses item unlocked and bought in the saved collection.
    /// When a panel exists, the rotator and each card are reinitialized from the save to show the
    /// change.
    /// </summary>
    public static void UnlockAllCustomizationItems()
    {
        List<CharacterGraphicsData> accessories = SaveManager.Instance.GetGraphicsCollection().characterAccessories;
        List<CharacterGraphicsData> headwears = SaveManager.Instance.GetGraphicsCollection().characterHeadwears;
        List<CharacterGraphicsData> glasses = SaveManager.Instance.GetGraphicsCollection().characterGlasses;
        UnlockAllItems(accessories);
        UnlockAllItems(headwears);
        UnlockAllItems(glasses);
        
        if (Instance != null)
        {
            SpriteRotator.Instance.ReInitializeFromSave();
            foreach (KeyValuePair<string, CharacterCard> card in Instance.cards)
            {
                card.Value.Initialize(SaveManager.Instance.GetSavedCharacterGraphicsDataWithID(card.Value.graphicsData.id));
            }
        }
    }

    /// <summary>
    /// Each item counts toward the achievement counters, including items that were already
    /// unlocked.
    /// </summary>
    static void UnlockAllItems(List<CharacterGraphicsData> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].itemUnlocked = true;
            items[i].itemBought = true;
            CustomizationAchi();
        }
    }

    /// <summary>
    /// Both counters grow by one per call; the equality checks fire exactly when the total counter
    /// reaches 10, 110 or 113, each reporting its achievement once per crossing.
    /// </summary>
    static void CustomizationAchi()
    {
        SaveManager.Instance.GetPlayerData().totalCustomizationItemsUnlocked++;
        SaveManager.Instance.GetPlayerData().achievementCustomizationItemsUnlocked++;
        if (SaveManager.Instance.GetPlayerData().totalCustomizationItemsUnlocked == 10)
        {
            PluginManager.social.ReportAchievement(eAchievement.customizationten, 10f);
        }
        if (SaveManager.Instance.GetPlayerData().totalCustomizationItemsUnlocked == 110)
        {
            PluginManager.social.ReportAchievement(eAchievement.customization110, 110f);
        }
        if (SaveManager.Instance.GetPlayerData().totalCustomizationItemsUnlocked == 113)
        {
            PluginManager.social.ReportAchievement(eAchievement.customizationall, 113f);
        }
    }
}
