/*
 * Runs the pre-run boost panel, where the player toggles four boosts before a run and sees a
 * running candy total for the boosts that must be paid for in candy. Each toggle also flips the
 * matching flag in CharacterHandler's boostData. A boost with owned stock above zero is toggled
 * without adding to the total, and the doubler is also free while introducedBoosts is false. Check
 * redraws labels, sprites and colours every frame from the toggle flags and stock. When the game
 * starts, GameStarting spends stock, deducts the total from saved candies, updates achievement
 * counters and destroys the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class BoostPopUpController : MonoBehaviour
{
    public GameObject   lockedMagnet;
    public GameObject   lockedDoubler;
    public Button       helmetButton;
    public Button       candyMagnetButton;
    public Button       trebleJumpButton;
    public Button       doublingOfCharacterButton;
    public Text         helmetText;
    public Text         candyMagnetText;
    public Text         tripleJumpText;
    public Text         charDoubleText;
    public Text         helmetCostText;
    public Text         candyMagnetCostText;
    public Text         tripleJumpCostText;
    public Text         charDoubleCostText;
    public Color        greyColor;
    public Color        whiteColor;
    public Color        greenColor;
    public Color        goldColor;
    public Text         helmetIAPText;
    public Text         magnetIAPText;
    public Text         tripleIAPText;
    public Text         doubleIAPText;
    /// <summary>
    /// Candy owed for boosts that are on and have no stock. Only CalculateCost changes it, and it
    /// does so through the property so the label stays in step.
    /// </summary>
    private int         currentBoostTotalCost;

    public int CurrentBoostTotalCost
    {
        get { return currentBoostTotalCost; }
        // Every assignment rewrites totalCostBoostText, so that reference must be set before the
        // first toggle.
        set
        {
            currentBoostTotalCost = value;
            totalCostBoostText.text = currentBoostTotalCost.ToString();
        }
    }

    /// <summary>
    /// The on/off state of each boost. The button handlers flip the matching boostData flag instead
    /// of assigning it, so the two only agree if they start equal.
    /// </summary>
    private bool        helmet;
    private bool        candyMagnet;
    private bool        trebleJump;
    private bool        doublingOfCharacter;
    /// <summary>
    /// Check indexes this array as 0/1 for off/on when a boost is paid in candy and 2/3 for off/on
    /// when stock is owned, so it needs at least four sprites.
    /// </summary>
    public Sprite[]     panels;
    /// <summary>
    /// Cached once in Initialize for the affordability checks and the cost labels, while
    /// CalculateCost reads ConfigDatabase directly.
    /// </summary>
    private int         helmetCost;
    private int         candyMagnetCost;
    private int         charDoubleCost;
    private int         tripleJumpCost;
    public Text         totalCostBoostText;
    /// <summary>
    /// Starts true in Initialize, matching the hidden pivot (1,1) set there. TogglePanel flips it.
    /// </summary>
    private bool        currentlyHidden;
    public Image        arrow;

    private void OnEnable()
    {
        GameStateController.Instance.OnGameStarting += GameStarting;
    }

    /// <summary>
    /// The `enabled = false` in GameStarting triggers this, so the start handler is removed before
    /// the object is destroyed.
    /// </summary>
    private void OnDisable()
    {
        GameStateController.Instance.OnGameStarting -= GameStarting;
    }
    /// <summary>
    /// Runs once, from the start event or from the Update poll as soon as characters exist: it
    /// switches this panel off before the Destroy at the end, so the poll does not charge again in
    /// the same frame.
    /// </summary>
    private void GameStarting()
    {
        // Setting this before the deductions means the doubler is treated as introduced from the
        // next panel on; this panel's doubler stays free.
        bool freeDoubler = !SaveManager.Instance.GetPlayerData().introducedBoosts;
        if(freeDoubler)
            SaveManager.Instance.GetPlayerData().introducedBoosts = true;
        // The pay sound plays whenever any boost is on, even if stock or the free doubler leaves
        // the candy total at zero.
        if (helmet || candyMagnet || trebleJump || doublingOfCharacter)
            SoundManager.Instance.CreateOneShot(AudioConfigDatabase.Instance.boostPaySoundEffect);

        // Owned stock is spent instead of candy; a boost toggled while stock was above zero never
        // added to CurrentBoostTotalCost, so it is not charged twice. The free doubler spends none.
        if (helmet && SaveManager.Instance.GetPlayerData().helmetIAP > 0)
            SaveManager.Instance.GetPlayerData().helmetIAP--;
        if (candyMagnet && SaveManager.Instance.GetPlayerData().candyMagnetsIAP > 0)
            SaveManager.Instance.GetPlayerData().candyMagnetsIAP--;
        if (trebleJump && SaveManager.Instance.GetPlayerData().tripleJumpsIAP > 0)
            SaveManager.Instance.GetPlayerData().tripleJumpsIAP--;
        if (doublingOfCharacter && SaveManager.Instance.GetPlayerData().twinsIAP > 0 && !freeDoubler)
            SaveManager.Instance.GetPlayerData().twinsIAP--;

        
        // For example, with 500 candies and a helmet of 100 plus a magnet of 50 both paid in
        // candy, the total is 150 and 350 remains. With nothing toggled the total is 0 and the
        // balance is unchanged.
        SaveManager.Instance.GetPlayerData().totalCandies -= CurrentBoostTotalCost;
        // The character's coin count and the candy-change event are refreshed from the saved
        // balance so that other listeners see the new value.
        CharacterHandler.Instance.Coins = SaveManager.Instance.GetPlayerData().totalCandies;
        GameStateController.Instance.OnCandyChange(CharacterHandler.Instance.Coins);
        AchievementManager.candyUsed += CurrentBoostTotalCost;
        AchievementManager.IncrementalAchievements(4);
        // All four boosts have to be on at the start.
        if (helmet && candyMagnet && trebleJump && doublingOfCharacter)
            AchievementManager.ReportAchievement(eAchievement.all4boost);
        // boosts counts every toggle on this panel, including turning a boost off. boost10 counts
        // consecutive starts that had at least one toggle and drops to 0 after a start with none.
        // It reports only on the tenth start in a row.
        if (AchievementManager.boosts > 0)
            AchievementManager.boost10++;
        else AchievementManager.boost10 = 0;
        if (AchievementManager.boost10 == 10)
            AchievementManager.ReportAchievement(eAchievement.boost10times);
        // This is reset so the next panel counts its toggles from zero.
        AchievementManager.boosts = 0;
        enabled = false;
        Destroy(gameObject);
    }

    /// <summary>
    /// Refuses only when turning the helmet on with no stock and not enough candy left after the
    /// boosts already chosen. For example, with 300 candies, a total of 200 and a helmet cost of
    /// 150, 100 is below 150, so the message shows. Turning a boost off is never refused.
    /// </summary>
    public void HelmetButton()
    {
        if (SaveManager.Instance.GetPlayerData().totalCandies - CurrentBoostTotalCost < helmetCost && !helmet && SaveManager.Instance.GetPlayerData().helmetIAP <= 0)
        {
            ShowMessage(1);
            return;
        }
        // CalculateCost needs the state before the flip, so it must run before the toggle below.
        // With stock owned, no cost is added.
        if(SaveManager.Instance.GetPlayerData().helmetIAP <= 0)
            CalculateCost(BoostTypes.Helmet, helmet);
        helmet = !helmet;
        CharacterHandler.Instance.boostData.helmetActivated = !CharacterHandler.Instance.boostData.helmetActivated;
        AchievementManager.boosts++;
    }

    /// <summary>
    /// Follows the same rules as HelmetButton, using the magnet's stock and cost.
    /// </summary>
    public void CandyMagnetButton()
    {
        if (SaveManager.Instance.GetPlayerData().totalCandies - CurrentBoostTotalCost < candyMagnetCost && !candyMagnet && SaveManager.Instance.GetPlayerData().candyMagnetsIAP <= 0)
        {
            ShowMessage(2);
            return;
        }
        if (SaveManager.Instance.GetPlayerData().candyMagnetsIAP <= 0)
            CalculateCost(BoostTypes.CandyMagnet, candyMagnet);
        candyMagnet = !candyMagnet;
        CharacterHandler.Instance.boostData.magnetActiavetd = !CharacterHandler.Instance.boostData.magnetActiavetd;
        AchievementManager.boosts++;
    }

    /// <summary>
    /// Follows the same rules as HelmetButton, using the triple-jump stock and cost.
    /// </summary>
    public void TrebleJumpButton()
    {
        if (SaveManager.Instance.GetPlayerData().totalCandies - CurrentBoostTotalCost < tripleJumpCost && !trebleJump && SaveManager.Instance.GetPlayerData().tripleJumpsIAP <= 0)
        {
            ShowMessage(3);
            return;
        }
        if (SaveManager.Instance.GetPlayerData().tripleJumpsIAP <= 0)
            CalculateCost(BoostTypes.TripleJump, trebleJump);
        trebleJump = !trebleJump;
        CharacterHandler.Instance.boostData.tripleJumpActivated = !CharacterHandler.Instance.boostData.tripleJumpActivated;
        AchievementManager.boosts++;
    }

    /// <summary>
    /// While introducedBoosts is false, the doubler is neither refused nor charged. This matches
    /// the free doubler that GameStarting does not bill.
    /// </summary>
    public void DoublingOfCharacterButton()
    {
        if (SaveManager.Instance.GetPlayerData().totalCandies - CurrentBoostTotalCost < charDoubleCost && !doublingOfCharacter && SaveManager.Instance.GetPlayerData().twinsIAP <= 0 && SaveManager.Instance.GetPlayerData().introducedBoosts)
        {
            ShowMessage(4);
            return;
        }
        if (SaveManager.Instance.GetPlayerData().twinsIAP <= 0 && SaveManager.Instance.GetPlayerData().introducedBoosts)
            CalculateCost(BoostTypes.DoubleChars, doublingOfCharacter);
        doublingOfCharacter = !doublingOfCharacter;
        CharacterHandler.Instance.boostData.charDoublerActivated = !CharacterHandler.Instance.boostData.charDoublerActivated;
        AchievementManager.boosts++;
    }

    /// <summary>
    /// switchCase picks the localized boost name: 1 for helmet, 2 for magnet, 3 for triple jump and
    /// 4 for the duplicator, as passed by the button handlers. Any other value leaves the name
    /// empty.
    /// </summary>
    private void ShowMessage(int switchCase)
    {
        string message = string.Empty;
        switch (switchCase)
        {
            case 1:
                message = LanguageManager.Instance.GetTextValue("Ingame.BoostPanel.helmet");
                break;
            case 2:
                message = LanguageManager.Instance.GetTextValue("Ingame.BoostPanel.candymagnet");
                break;
            case 3:
                message = LanguageManager.Instance.GetTextValue("Ingame.BoostPanel.triplejump");
                break;
            case 4:
                message = LanguageManager.Instance.GetTextValue("Ingame.BoostPanel.characterduplicator"); ;
                break;
        }
        // The popup joins the cannot-equip text, the boost name and the open-candy-pack hint, and
        // offers Close, Shop and FreeCandy buttons.
        GummyPanelManager.Instance.OpenMessagePopup(LanguageManager.Instance.GetTextValue("Message.CantEquip") + " " + message + "!\n" + LanguageManager.Instance.GetTextValue("Message.OpenCandyPack"), MessagePopupController.CharacterImageType.Negative, new [] { MessagePopupController.ButtonType.Close, MessagePopupController.ButtonType.Shop, MessagePopupController.ButtonType.FreeCandy }, MessagePopupController.IconType.None, string.Empty);
    }

    /// <summary>
    /// wasOn is the state before the toggle: false adds the cost (false gives 1*2-1 = +1),
    /// true removes it (0*2-1 = -1).
    /// </summary>
    private void CalculateCost(BoostTypes type, bool wasOn)
    {
        // The cost is read fresh from ConfigDatabase rather than from the cached fields.
        CurrentBoostTotalCost += ConfigDatabase.Instance.GetBoostCost(type) * (Convert.ToInt32(!wasOn) * 2 - 1);
    }

    /// <summary>
    /// Caches the costs and puts the panel in its hidden position. In hardcore or endless mode, the
    /// magnet and doubler buttons are hidden behind their lock objects so they cannot be toggled.
    /// </summary>
    private void Initialize()
    {
        helmetCost = ConfigDatabase.Instance.GetBoostCost(BoostTypes.Helmet);
        candyMagnetCost = ConfigDatabase.Instance.GetBoostCost(BoostTypes.CandyMagnet);
        charDoubleCost = ConfigDatabase.Instance.GetBoostCost(BoostTypes.DoubleChars);
        tripleJumpCost = ConfigDatabase.Instance.GetBoostCost(BoostTypes.TripleJump);
        this.GetComponent<RectTransform>().pivot = new Vector2(1f, 1f);
        currentlyHidden = true;
        if (PluginManager.hardCoreModeOn || PluginManager.endlessModeOn)
        {
            doublingOfCharacterButton.gameObject.SetActive(false);
            candyMagnetButton.gameObject.SetActive(false);
            lockedMagnet.gameObject.SetActive(true);  
            lockedDoubler.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Initialize has to come first, because Check prints the cached costs.
    /// </summary>
    private void Start()
    {
        Initialize();
        Check();
    }

    /// <summary>
    /// Check runs every frame so changes to stock and toggles show at once. As soon as
    /// CharacterHandler holds characters, GameStarting runs, even if the start event has not fired.
    /// Its Destroy ends this polling.
    /// </summary>
    private void Update()
    {
        Check();
        if(CharacterHandler.Instance.characters.Count > 0)
            GameStarting();
    }

    /// <summary>
    /// Each boost shows either its stock count (stock above zero) or its cost (otherwise). The
    /// doubler's stock label and stock sprites also require introducedBoosts. Text is yellow
    /// whenever stock is owned, whatever the toggle; otherwise it is grey when off and green when
    /// on.
    /// </summary>
    private void Check()
    {
        magnetIAPText.gameObject.SetActive(SaveManager.Instance.GetPlayerData().candyMagnetsIAP > 0);
        candyMagnetCostText.gameObject.SetActive(SaveManager.Instance.GetPlayerData().candyMagnetsIAP <= 0);
        magnetIAPText.text = SaveManager.Instance.GetPlayerData().candyMagnetsIAP.ToString();
        candyMagnetCostText.text = candyMagnetCost.ToString();

        helmetIAPText.gameObject.SetActive(SaveManager.Instance.GetPlayerData().helmetIAP > 0);
        helmetCostText.gameObject.SetActive(SaveManager.Instance.GetPlayerData().helmetIAP <= 0);
        helmetIAPText.text = SaveManager.Instance.GetPlayerData().helmetIAP.ToString();
        helmetCostText.text = helmetCost.ToString();

        tripleIAPText.gameObject.SetActive(SaveManager.Instance.GetPlayerData().tripleJumpsIAP > 0);
        tripleJumpCostText.gameObject.SetActive(SaveManager.Instance.GetPlayerData().tripleJumpsIAP <= 0);
        tripleIAPText.text = SaveManager.Instance.GetPlayerData().tripleJumpsIAP.ToString();
        tripleJumpCostText.text = tripleJumpCost.ToString();

        doubleIAPText.gameObject.SetActive(SaveManager.Instance.GetPlayerData().twinsIAP > 0 && SaveManager.Instance.GetPlayerData().introducedBoosts);
        charDoubleCostText.gameObject.SetActive(SaveManager.Instance.GetPlayerData().twinsIAP <= 0);
        doubleIAPText.text = SaveManager.Instance.GetPlayerData().twinsIAP.ToString();
        charDoubleCostText.text = charDoubleCost.ToString();

        helmetButton.GetComponent<Image>().sprite = (SaveManager.Instance.GetPlayerData().helmetIAP <= 0 ? (helmet == false ? panels[0] : panels[1]) : (helmet == false ? panels[2] : panels[3]));
        candyMagnetButton.GetComponent<Image>().sprite = (SaveManager.Instance.GetPlayerData().candyMagnetsIAP <= 0 ? (candyMagnet == false ? panels[0] : panels[1]) : (candyMagnet == false ? panels[2] : panels[3]));
        trebleJumpButton.GetComponent<Image>().sprite = (SaveManager.Instance.GetPlayerData().tripleJumpsIAP <= 0 ? (trebleJump == false ? panels[0] : panels[1]) : (trebleJump == false ? panels[2] : panels[3]));
        doublingOfCharacterButton.GetComponent<Image>().sprite = (SaveManager.Instance.GetPlayerData().twinsIAP <= 0 || !SaveManager.Instance.GetPlayerData().introducedBoosts ? (doublingOfCharacter == false ? panels[0] : panels[1]) : (doublingOfCharacter == false ? panels[2] : panels[3]));

        helmetText.color = SaveManager.Instance.GetPlayerData().helmetIAP <= 0 ? (helmet == false ? Color.grey : Color.green) : Color.yellow;
        candyMagnetText.color = SaveManager.Instance.GetPlayerData().candyMagnetsIAP <= 0 ? (candyMagnet == false ? Color.grey : Color.green) : Color.yellow;
        tripleJumpText.color = SaveManager.Instance.GetPlayerData().tripleJumpsIAP <= 0 ? (trebleJump == false ? Color.grey : Color.green) : Color.yellow;
        charDoubleText.color = SaveManager.Instance.GetPlayerData().twinsIAP <= 0 ? (doublingOfCharacter == false ? Color.grey : Color.green) : Color.yellow;
    }

    /// <summary>
    /// StopAllCoroutines halts a slide that is still running, so two slides never fight. The new
    /// slide starts from wherever the pivot currently is. A pivot of (1,1) hides the panel and
    /// (0,0) shows it.
    /// </summary>
    public void TogglePanel()
    {
        RectTransform rt = this.GetComponent<RectTransform>();

        if (!currentlyHidden)
        {
            StopAllCoroutines();
            currentlyHidden = true;
            StartCoroutine(AnimatePanelSwitch(new Vector2(1f, 1f), rt));
            arrow.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
        }
        else
        {
            StopAllCoroutines();
            currentlyHidden = false;
            StartCoroutine(AnimatePanelSwitch(new Vector2(0f, 0f), rt));
            arrow.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -90f));
        }
    }

    /// <summary>
    /// Slides the pivot from its current value to targetPivot over 0.1 s; the last step can overshoot 1
    /// slightly because the timer is checked before adding deltaTime.
    /// </summary>
    private IEnumerator AnimatePanelSwitch(Vector2 targetPivot, RectTransform rt)
    {
        var timer = 0f;
        var startPivot = rt.pivot;
        while (timer <= 0.1f)
        {
            timer += Time.deltaTime;
            // Vector2.Lerp clamps t to the range 0 to 1, so once the timer passes 0.1 the pivot
            // lands exactly on targetPivot. At a deltaTime of 0.016, each frame moves it 0.16 of
            // the way.
            rt.pivot = Vector2.Lerp(startPivot, targetPivot, timer / 0.1f);
            yield return null;
        }
    }
}
