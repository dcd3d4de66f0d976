/*
 * Runs the boost selection panel shown before a run. It offers four toggles: helmet, candy magnet,
 * triple jump and character doubler. A toggle either uses a held charge or reserves candies in a
 * running total, and Check repaints labels, sprites and colours from the saved player data and the
 * selection flags. When OnGameStarting fires, GameStarting uses up charges or logs candy
 * purchases, deducts the reserved total, updates achievement counters and hides the panel. On a
 * player's first visit outside the simple section, BoostTutorial blocks input and advances through
 * three stage flags, set by itself, by any tap and by switching the doubler on, which is free at
 * that time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using SmartLocalization;
using UnityEngine.UI;
using System.Collections.Generic;

public class BoostPanelController : MonoBehaviour
{

    /// <summary>
    /// Cached scene instance, filled lazily by the Instance getter.
    /// </summary>
    static private BoostPanelController instance;
    public GameObject boostPanel, lockedPanel, tutorialMask, charDoublerFreeText;
    public Button helmetButton, candyMagnetButton, trebleJumpButton, doublingOfCharacterButton;
    public GameObject lockedDoubling, lockedMagnet;
    
    public Text helmetText, candyMagnetText, tripleJumpText, charDoubleText;
    public Text helmetCostText, candyMagnetCostText, tripleJumpCostText, charDoubleCostText;
    public Color greyColor, whiteColor, greenColor, goldColor;
    public Text helmetIAPText,magnetIAPText,tripleIAPText,doubleIAPText;

    /// <summary>
    /// Candies reserved by boosts selected without charges; nothing is deducted until GameStarting.
    /// </summary>
    private int currentBoostTotalCost = 0;
    /// <summary>
    /// Selection flags flipped by the button handlers and read by Check and GameStarting.
    /// </summary>
    private bool helmet, candyMagnet, trebleJump, doublingOfCharacter;
    
    /// <summary>
    /// Button backgrounds: 0 off without charges, 1 on without charges, 2 off with charges, 3 on
    /// with charges.
    /// </summary>
    public Sprite[] panels;

    // Boost cost
    private int helmetCost, candyMagnetCost, charDoubleCost, tripleJumpCost;
    public Text totalCostBoostText;

    /// <summary>
    /// Tutorial stages: part 1 is set by BoostTutorial after its fade-in, part 2 by a tap, and part
    /// 3 by switching the doubler on.
    /// </summary>
    bool boostTutorialPart1, boostTutorialPart2, boostTutorialPart3;
    /// <summary>
    /// While true, the helmet, magnet and triple jump buttons ignore presses; the doubler works
    /// once part 2 is set.
    /// </summary>
    bool buttonsBlockedByTutorial;

    public static BoostPanelController Instance
    {
        get
        {
            if (instance == null)
            {
                // Looks the panel up in the scene on first use, or after the cached one is
                // destroyed; the result is null if none exists.
                instance = FindObjectOfType<BoostPanelController>();
            }
            return instance;
        }
    }

    public int CurrentBoostTotalCost
    {
        get
        {
            return currentBoostTotalCost;
        }
        set
        {
            // Every change goes through this setter, so the total label always matches the
            // reserved sum.
            currentBoostTotalCost = value;
            totalCostBoostText.text = currentBoostTotalCost.ToString();
        }
    }

    // Use this for initialization
    void OnEnable()
    {
        GameStateController.Instance.OnGameStarting += GameStarting;
        InputManager.Instance.OnClickThroughUI += RegisterTap;
        // Deactivating here runs OnDisable, which drops the handlers just added, so a run resumed
        // from a checkpoint gets no boost panel.
        if(GameStateController.Instance.startedFromCheckPoint)
            gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Either singleton may be gone when this is disabled during teardown, so removal is
        // guarded.
        if (GameStateController.Instance != null) 
        {
            GameStateController.Instance.OnGameStarting -= GameStarting;
        }
         
        if (InputManager.Instance != null)
        {
            InputManager.Instance.OnClickThroughUI -= RegisterTap;
        }
    }

    void Start()
    {
        // Init has to run before Check, because Check prints the costs that Init loads.
        Init();
        Check();
        StartCoroutine(MakeInteractable());
    }

    IEnumerator MakeInteractable()
    {
        // Buttons become interactable only after 1.5 seconds.
        yield return new WaitForSeconds(1.5f);
        helmetButton.interactable = true;
        candyMagnetButton.interactable = true;
        trebleJumpButton.interactable = true;
        doublingOfCharacterButton.interactable = true;
    }

    private void Init()
    {
        //      Boost Cost
        helmetCost = ConfigDatabase.Instance.GetBoostCost(BoostTypes.Helmet);
        candyMagnetCost = ConfigDatabase.Instance.GetBoostCost(BoostTypes.CandyMagnet);
        charDoubleCost = ConfigDatabase.Instance.GetBoostCost(BoostTypes.DoubleChars);
        tripleJumpCost = ConfigDatabase.Instance.GetBoostCost(BoostTypes.TripleJump);
        // Requires a TutorialCamera component under the main camera.
        var tutorialCamera = Camera.main.GetComponentInChildren<TutorialCamera>().gameObject;
        // In the simple section the boost panel, tutorial camera and total label are hidden, and
        // only the locked panel stays.
        if (SaveManager.Instance.GetMapData().GetSectionIDWithLevelID(SceneManager.GetActiveScene().name) == SectionID.simple)
        {
            boostPanel.SetActive(false);
            tutorialCamera.gameObject.SetActive(false);
            totalCostBoostText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            lockedPanel.SetActive(false);
            // In hardcore or endless mode, the doubler and magnet buttons are replaced by locked
            // placeholders.
            if (PluginManager.hardCoreModeOn || PluginManager.endlessModeOn)
            {
                doublingOfCharacterButton.gameObject.SetActive(false);
                lockedDoubling.SetActive(true);
                candyMagnetButton.gameObject.SetActive(false);
                lockedMagnet.SetActive(true);
            }
            // if we haven't introduced boosts yet, do so
            if (SaveManager.Instance.GetPlayerData().introducedBoosts == false)
            {
                StartCoroutine(BoostTutorial(tutorialCamera));
            }
            else 
            {
                tutorialCamera.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clears the four selections, the helmet and triple jump flags in boostData and the reserved
    /// total, then repaints.
    /// </summary>
    public void EndlessReset()
    {
        helmet = false;
        candyMagnet = false;
        trebleJump = false;
        doublingOfCharacter = false;
        CharacterHandler.Instance.boostData.tripleJumpActivated = false;
        CharacterHandler.Instance.boostData.helmetActivated = false;
        CurrentBoostTotalCost = 0;
        Check();
    }

  
    public void Check()
    {
        // The loop body returns on its first pass, so this just leaves early while SaveManager is
        // not yet available.
        while (SaveManager.Instance == null)
            return;
        // For each boost, the charge count is shown when charges are above zero; otherwise the
        // candy cost is shown.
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

        // Before boosts are introduced, both doubler labels are hidden and the free text is shown
        // instead.
        doubleIAPText.gameObject.SetActive(SaveManager.Instance.GetPlayerData().twinsIAP > 0 && SaveManager.Instance.GetPlayerData().introducedBoosts == true);
        charDoubleCostText.gameObject.SetActive(SaveManager.Instance.GetPlayerData().twinsIAP <= 0 && SaveManager.Instance.GetPlayerData().introducedBoosts == true);
        charDoublerFreeText.gameObject.SetActive(SaveManager.Instance.GetPlayerData().introducedBoosts == false);
        doubleIAPText.text = SaveManager.Instance.GetPlayerData().twinsIAP.ToString();
        charDoubleCostText.text = charDoubleCost.ToString();

        // Example: with helmetIAP 0 and the helmet on, panels[1] is used; with helmetIAP 2 and the
        // helmet off, panels[2] is used.
        helmetButton.GetComponent<Image>().sprite = SaveManager.Instance.GetPlayerData().helmetIAP <= 0 ?
            (!helmet ? panels[0] : panels[1]) : (!helmet ? panels[2] : panels[3]);
        candyMagnetButton.GetComponent<Image>().sprite = SaveManager.Instance.GetPlayerData().candyMagnetsIAP <= 0 ?
            (!candyMagnet ? panels[0] : panels[1]) : (!candyMagnet ? panels[2] : panels[3]);
        trebleJumpButton.GetComponent<Image>().sprite = SaveManager.Instance.GetPlayerData().tripleJumpsIAP <= 0 ?
            (!trebleJump ? panels[0] : panels[1]) : (!trebleJump ? panels[2] : panels[3]);
        // Until boosts are introduced, the doubler uses the no-charge sprites even when charges
        // are held.
        doublingOfCharacterButton.GetComponent<Image>().sprite = SaveManager.Instance.GetPlayerData().twinsIAP <= 0 || SaveManager.Instance.GetPlayerData().introducedBoosts == false ?
            (!doublingOfCharacter ? panels[0] : panels[1]) : (!doublingOfCharacter ? panels[2] : panels[3]);

        // Text is yellow whenever charges are held, whatever the selection; otherwise it is grey
        // when off and green when on.
        helmetText.color = SaveManager.Instance.GetPlayerData().helmetIAP <= 0 ? !helmet ? Color.grey : Color.green : Color.yellow;
        candyMagnetText.color = SaveManager.Instance.GetPlayerData().candyMagnetsIAP <= 0 ? !candyMagnet ? Color.grey : Color.green : Color.yellow;
        tripleJumpText.color = SaveManager.Instance.GetPlayerData().tripleJumpsIAP <= 0 ? !trebleJump ? Color.grey : Color.green : Color.yellow;
        charDoubleText.color = SaveManager.Instance.GetPlayerData().twinsIAP <= 0 ? !doublingOfCharacter ? Color.grey : Color.green : Color.yellow;

    }

    public void HelmetButton()
    {
        if (buttonsBlockedByTutorial)
            return;

        // Only switching on without charges is checked. Example: 100 candies with 60 reserved
        // leaves 40, which is below a cost of 50, so the popup shows.
        if (SaveManager.Instance.GetPlayerData().totalCandies - CurrentBoostTotalCost < helmetCost
            && !helmet && SaveManager.Instance.GetPlayerData().helmetIAP <= 0)
        {
            ShowMessage(1);
            return;
        }
		// With charges held, the candy total is left alone and a charge is taken at game start
		// instead.
		if (SaveManager.Instance.GetPlayerData().helmetIAP <= 0)
        {
            CalculateCost(BoostTypes.Helmet, helmet);
        }
        helmet = !helmet;
        // boostData is flipped rather than assigned, so it stays in step with helmet only while
        // both start equal.
        CharacterHandler.Instance.boostData.helmetActivated = !CharacterHandler.Instance.boostData.helmetActivated;
        Check();
        // Counts every press, including switching off; GameStarting reads it for the streak
        // achievement.
        AchievementManager.boosts += 1;
    }

    public void CandyMagnetButton()
    {
        if (buttonsBlockedByTutorial)
            return;

        if (SaveManager.Instance.GetPlayerData().totalCandies - CurrentBoostTotalCost < candyMagnetCost
            && !candyMagnet && SaveManager.Instance.GetPlayerData().candyMagnetsIAP <= 0)
        {
            ShowMessage(2);
            return;
        }
		if (SaveManager.Instance.GetPlayerData().candyMagnetsIAP <= 0)
        {
            CalculateCost(BoostTypes.CandyMagnet, candyMagnet);
        }
        candyMagnet = !candyMagnet;
        CharacterHandler.Instance.boostData.magnetActiavetd = !CharacterHandler.Instance.boostData.magnetActiavetd;
        Check();
        AchievementManager.boosts += 1;
    }

    public void TrebleJumpButton()
    {
        if (buttonsBlockedByTutorial)
            return;

        if (SaveManager.Instance.GetPlayerData().totalCandies - CurrentBoostTotalCost < tripleJumpCost
            && !trebleJump && SaveManager.Instance.GetPlayerData().tripleJumpsIAP <= 0)
        {
            ShowMessage(3);
            return;
        }
		if (SaveManager.Instance.GetPlayerData().tripleJumpsIAP <= 0)
        {
            CalculateCost(BoostTypes.TripleJump, trebleJump);
        }
        trebleJump = !trebleJump;
        CharacterHandler.Instance.boostData.tripleJumpActivated = !CharacterHandler.Instance.boostData.tripleJumpActivated;
        Check();
        AchievementManager.boosts += 1;
    }

    public void DoublingOfCharacterButton()
    {
        // During the tutorial, this is the only button that responds, and only after the tap that
        // sets part 2.
        if (buttonsBlockedByTutorial && !boostTutorialPart2)
            return;

        // Before boosts are introduced, the cost check and the reservation are both skipped, so
        // the doubler costs nothing.
        if (SaveManager.Instance.GetPlayerData().totalCandies - CurrentBoostTotalCost < charDoubleCost
            && !doublingOfCharacter && SaveManager.Instance.GetPlayerData().twinsIAP <= 0 && SaveManager.Instance.GetPlayerData().introducedBoosts)
        {
            ShowMessage(4);
            return;
        }
		if (SaveManager.Instance.GetPlayerData().twinsIAP <= 0 && SaveManager.Instance.GetPlayerData().introducedBoosts)
        {
            CalculateCost(BoostTypes.DoubleChars, doublingOfCharacter);
        }
        // Switching the doubler on during stage 2 completes part 3, which BoostTutorial is waiting
        // for.
        if (!doublingOfCharacter && !SaveManager.Instance.GetPlayerData().introducedBoosts && !boostTutorialPart3 && boostTutorialPart2)
        {
            boostTutorialPart3 = true;
        }
        doublingOfCharacter = !doublingOfCharacter;
        CharacterHandler.Instance.boostData.charDoublerActivated = !CharacterHandler.Instance.boostData.charDoublerActivated;
        Check();
        AchievementManager.boosts += 1;
    }

    void ShowMessage(int switchCase)
    {
		string boostName = string.Empty;
      
        // Cases 1 to 4 match the helmet, magnet, triple jump and doubler handlers; any other value
        // leaves the name empty.
        switch (switchCase)
        {
            case 1://Helmet
                boostName = LanguageManager.Instance.GetTextValue("Ingame.BoostPanel.helmet");
                break;
            case 2: // Magnet
                boostName = LanguageManager.Instance.GetTextValue("Ingame.BoostPanel.candymagnet");
                break;
            case 3: // Triple Jump
                boostName = LanguageManager.Instance.GetTextValue("Ingame.BoostPanel.triplejump");
                break;
            case 4: // Characters Duplicator
                boostName = LanguageManager.Instance.GetTextValue("Ingame.BoostPanel.characterduplicator");
                break;
        }
        // The popup text is the CantEquip text, the boost name and "!", then OpenCandyPack on a
        // new line, with close, shop and free candy buttons.
        GummyPanelManager.Instance.OpenMessagePopup(LanguageManager.Instance.GetTextValue("Message.CantEquip") + " " + boostName + "!\n" + LanguageManager.Instance.GetTextValue("Message.OpenCandyPack"),
			MessagePopupController.CharacterImageType.Negative,
            new MessagePopupController.ButtonType[3] 
            { 
                MessagePopupController.ButtonType.Close, 
                MessagePopupController.ButtonType.Shop, 
                MessagePopupController.ButtonType.FreeCandy 
            },
			MessagePopupController.IconType.None, 
            string.Empty);
    }

    /// <summary>
    /// Flips the referenced flag, then paints the button: green or gold with panels[1] or [3] when
    /// on, white with panels[0] or [2] when off, depending on haveIAP.
    /// </summary>
    private void ButtonChangeColor(ref bool value, ref Button button, Text buttonText, bool haveIAP)
    {
        ColorBlock colorBlock = button.colors;
        value = !value;
        if (value)
        {
            buttonText.color = !haveIAP ? greenColor : goldColor;
            button.GetComponent<Image>().sprite = !haveIAP ? panels[1] : panels[3];
        }
        else
        {
            buttonText.color = whiteColor;
            button.GetComponent<Image>().sprite = !haveIAP ? panels[0] : panels[2];
        }
    }

    void CalculateCost(BoostTypes type, bool wasOn)
    {
        // Adds the boost's cost when it is being switched on (wasOn false gives a factor of
        // 1) and subtracts it when switched off (true gives 0*2-1 = -1). It must run before the
        // flag is flipped, since it reads the pre-toggle state. With a cost of 50 this gives +50
        // on, -50 off.
        CurrentBoostTotalCost += ConfigDatabase.Instance.GetBoostCost(type) * (System.Convert.ToInt32(!wasOn) * 2 - 1);
    }

    private void GameStarting()
    {
        // introducedBoosts is saved only if all three tutorial stages ran in this session.
        if (SaveManager.Instance.GetPlayerData().introducedBoosts == false 
            && boostTutorialPart1 == true && boostTutorialPart2 == true && boostTutorialPart3 == true)
        {
            // tutorial has happend!, set introduced boosts to true
            SaveManager.Instance.GetPlayerData().introducedBoosts = true;
        }
               
        // One payment sound plays if any boost is selected.
        if (helmet || candyMagnet || trebleJump || doublingOfCharacter)
            SoundManager.Instance.CreateOneShot(AudioConfigDatabase.Instance.boostPaySoundEffect);
        // A held charge is used up if there is one; otherwise the candy purchase is logged, and
        // the candies leave through the total below.
        if (helmet)
        {
            if (SaveManager.Instance.GetPlayerData().helmetIAP > 0)
            {
                SaveManager.Instance.GetPlayerData().helmetIAP--;
            }
            else
            {
                Dictionary<string, string> eventData = new Dictionary<string, string>();
                eventData.Add("source", "boost_helmet");
                AnalyticsManager.LogEvent("purchase-coin", eventData);
            }
        }
            
        if (candyMagnet)
        {
            if (SaveManager.Instance.GetPlayerData().candyMagnetsIAP > 0)
            {
                SaveManager.Instance.GetPlayerData().candyMagnetsIAP--;
            }
            else
            {
                Dictionary<string, string> eventData = new Dictionary<string, string>();
                eventData.Add("source", "boost_candymagnet");
                AnalyticsManager.LogEvent("purchase-coin", eventData);
            }
        }
            
        if (trebleJump)
        {
            if (SaveManager.Instance.GetPlayerData().tripleJumpsIAP > 0)
            {
                SaveManager.Instance.GetPlayerData().tripleJumpsIAP--;
            }
            else
            {
                Dictionary<string, string> eventData = new Dictionary<string, string>();
                eventData.Add("source", "boost_treblejump");
                AnalyticsManager.LogEvent("purchase-coin", eventData);
            }
        }
            
        if (doublingOfCharacter)
        {
            // When all three walkthrough parts ran in this session, the doubler was the free one.
            // No charge is taken even if charges are held, and no candy purchase is logged.
            bool freeDoubler = boostTutorialPart1 && boostTutorialPart2 && boostTutorialPart3;
            if (SaveManager.Instance.GetPlayerData().twinsIAP > 0 && !freeDoubler)
            {
                SaveManager.Instance.GetPlayerData().twinsIAP--;
            }
            else if (!freeDoubler)
            {
                Dictionary<string, string> eventData = new Dictionary<string, string>();
                eventData.Add("source", "boost_chardoubler");
                AnalyticsManager.LogEvent("purchase-coin", eventData);
            }
        }

        // Hides the panel over the following frames; the candy deduction below happens in this
        // same call.
        StartCoroutine(DisableBoosts());
        // The total holds only the boosts reserved through CalculateCost, so boosts paid with
        // charges take no candies.
        SaveManager.Instance.GetPlayerData().totalCandies -= CurrentBoostTotalCost;
        CharacterHandler.Instance.Coins = SaveManager.Instance.GetPlayerData().totalCandies;
        // Raises the candy change event so listeners see the new balance.
        GameStateController.Instance.OnCandyChange(CharacterHandler.Instance.Coins);
        AchievementManager.candyUsed += CurrentBoostTotalCost;
        AchievementManager.IncrementalAchievements(4);
        // All four boosts have to be on at the start.
        if (helmet && candyMagnet && trebleJump && doublingOfCharacter)
            AchievementManager.ReportAchievement(eAchievement.all4boost);
        // boost10 counts consecutive starts with at least one boost press, and a start without
        // presses resets it; it reports only on reaching exactly 10.
        if (AchievementManager.boosts > 0)
            AchievementManager.boost10 += 1;
        else
            AchievementManager.boost10 = 0;
        if (AchievementManager.boost10 == 10)
            AchievementManager.ReportAchievement(eAchievement.boost10times);
        // Presses are counted per run, so the counter is cleared for the next one.
        AchievementManager.boosts = 0;
    }

    IEnumerator DisableBoosts()
    {
        Animator anim = boostPanel.GetComponent<Animator>();
        anim.SetBool("IsOpen", false);

        // lockedPanel may have no CanvasGroup, so the fade below is skipped in that case.
        CanvasGroup cGroup = lockedPanel.GetComponent<CanvasGroup>();
        float timer = 0.0f;
        while (timer <= 0.5f)
        {
            timer += Time.deltaTime;
            if (cGroup)
                cGroup.alpha = Mathf.Lerp(1, 0, timer / 0.25f);
            yield return null;
        }
        boostPanel.transform.parent.gameObject.SetActive(false);
    }

    void RegisterTap(Vector2 screenPosition)
    {
        // tutorial script
        if (boostTutorialPart1)
        {   
            // Taps before part 1 is set are ignored; any tap afterwards moves the tutorial to
            // stage 2.
            boostTutorialPart2 = true;
        }
    }

    // ------------- Boost Tutorial

    IEnumerator BoostTutorial(GameObject tutorialObject)
    {
        // Blocks the boost buttons and character input, shows the mask and tutorial camera, then
        // moves through the stages, each waiting on a flag set elsewhere.
        TutorialHandSpawner.CacheSimple();
        buttonsBlockedByTutorial = true;
        CharacterHandler.Instance.tutorialBlockingInput = true;
        tutorialMask.SetActive(true);
        tutorialObject.gameObject.SetActive(true);
        GameObject screenQuad = tutorialObject.transform.GetChild(0).gameObject;
        screenQuad.SetActive(true);

        Material screenMat = screenQuad.GetComponent<MeshRenderer>().material;
        // The buttons pop one after another while the overlay fades in.
        StartCoroutine(ShowBoostsAnimation(1.5f));

        // show text above boost buttons, Speak to your Gummy
        GameObject firstText = TutorialHandSpawner.SpawnSimpleTutorialTextSimple(boostPanel.transform.position + Vector3.up * 6.0f, 
            LanguageManager.Instance.GetTextValue("Text.Tutorial07"), true);

        // fade in quad over whole screen
        float timer = 0.0f;
        // The overlay alpha rises from 0 to 0.8 over about one second.
        while (timer <= 1.0f)
        {
            timer += Time.deltaTime;
            screenMat.SetFloat("_Alpha", Mathf.Lerp(0.0f, 0.8f, timer));
            yield return null;
        }
        
        boostTutorialPart1 = true;
        // Polls once per frame until RegisterTap sets part 2.
        while (!boostTutorialPart2) // wait until part of tutorial is complete
        {
            yield return null;
        }
        
        // part 2
        firstText.GetComponent<Animator>().SetTrigger("Close");
        // Destroying after 2 seconds leaves time for the close animation.
        Destroy(firstText, 2.0f);
        
        GameObject secondText = TutorialHandSpawner.SpawnSimpleTutorialTextSimple(doublingOfCharacterButton.transform.position + Vector3.up * 6.0f + Vector3.left * 6.0f, 
            LanguageManager.Instance.GetTextValue("Text.Tutorial08"), true);

        // Advances the mask animation, which the doubler button press now relies on.
        tutorialMask.GetComponent<Animator>().SetTrigger("part1Complete");

        // Waits until the doubler handler sets part 3.
        while (!boostTutorialPart3) // will react on other press button
        {
            yield return null;
        }
        // timer is reused for the fade-out.
        timer = 0.0f;
        secondText.GetComponent<Animator>().SetTrigger("Close");
        Destroy(secondText, 2.0f);
        // Input is released before the fade-out, so the player can act at once.
        buttonsBlockedByTutorial = false;
        CharacterHandler.Instance.tutorialBlockingInput = false;
        GameStateController.Instance.OnIntroducedBoosts();
        
        // fade out quad
        while (timer <= 1.0f)
        {
            timer += Time.deltaTime;
            screenMat.SetFloat("_Alpha", Mathf.Lerp(0.8f, 0.0f, timer));
            yield return null;
        }
        // The tutorial camera is switched off once the overlay is transparent.
        tutorialObject.gameObject.SetActive(false);
        yield return null;
    }

    private IEnumerator ShowBoostsAnimation(float speed = 1f)
    {
        // Buttons pop in this order, one after another.
        Button[] boostButtons = new Button[]{ candyMagnetButton, trebleJumpButton,helmetButton, doublingOfCharacterButton };
        for (int i = 0; i < boostButtons.Length; i++)
        {
            float timer = 0f;
            Vector3 defLocalScale = boostButtons[i].transform.localScale;
            // Example with speed 1.5: each button takes 0.375 seconds and grows to 1.125 times its
            // size by 0.1875 seconds, then shrinks back; clamping lands it on its default size.
            while (timer <= (speed / 4))
            {
                timer += Time.deltaTime;
                if (timer < (speed / 8))
                    boostButtons[i].transform.localScale = Vector3.Lerp(defLocalScale, defLocalScale * 1.25f, timer / (speed / 4));
                else
                    boostButtons[i].transform.localScale = Vector3.Lerp(defLocalScale * 1.25f, defLocalScale, timer / (speed / 4));
                yield return null;
            }
        }
    }
}
