/*
 * Sets up and updates one level button on the map. Initialize resolves the level from its section
 * and index in the save data and shows its running number, colours and stars; if any lookup
 * throws, it greys the button out instead. Refresh reapplies stars, secret diamond and clover icon
 * from current save data. ChangeButtonModeTo switches the look between classic, hardcore and PvP
 * and stores the mode that SelectLevel uses to decide what to start. Until the tutorial is
 * completed only simple_001 can be played, and a tutorial hand points at it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ALLETOR.GuiManager;
using ALLETOR.Messenger;
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{

    public SectionID section;
    public int levelIndex;
    /// <summary>
    /// Stays empty when Initialize fails before the lookup; SelectLevel and ChangeButtonModeTo
    /// treat an empty id as a level that does not exist.
    /// </summary>
    internal string levelID = string.Empty;
    public Text levelNumber;
    public Material greyScaleMaterial;
    MapDiamond diamond;
    bool hasSecret;
    Toggle[] starToggles;
    /// <summary>
    /// Stars earned in classic mode; three are needed to play hardcore and to show the crown.
    /// </summary>
    int numberOfActiveStars;
    public Image crown;
    GameObject cloverMapImage;
    /// <summary>
    /// True once WaitOneFrame has spawned the tutorial hand for this button; OnEnable, OnDisable
    /// and Refresh touch finger only when it is set.
    /// </summary>
    bool tutorialFingeringMe = false;
    GameObject finger;

    NewMapPanelController.MapMode currentButtonMode;

    /// <summary>
    /// Has to run before Refresh, ChangeButtonModeTo or SelectLevel, since it fills starToggles,
    /// diamond and levelID, which they use.
    /// </summary>
    public void Initialize(int levelIndex, SectionID section)
    {
        this.levelIndex = levelIndex;
        this.section = section;
        starToggles = GetComponentsInChildren<Toggle>();
        diamond = GetComponentInChildren<MapDiamond>();
        // Stars are ordered left to right.
        starToggles = starToggles.OrderBy(item => item.gameObject.transform.position.x).ToArray();
        SectionData currentSectionData = null;
        LevelData currentLevelData = null;
        // Any exception inside the try, such as an index past the end of the level list, falls
        // through to the catch, which shows the button as an inactive grey slot.
        try
        {
            MapData mapData = SaveManager.Instance.GetMapData();
            currentSectionData = SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(section);
            levelID = currentSectionData.levelDataList[levelIndex].id;
            currentLevelData = currentSectionData.levelDataList[levelIndex];
            int shownNumber = 0;
            // The shown number counts the levels of every earlier section plus this level's
            // one-based place. Example: sections of 10 and 12 levels before this one and index 3
            // give 10 + 12 + 4 = 26.
            for (int i = 0; i < mapData.sectionDataList.IndexOf(currentSectionData); i++)
            {
                shownNumber += mapData.sectionDataList[i].levelDataList.Count;
            }
            shownNumber += currentSectionData.levelDataList.IndexOf(currentLevelData) + 1;
            levelNumber.text = shownNumber.ToString();
            GetComponent<Button>().colors = NewMapPanelController.Instance.GetColorBlockWithSectionID(section);
            // A closed section, or an unfinished tutorial for any level but simple_001, gets the
            // inactive colours and hides the stars.
            if (!currentSectionData.isOpened || (!SaveManager.Instance.GetPlayerData().tutorialCompleted && levelID != "simple_001"))
            {
                GetComponent<Button>().colors = NewMapPanelController.Instance.specialColorBlocks.inactiveColorBlock;
                starToggles[0].transform.parent.gameObject.SetActive(false);
                if (!currentSectionData.isOpened)
                {
                    SetAllChildrenAlphaTo(1f);
                }
            }
            if (!SaveManager.Instance.GetPlayerData().tutorialCompleted && levelID == "simple_001")
            {
                // The tutorial hand is spawned a frame later by WaitOneFrame.
                StartCoroutine(WaitOneFrame());
            }
            int numberOfStars = 0;
            // One star is given for releasing any character, a second above 55 percent released
            // and a third above 90 percent. Example: 6 of 10 gives a ratio of 0.6, so two stars,
            // and toggles 0 and 1 are switched on. With zero releasable characters and none
            // released, 0/0 is NaN and both ratio checks fail.
            if (currentLevelData.releasedCharacters > 0)
            {
                numberOfStars++;
            }
            // The cast to float avoids integer division, which would give 0 for any partial
            // result.
            if ((float)currentLevelData.releasedCharacters / currentLevelData.numberOfReleasableChars > 0.55f)
            {
                numberOfStars++;
            }
            if ((float)currentLevelData.releasedCharacters / currentLevelData.numberOfReleasableChars > 0.9f)
            {
                numberOfStars++;
            }
            numberOfActiveStars = numberOfStars;
            // Toggles are switched on in their left-to-right order, so the leftmost stars light up
            // first.
            for (int i = 0; i < numberOfStars; i++)
            {
                starToggles[i].isOn = true;
            }
            hasSecret = currentLevelData.hasSecret;
            diamond.Initialize(currentLevelData.hasSecret, currentLevelData.foundSecret);
            CheckCloverIcon();
        }
        catch
        {
            // The fallback turns off interaction and greys the normal, highlighted, pressed and
            // disabled colours.
            GetComponent<GuiButton>().SetInteractivity(false);
            levelNumber.text = string.Empty;
            ColorBlock colorBlock = GetComponent<Button>().colors;
            colorBlock.normalColor = Color.grey;
            colorBlock.highlightedColor = Color.grey;
            colorBlock.pressedColor = Color.grey;
            colorBlock.disabledColor = Color.grey;
            GetComponent<Button>().colors = colorBlock;
            starToggles[0].transform.parent.gameObject.SetActive(false);

            if (SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(section).isOpened == false)
            {
                SetAllChildrenAlphaTo(1f);
            }
            // The error log includes levelID, which is still empty if the failure came before it
            // was read.
            Debug.unityLogger.LogError(string.Empty, "Nincs felvéve az adatbázisba: " + levelID + " pálya");
        }
    }

    IEnumerator WaitOneFrame()
    {
        // Waits one frame before spawning the hand, then re-parents it to the map panel while
        // keeping its world position.
        yield return null;
        finger = TutorialHandSpawner.PointAt(transform, new Vector2(0f, 1f));
        finger.transform.SetParent(NewMapPanelController.Instance.transform, true);
        tutorialFingeringMe = true;
    }

    private void OnDisable()
    {
        // While the button is disabled, the hand is redirected to the map panel's left arrow with
        // direction (1, 0); OnEnable points it back at this button with direction (0, 1).
        if(tutorialFingeringMe)
        {
            TutorialHand hand = finger.GetComponent<TutorialHand>();
            hand.objectToFollow = NewMapPanelController.Instance.leftArrow.gameObject;
            hand.normalizedDirection = new Vector2(1f, 0f);
        }
    }

    private void OnEnable()
    {
        if(tutorialFingeringMe)
        {
            TutorialHand hand = finger.GetComponent<TutorialHand>();
            hand.objectToFollow = gameObject;
            hand.normalizedDirection = new Vector2(0f, 1f);
        }
        // A random start point in the idle animation keeps the buttons from playing it in sync.
        GetComponent<Animator>().Play("LevelButtonIdle", 0, Random.Range(0f, 1f));
    }

    public void Refresh()
    {
        SectionData currentSectionData = SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(section);
        // A level index past the end of the section's list leaves the button unchanged.
        if (levelIndex >= currentSectionData.levelDataList.Count)
        {
            return;
        }
        LevelData currentLevelData = currentSectionData.levelDataList[levelIndex];
        // Hides the tutorial hand once the tutorial has been completed.
        if(SaveManager.Instance.GetPlayerData().tutorialCompleted && levelID == "simple_001" && tutorialFingeringMe)
        {
            finger.gameObject.SetActive(false);
        }
        int numberOfStars = 0;
        if(currentLevelData.releasedCharacters > 0)
        {
            numberOfStars++;
        }
        if ((float)currentLevelData.releasedCharacters / currentLevelData.numberOfReleasableChars > 0.55f)
        {
            numberOfStars++;
        }
        if ((float)currentLevelData.releasedCharacters / currentLevelData.numberOfReleasableChars > 0.9f)
        {
            numberOfStars++;
        }
        numberOfActiveStars = numberOfStars;
        for (int i = 0; i < numberOfStars; i++)
        {
            starToggles[i].isOn = true;
        }
        hasSecret = currentLevelData.hasSecret;
        diamond.Initialize(currentLevelData.hasSecret, currentLevelData.foundSecret);
        CheckCloverIcon();
        if (currentSectionData.isOpened)
        {
            SetAllChildrenAlphaTo(1f);
        }
        else
        {
            SetAllChildrenAlphaTo(1f);
        }
        // Reapplying the stored mode brings the colours, crown and clover icon back in line with
        // the fresh data.
        ChangeButtonModeTo(currentButtonMode);
    }

    /// <summary>
    /// Sets only the alpha of each active Image on and under the button, keeping its RGB colour.
    /// </summary>
    public void SetAllChildrenAlphaTo(float alpha)
    {
        foreach (Image image in GetComponentsInChildren<Image>())
        {
            Color color = image.color;
            color.a = alpha;
            image.color = color;
        }
    }

    public void SelectLevel()
    {
        // In a closed section nothing happens except the save at the end, which runs on every path
        // through this method.
        if (SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(section).isOpened)
        {
            if (SaveManager.Instance.GetPlayerData().tutorialCompleted || levelID == "simple_001")
            {
                if (levelID == string.Empty)
                {
                    GummyPanelManager.Instance.OpenMessagePopup("[LOCALIZATION NEEDED]\nLevel not created yet!", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
                    return;
                }
                // Hardcore starts the level, with hardCoreModeOn set, only after three stars.
                // Classic clears the flag and starts the level. PvP only shows a message.
                if (currentButtonMode == NewMapPanelController.MapMode.Hardcore)
                {
                    if (numberOfActiveStars >= 3)
                    {
                        PluginManager.hardCoreModeOn = true;
                        NewMapPanelController.Instance.StartLevel(levelID);
                    }
                    else
                    {
                        GummyPanelManager.Instance.OpenMessagePopup(SmartLocalization.LanguageManager.Instance.GetTextValue("Text.CompleteClassicFirst"), MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
                    }
                }
                else if (currentButtonMode == NewMapPanelController.MapMode.Classic)
                {
                    PluginManager.hardCoreModeOn = false;
                    NewMapPanelController.Instance.StartLevel(levelID);
                }
                else if (currentButtonMode == NewMapPanelController.MapMode.PvP)
                {
                    GummyPanelManager.Instance.OpenMessagePopup("[LOCALIZATION NEEDED]\nThis mode is not available yet!", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
                }
            }
            else
            {
                GummyPanelManager.Instance.OpenMessagePopup(SmartLocalization.LanguageManager.Instance.GetTextValue("Message.CompleteTutorialFirst"), MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
            }
        }
        SaveManager.Instance.Save();
    }

    /// <summary>
    /// Maps the button's section to its early-unlock product in PluginManager.productToBuy; any
    /// other section sets eIAP.none.
    /// </summary>
    void SetSectionToUnlock()
    {
        switch (SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(section).id)
        {
            case SectionID.antigravity:
                PluginManager.productToBuy = eIAP.earlyUnlockAntigravity;
                break;
            case SectionID.jetpack:
                PluginManager.productToBuy = eIAP.earlyUnlockJatpack;
                break;
            case SectionID.mirror:
                PluginManager.productToBuy = eIAP.earlyUnlockMirror;
                break;
            case SectionID.mixed:
                PluginManager.productToBuy = eIAP.earlyUnlockMixed;
                break;
            case SectionID.speed:
                PluginManager.productToBuy = eIAP.earlyUnlockSpeed;
                break;
            default:
                PluginManager.productToBuy = eIAP.none;
                break;
        }
    }

    public void ChangeButtonModeTo(NewMapPanelController.MapMode mode)
    {
        // Each mode sets its colours and badges, stores itself in currentButtonMode, and then
        // updates the clover icon, which depends on that stored mode.
        switch(mode)
        {
            case NewMapPanelController.MapMode.Classic:
                // Section colours require a completed tutorial (or simple_001), an opened section
                // and a known level id; any other case gets the inactive colours.
                if (SaveManager.Instance.GetPlayerData().tutorialCompleted || levelID == "simple_001")
                {
                    if (SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(section).isOpened && levelID != string.Empty)
                    {
                        GetComponent<Button>().colors = NewMapPanelController.Instance.GetColorBlockWithSectionID(section);
                    }
                    else
                    {
                        GetComponent<Button>().colors = NewMapPanelController.Instance.specialColorBlocks.inactiveColorBlock;
                    }
                }
                else
                {
                    GetComponent<Button>().colors = NewMapPanelController.Instance.specialColorBlocks.inactiveColorBlock;
                }
                starToggles[0].transform.parent.gameObject.SetActive(true);
                crown.gameObject.SetActive(false);
                diamond.gameObject.SetActive(hasSecret);
                currentButtonMode = mode;
                CheckCloverIcon();
                break;
            case NewMapPanelController.MapMode.Hardcore:
                diamond.gameObject.SetActive(false);
                // Hardcore hides the stars and the diamond. With three stars the crown shows,
                // animated if hardcore was completed and greyscale otherwise; with fewer the crown
                // is hidden and the button is inactive.
                if (numberOfActiveStars >= 3)
                {
                    starToggles[0].transform.parent.gameObject.SetActive(false);
                    LevelData currentLevelData = SaveManager.Instance.GetMapData().GetLevelDataWithLevelID(levelID);
                    crown.gameObject.SetActive(true);
                    // Resetting the material first drops any greyscale left over from an earlier
                    // call.
                    crown.material = null;
                    if (currentLevelData.hardCoreModeCompleted)
                    {
                        crown.GetComponent<SpriteAnimator>().enabled = true;
                    }
                    else
                    {
                        crown.GetComponent<SpriteAnimator>().enabled = false;
                        crown.material = greyScaleMaterial;
                    }
                    Button button = GetComponent<Button>();
                    if (SaveManager.Instance.GetPlayerData().tutorialCompleted || levelID == "simple_001")
                    {
                        if (SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(section).isOpened && levelID != string.Empty)
                        {
                            button.colors = NewMapPanelController.Instance.specialColorBlocks.hardCoreModeColorBlock;
                        }
                        else
                        {
                            button.colors = NewMapPanelController.Instance.specialColorBlocks.inactiveColorBlock;
                        }
                    }
                    else
                    {
                        button.colors = NewMapPanelController.Instance.specialColorBlocks.inactiveColorBlock;
                    }
                }
                else
                {
                    starToggles[0].transform.parent.gameObject.SetActive(false);
                    crown.gameObject.SetActive(false);
                    crown.GetComponent<SpriteAnimator>().enabled = false;
                    GetComponent<Button>().colors = NewMapPanelController.Instance.specialColorBlocks.inactiveColorBlock;
                }
                currentButtonMode = mode;
                CheckCloverIcon();
                break;
            case NewMapPanelController.MapMode.PvP:
                crown.gameObject.SetActive(false);
                // PvP shows the diamond the same way classic does but uses the PvP colour block.
                diamond.gameObject.SetActive(hasSecret);
                if (SaveManager.Instance.GetPlayerData().tutorialCompleted || levelID == "simple_001")
                {
                    if (SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(section).isOpened && levelID != string.Empty)
                    {
                        GetComponent<Button>().colors = NewMapPanelController.Instance.specialColorBlocks.pvpModeColorBlock;
                    }
                    else
                    {
                        GetComponent<Button>().colors = NewMapPanelController.Instance.specialColorBlocks.inactiveColorBlock;
                    }
                }
                else
                {
                    GetComponent<Button>().colors = NewMapPanelController.Instance.specialColorBlocks.inactiveColorBlock;
                }
                currentButtonMode = mode;
                CheckCloverIcon();
                break;
        }

    }

    void CheckCloverIcon()
    {
        // A level that is not the clover map, or while no clover can be found, shows its number
        // again where it showed the clover.
        if(levelID.Equals(SaveManager.Instance.GetPlayerData().cloverMapId) && SaveManager.Instance.GetPlayerData().canFindClover)
        {
            if(currentButtonMode == NewMapPanelController.MapMode.Classic)
            {
                levelNumber.gameObject.SetActive(false);
                // The clover image is loaded from Resources and instantiated under the button
                // once, then reused by switching it on and off.
                if (cloverMapImage == null)
                {
                    cloverMapImage = Instantiate(Resources.Load<GameObject>("CloverMapImage"), transform, false);
                }
                cloverMapImage.SetActive(true);
            }
            else
            {
                // In hardcore and PvP mode the clover map shows its number instead of the clover.
                levelNumber.gameObject.SetActive(true);
                if(cloverMapImage != null && cloverMapImage.activeSelf)
                {
                    cloverMapImage.SetActive(false);
                }
            }

        }
        else if (cloverMapImage != null)
        {
            levelNumber.gameObject.SetActive(true);
            cloverMapImage.SetActive(false);
        }
    }
}
