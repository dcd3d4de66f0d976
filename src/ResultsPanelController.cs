/*
 * Runs the results panel shown when a level ends. On its first open it picks one of several
 * displays: a normal win with stars, diamond and candy doubler, a hardcore win, a plain failure,
 * an endless-mode distance result, or an offer to continue from a checkpoint. It then lays out and
 * animates the navigation buttons. Ad and purchase flows subscribe to PluginManager events just
 * before they start, and each outcome handler removes them again. The startedWatchingVid flag is
 * shared by the revive video and the candy-doubler video. Polling coroutines keep the candy total,
 * ad button and store price in step; some are started and stopped by name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ALLETOR.GuiManager;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SmartLocalization;
using System.Linq;

public class ResultsPanelController : GummyGuiPanel
{
    #region Public Variables

    /// <summary>
    /// OnOpened and SetAchievedStars colour this by outcome: black for a hardcore win, cyan under
    /// three stars, yellow for three stars or endless, red for a failure and green for the continue
    /// offer.
    /// </summary>
    public Image backgroundCircle;

    /// <summary>
    /// OnOpened hides this on the first open, and SetDiamond shows it only when the level's secret
    /// was found.
    /// </summary>
    public GameObject charachter;
    public Image diamondImg;
    /// <summary>
    /// DiamondAnimation plays these frames in order, and SetDiamond uses index 0 as the resting
    /// sprite.
    /// </summary>
    public Sprite[] diamondSpriteAnimation;
    /// <summary>
    /// The first DiamondGlow run reparents this under diamondImg if the diamond has no children
    /// yet. After that it is hidden while a popup is on top.
    /// </summary>
    public GameObject glow;

    //function field
    public GameObject nextButton;
    /// <summary>
    /// The current RectTransform positions of the next, restart and main menu buttons are the three
    /// layout slots that SetButtonOrder reads before it moves any of them.
    /// </summary>
    public GameObject mainMenuButton;
    public GameObject restartButton;

    //status panels
    public GameObject cryingPanel;
    public GameObject endlessPanel;
    /// <summary>
    /// Shows either the new best distance with a "new best" label or the current distance, as
    /// chosen by EndlessResults.
    /// </summary>
    public Text endlessText;
    public Text bestDistanceText;



    //continue panel
    public GameObject continuePanel;
    /// <summary>
    /// Only continueFree is shown once free checkpoints have been bought. Otherwise the candy,
    /// video and IAP options are shown together.
    /// </summary>
    public GameObject continueCandy;
    /// <summary>
    /// Filled with the same ConfigDatabase.checkPointCost that ButtonContinueFromCheckPoint
    /// compares the coins against.
    /// </summary>
    public Text checkpointCostText;
    public GameObject continueVideo;
    public GameObject continueIAP;
    public GameObject continueFree;

    //hardcore
    public GameObject hardcoreWinPanel;
    public Text hardcoreWinText;
    public Text hardcoreLevelText;
    /// <summary>
    /// SetButtons locks and unlocks this together with the other buttons around an interstitial.
    /// </summary>
    public GameObject hardcoreWinOk;

    /// <summary>
    /// CheckIAP rewrites this every second with the price, a store error or a not-available text.
    /// </summary>
    public Text textIAP;
    /// <summary>
    /// Filled by the first CheckIAP pass that finds the store available and never reloaded
    /// afterwards. A product missing at that moment stays missing for this panel instance.
    /// </summary>
    private Dictionary<eIAP, IAPProduct> iaps = null;

    //win panel
    public GameObject winPanel;
    /// <summary>
    /// Shows how many more survivors are needed for three stars, or a random praise line once three
    /// are reached.
    /// </summary>
    public Text neccessaryCharacterForPerfectionText;
    public Text moreText;
    public Text survivorsText;
    public Text candyText;
    public Text levelText;
    /// <summary>
    /// Set on open and refreshed every second by UpdateCandyText, so later coin changes show here.
    /// </summary>
    public Text totalCandyText;

    //candy doubler
    public GuiButton shopButton;


    //stars
    private Toggle[] starToggles;

    //variables
    private bool initialized;
    #endregion

    #region Private Variables

    /// <summary>
    /// Collects the child transforms of each lit star's check mark. StarParticlesCheck uses the
    /// first entry's play state for all of them.
    /// </summary>
    private List<Transform> starParticles = new List<Transform>();
    /// <summary>
    /// Offered on a win unless the doubler was bought; CandyDoublerWatched hides it once the
    /// doubling is applied.
    /// </summary>
    public GameObject candyDoubler;
    public GameObject fireworkMainObject;
    /// <summary>
    /// Particle systems that PlayFireWorks starts in a shuffled order and later stops together.
    /// </summary>
    public List<GameObject> fireworkThreeStars;

    /// <summary>
    /// A permutation of the fireworkThreeStars indices, rebuilt by SetRandomOrder on every
    /// fireworks run.
    /// </summary>
    private List<int> randomOrder;

    public AudioClip cashregister;

    /// <summary>
    /// Seconds each diamond frame stays on screen.
    /// </summary>
    public float delayBetweenFrames = 0.1f;
    /// <summary>
    /// Base pause between diamond animation runs. randomRangeDelay spreads it evenly around the
    /// base: with 3 and 1, each pause falls between 2.5 and 3.5 seconds.
    /// </summary>
    public float delayBetweenAnimations = 3f;
    public float randomRangeDelay = 1f;

    #endregion

    #region Public funcitons

    /// <summary>
    /// Button on Results Panel << back to new map panel
    /// </summary>
    public void ButtonMainMenu()
    {
        // The next scene is told which panel to open. The message is sent before the load, so it
        // is already queued when the main menu starts.
        Hashtable sceneMessage = new Hashtable();
        sceneMessage.Add("OpenPanel", "New Map Panel");
        ALLETOR.Messenger.Messenger.Instance.SendMessageToNextScene(sceneMessage);

        Hashtable transitionMessage = new Hashtable();
        transitionMessage.Add("ScreenTransition", "GoFullBlack");
        
        // The full-black transition is skipped in endless mode, but the main menu is loaded in
        // both cases.
        if (!PluginManager.endlessModeOn)
            ALLETOR.Messenger.Messenger.Instance.SendDefaultMessage("TransitionMessage", transitionMessage);

        LevelLoader.LoadLevel("mainMenu");
    }

    /// <summary>
    /// Button on Results Panel << restart the same level
    /// </summary>
    public void ButtonRestart()
    {
        // Endless mode restarts through GameStateController instead of reloading the scene, and
        // leaves firstTry as it is.
        if (PluginManager.endlessModeOn)
        {
            GameStateController.Instance.FadeAndRestartFromResults();
            return;
        }
        // Any reload ends the first try, so the firsttry achievement that OnOpened checks on a win
        // can no longer be reported for this level run.
        AchievementManager.firstTry = false;
        LevelLoader.LoadLevel(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// this can be called if the user has enough candy to use the checkpoint candy button
    /// </summary>
    public void ContinueFromCheckpoint(bool video = false)
    {
        // Marks the run as not a first try and records that a checkpoint was used, before the
        // level reloads.
        AchievementManager.firstTry = false;
        AchievementManager.usedCheckpoint = true;

        // The checkpoint data goes to a CheckPointNotifier component on a newly created
        // GameObject, not on this panel, and is set up before the scene is reloaded.
        GameObject checkPointNotifierPersisterStorage = new GameObject();
        CheckPointNotifier checkPointNotifierSetter = checkPointNotifierPersisterStorage.AddComponent<CheckPointNotifier>();

        // Set before Initialize, so the data it receives already records whether a rewarded video
        // paid for this continue.
        GameStateController.Instance.cpData.videoRestart = video;

        checkPointNotifierSetter.Initialize(GameStateController.Instance.cpData);
        LevelLoader.LoadLevel(SceneManager.GetActiveScene().name);
    }


    /// <summary>
    /// continues from the checkpoint for candy, or tells the user that he can't afford it
    /// </summary>
	public void ButtonContinueFromCheckPoint()
    {
        // Having exactly the cost is enough. With a cost of 50 and 50 coins the else branch runs.
        // This method itself takes no coins; it only logs the event, plays the register sound and
        // continues.
        if (CharacterHandler.Instance.Coins < ConfigDatabase.Instance.checkPointCost)
        {
            GummyPanelManager.Instance.OpenMessagePopup(SmartLocalization.LanguageManager.Instance.GetTextValue("Message.CantAffordItem") + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.AcquireCandy"), MessagePopupController.CharacterImageType.Negative, new MessagePopupController.ButtonType[] { MessagePopupController.ButtonType.FreeCandy, MessagePopupController.ButtonType.Shop, MessagePopupController.ButtonType.Close });
        }
        else
        {
            Dictionary<string, string> eventParameters = new Dictionary<string, string>();
            eventParameters.Add("source", "checkpoint");
            AnalyticsManager.LogEvent("purchase-coin", eventParameters);

            SoundManager.Instance.CreateOneShot(cashregister, 1f, 1, AudioConfigDatabase.Instance.GetAudioMixerGroup(AudioMixerGroupTypes.Ambient));
            ContinueFromCheckpoint();
        }
    }


    /// <summary>
    /// this button is only clickable if the user has an ad available to view
    /// </summary>
    bool startedWatchingVid = false;
    /// <summary>
    /// The flag makes a second tap do nothing while a video is pending, until OnVideoFinished or
    /// OnVideoCancelled clears it. If no ad is available, the tap does nothing.
    /// </summary>
    public void ButtonContinueFromCheckPointVideo()
    {
        if (startedWatchingVid)
            return;

        // Only what the callback has written by the time of the check below counts. If it has not
        // run by then, the false default is treated as offline.
        bool internetAvailable = false;
        PluginManager.Instance.IsConnected((connected) =>
        {
            internetAvailable = connected;
        });

        if (!internetAvailable)
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.NoInternet") + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Negative);
            return;
        }

        // This is the same SuperSonic check that CheckAds uses to enable the button. The handlers
        // are subscribed only when an ad is actually shown.
        if (PluginManager.ads != null && PluginManager.ads.IsFullscreenAdAvailable(eAdNetwork.SuperSonic))
        {
            startedWatchingVid = true;
            PluginManager.ads.OnVideoFinished += OnVideoFinished;
            PluginManager.ads.OnVideoCancelled += OnVideoCancelled;
            PluginManager.ads.ShowFullscreenAd("ReviveRewarded");
        }
    }

    /// <summary>
    /// Serves both the revive video and the candy-doubler video, and the reward value picks the
    /// outcome. It acts only while startedWatchingVid is set, and removes both handlers before
    /// acting.
    /// </summary>
    private void OnVideoFinished(eAdReward reward)
    {
        if (startedWatchingVid)
        {
            startedWatchingVid = false;
            PluginManager.ads.OnVideoFinished -= OnVideoFinished;
            PluginManager.ads.OnVideoCancelled -= OnVideoCancelled;

            // revive reloads from the checkpoint with videoRestart set, coinpickupdoubler applies
            // the doubling, and none only ends the video session.
            switch (reward)
            {
                case eAdReward.revive:            
                    Dictionary<string, string> eventParameters = new Dictionary<string, string>();
                    eventParameters.Add("source", "checkpoint_continue");
                    AnalyticsManager.LogEvent("video-ad-watched", eventParameters);
                    ContinueFromCheckpoint(true);
                    break;
                case eAdReward.coinpickupdoubler:
                    CandyDoublerWatched();
                    break;
                case eAdReward.none:
                    break;
            }


        }
    }

    /// <summary>
    /// Clears the flag and removes both handlers without any reward, so the video buttons can start
    /// a new attempt.
    /// </summary>
    private void OnVideoCancelled()
    {
        if (startedWatchingVid)
        {
            startedWatchingVid = false;
            PluginManager.ads.OnVideoFinished -= OnVideoFinished;
            PluginManager.ads.OnVideoCancelled -= OnVideoCancelled;
        }
    }

    /// <summary>
    /// loads the next level of the section, or the main menu after the last level of the section
    /// </summary>
    public void ButtonNextLevel()
    {
        string nextLevelID;
        Scene thisScene = SceneManager.GetActiveScene();
        string thisSceneID = thisScene.name;   //get the levelID
        MapData mapData = LevelDataConfigDatabase.Instance.map;   //get the mapdata
        SectionID sectionID = mapData.GetSectionIDWithLevelID(thisSceneID);  //get the section ID of the current level
        LevelData thisLvlData = mapData.GetLevelDataWithLevelID(thisSceneID);
        SectionData thisSectionData = mapData.GetSectionDataWithSectionID(sectionID);

        // The last entry of the section's level list counts as the boss level. In a 10-level
        // section, index 9 goes to the main menu, while index 4 loads the id stored at index 5.
        if (thisSectionData.levelDataList.IndexOf(thisLvlData) == thisSectionData.levelDataList.Count - 1) //if current level is boss level
        {
            ButtonMainMenu(); //if current level is the last level this is just the mainmenu buttons behaviour
        }
        else
        {
            nextLevelID = thisSectionData.levelDataList[thisSectionData.levelDataList.IndexOf(thisLvlData)+1].id;  // selecting the next level in the section
			LevelLoader.LoadLevel(nextLevelID);
		}
    }
    #endregion

    #region Gummy GUI functions

    /// <summary>
    /// Stops the candy polling and fades the mixer back to the Default snapshot over one second,
    /// undoing the Pause Panel snapshot set on open.
    /// </summary>
    protected internal override void OnWillClosed(string id)
    {
        // Stopping by name works only because UpdateCandyText was started by its name string in
        // OnOpened.
        StopCoroutine("UpdateCandyText");
        AudioConfigDatabase.Instance.audioMixer.FindSnapshot("Default").TransitionTo(1f);
        base.OnWillClosed(id);
    }

    protected internal override void OnOpened(Dictionary<object, object> messages = null)
    {
        base.OnOpened(messages);

        // Only the first open builds the panel. Later opens only refresh the endless result when
        // endless mode is on, and leave the panels, stars and buttons as the first open set them.
        if (!initialized)
            initialized = true;
        else 
        { 
            if (PluginManager.endlessModeOn)
            {
                EndlessResults();
            }
            return;
        }

        totalCandyText.text = CharacterHandler.Instance.Coins.ToString();

        AudioConfigDatabase.Instance.audioMixer.FindSnapshot("Pause Panel").TransitionTo(1f);

        bool gameWon = false; 

        // Missing messages or a missing GameState key count as a win. When the key is present,
        // only a value whose text is exactly "win" counts, so "Win" is treated as a loss.
        if (messages != null && messages.ContainsKey("GameState"))
            gameWon = (messages["GameState"].ToString().Equals("win"));
        else gameWon = true;

        // Every result panel is hidden first, so the branch below turns on only the pieces it
        // needs.
        backgroundCircle.gameObject.SetActive(false); //disable the circle on every panel

        continuePanel.SetActive(false);  // these two are panels on the same level
        cryingPanel.SetActive(false);
        endlessPanel.SetActive(false);

        winPanel.SetActive(false); //win panel
        hardcoreWinPanel.SetActive(false);
        charachter.SetActive(false);
        moreText.gameObject.SetActive(false);

        // The level data is saved at once and again one second later by SaveData.
        GameStateController.Instance.SaveLevelData(); 

        if (gameWon)
        {
            if (AchievementManager.firstTry)
                AchievementManager.ReportAchievement(eAchievement.firsttry);

            // The starteralive achievement is reported whenever a starter character is still
            // recorded at the win.
            if (AchievementManager.starterCharacter != null)
                AchievementManager.ReportAchievement(eAchievement.starteralive);

            if (PluginManager.hardCoreModeOn)
            {
                backgroundCircle.color = Color.black;
                backgroundCircle.gameObject.SetActive(true);
                hardcoreWinText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Text.HardCoreCompleted");
                hardcoreWinText.gameObject.AddComponent<PulsingAnimation>();
                MapData mapData = SaveManager.Instance.GetMapData();
                LevelData levelData = mapData.GetLevelDataWithLevelID(SceneManager.GetActiveScene().name);
                SaveManager.Instance.GetPlayerData().levelsPlayedSinceLastRating++;
                // leaderboardID is shown as a one-based level number, so leaderboardID 0 appears
                // as level 1.
                hardcoreLevelText.text = "<color=white>" + string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Text.Level"), (int)levelData.leaderboardID + 1) + "</color>";
                hardcoreWinPanel.SetActive(true);
            }
            else
            {
                winPanel.SetActive(true);

                SetAchievedStars();
                CheckCandyDoubler();
                // On a win, Next keeps its own slot and leads the staggered grow animation.
                SetButtonOrder(new GameObject[] { nextButton, restartButton, mainMenuButton });
            }
        }
        else
        {
            // On a loss, the grandparent object of the total candy text and the shop button are
            // shown so the player can buy candy for a continue.
            totalCandyText.transform.parent.parent.gameObject.SetActive(true);
            shopButton.InitDinamicCreated(true);

            // Every step in this block reads saved level data. If any step throws, the catch still
            // lays out the buttons and shows a red circle, but the crying, endless and continue
            // panels stay hidden.
            try
            {
                SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).failedTimes++;
                // The achievement fires only when the count reaches exactly 50, not on later
                // failures, and never in endless mode.
                if (SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).failedTimes == 50 && !PluginManager.endlessModeOn)
                    AchievementManager.ReportAchievement(eAchievement.trialanderror);

                if (PluginManager.hardCoreModeOn || PluginManager.endlessModeOn)
                {
                    // A null first slot means there is no Next button. SetButtonOrder then spreads
                    // restart and main menu 100 units apart around their own slots.
                    SetButtonOrder(new GameObject[] { null, restartButton, mainMenuButton });
                    nextButton.gameObject.SetActive(false);
                }
                else
                {
                    // On a loss, Restart takes the slot that Next holds and Next moves into
                    // Restart's slot.
                    SetButtonOrder(new GameObject[] { restartButton, nextButton, mainMenuButton });
                }

                SoundManager.Instance.CreateOneShot(AudioConfigDatabase.Instance.failedResultsPanelSound);
                nextButton.GetComponent<Button>().interactable = SaveManager.Instance.GetPlayerData().tutorialCompleted;
                // If this run activated no checkpoint, the plain failure screen is shown (endless
                // or crying). If it activated any, the continue offer is shown instead.
                if (GameStateController.Instance.cpData.alreadyActivatedCheckPointIDs.Count == 0)
                {
                    if (PluginManager.endlessModeOn)
                    {
                        backgroundCircle.color = Color.yellow;
                        backgroundCircle.gameObject.SetActive(true);
                        EndlessResults();
                        endlessPanel.SetActive(true);
                    }
                    else
                    {
                        backgroundCircle.color = Color.red;
                        backgroundCircle.gameObject.SetActive(true);
                        cryingPanel.SetActive(true);
                    }
                }
                else  // we are in the continue menu
                {
                    backgroundCircle.color = Color.green;
                    backgroundCircle.gameObject.SetActive(true);
                    continueFree.SetActive(false);
                    continueCandy.SetActive(false);
                    continueVideo.SetActive(false);
                    continueIAP.SetActive(false);
                    continuePanel.SetActive(true);
                    // Once free checkpoints are bought, only the free option shows. Otherwise the
                    // video and IAP options start disabled until CheckAds and CheckIAP find them
                    // available.
                    if (SaveManager.Instance.GetPlayerData().freeCheckpointsPurchased)
                    {
                        continueFree.SetActive(true);
                    }
                    else
                    {
                        continueCandy.SetActive(true);
                        continueVideo.SetActive(true);
                        continueIAP.SetActive(true);
                        continueIAP.GetComponent<Button>().interactable = false;
                        checkpointCostText.text = ConfigDatabase.Instance.checkPointCost.ToString();

                        continueVideo.GetComponent<Button>().interactable = false;
                        // Started by name so that SetButtons can stop them by name while an
                        // interstitial is pending.
                        StartCoroutine("CheckAds");
                        StartCoroutine("CheckIAP");
                    }

                }
            }
            catch
            {
                if (PluginManager.hardCoreModeOn || PluginManager.endlessModeOn)
                {
                    SetButtonOrder(new GameObject[] { null, restartButton, mainMenuButton });
                    nextButton.gameObject.SetActive(false);
                }
                else
                {
                    SetButtonOrder(new GameObject[] { restartButton, nextButton, mainMenuButton });
                }
                backgroundCircle.color = Color.red;
                backgroundCircle.gameObject.SetActive(true);
            }
        }

        // An interstitial is scheduled when the counter is a multiple of the rate, and the counter
        // advances here only then. With a rate of 3, a counter of 0 schedules one and becomes 1.
        if (!SaveManager.Instance.GetPlayerData().removeAdsPurchased && PluginManager.interstitialCounter % PluginManager.interstitialRate == 0)
        {
            PluginManager.interstitialCounter++;
            StartCoroutine(ShowInterstitial());
        }
        StartCoroutine("UpdateCandyText");
        // SaveData writes the level data again after one second and then saves to storage.
        StartCoroutine(SaveData());
    }

    private IEnumerator SaveData()
    {
        yield return new WaitForSeconds(1f);

        GameStateController.Instance.SaveLevelData(); //if you re-open the panel you wont be able to outrun the level anymore(lol..)
        SaveManager.Instance.Save();
    }

    private Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    /// <summary>
    /// Runs until OnWillClosed stops it, refreshing the total once a second so doubling and
    /// purchases appear without reopening.
    /// </summary>
    private IEnumerator UpdateCandyText()
    {
        while (true)
        {
            totalCandyText.text = CharacterHandler.Instance.Coins.ToString();
            yield return new WaitForSeconds(1f);
        }
    }

    #endregion

    #region Animation

    /// <summary>
    /// Holds copies of a button's position and scale values, so SetButtonOrder keeps the original
    /// slots even after it has moved buttons into them.
    /// </summary>
    public class CustomRTHolder
    {
        public Vector2 anchoredPosition;
        public Vector2 localScale;

        public CustomRTHolder(Vector2 anchPos, Vector2 lScale)
        {
            anchoredPosition = anchPos;
            localScale = lScale;
        }
    }

    /// <summary>
    /// Sets the order of the buttons on the results scene, and scales them up from zero to their default scale
    /// </summary>
    public void SetButtonOrder(GameObject[] buttonArray)
    {
        // All three slots are recorded before anything moves. A button placed into another's slot
        // would otherwise overwrite the position that is read later.
        CustomRTHolder nextHolder = new CustomRTHolder(nextButton.GetComponent<RectTransform>().anchoredPosition, nextButton.GetComponent<RectTransform>().localScale);
        CustomRTHolder restartHolder = new CustomRTHolder(restartButton.GetComponent<RectTransform>().anchoredPosition, restartButton.GetComponent<RectTransform>().localScale);
        CustomRTHolder mainMenuHolder = new CustomRTHolder(mainMenuButton.GetComponent<RectTransform>().anchoredPosition, mainMenuButton.GetComponent<RectTransform>().localScale);


        if (buttonArray[0] != null)
        {
            buttonArray[0].GetComponent<RectTransform>().anchoredPosition = nextHolder.anchoredPosition;
            buttonArray[0].GetComponent<RectTransform>().localScale = nextHolder.localScale;
        }

        // With no first button, the other two go to Restart's x minus 100 and Main Menu's x plus
        // 100, both at Restart's y, with Next's scale. A restart slot at x 0 becomes -100.
        if (buttonArray[0] == null)
        {
            buttonArray[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(restartHolder.anchoredPosition.x - 100, restartHolder.anchoredPosition.y);
            buttonArray[1].GetComponent<RectTransform>().localScale = nextHolder.localScale;
        }
        else
        {
            buttonArray[1].GetComponent<RectTransform>().anchoredPosition = restartHolder.anchoredPosition;
            buttonArray[1].GetComponent<RectTransform>().localScale = restartHolder.localScale;
        }

        if (buttonArray[0] == null)
        {
            buttonArray[2].GetComponent<RectTransform>().anchoredPosition = new Vector2(mainMenuHolder.anchoredPosition.x + 100, restartHolder.anchoredPosition.y);
            buttonArray[2].GetComponent<RectTransform>().localScale = nextHolder.localScale;
        }
        else
        {
            buttonArray[2].GetComponent<RectTransform>().anchoredPosition = mainMenuHolder.anchoredPosition;
            buttonArray[2].GetComponent<RectTransform>().localScale = mainMenuHolder.localScale;
        }

        // Each non-null button is shrunk to zero, activated and grown back after a delay of index
        // divided by four: 0, 0.25 and 0.5 seconds.
        for (int i = 0; i < buttonArray.Length; i++)
        {
            if (buttonArray[i] == null)
                continue;

            // The value read here is the scale just assigned from the slot, so it becomes the
            // target of the grow animation.
            Vector3 scale = buttonArray[i].transform.localScale;
            buttonArray[i].transform.localScale = new Vector3(0, 0, 0);
            buttonArray[i].gameObject.SetActive(true);
            StartCoroutine(AnimateButton(buttonArray[i], scale, (i / 4f)));
        }
    }

    /// <summary>
    /// The timer advances four times faster than real time, so a button grows over about a quarter
    /// second. Lerp clamps its factor at 1, so the last frame lands exactly on defScale.
    /// </summary>
    private IEnumerator AnimateButton(GameObject button, Vector3 defScale, float delay)
    {
        yield return new WaitForSeconds(delay);
        float timer = 0;

        while (timer <= 1f)
        {
            timer += (Time.deltaTime * 4f);
            button.transform.localScale = Vector3.Lerp(new Vector3(0, 0, 0), defScale, timer);
            yield return null;
        }
    }

    private RectTransform CopyRectTransform(RectTransform rt)
    {
        RectTransform copy = new RectTransform();
        copy.anchoredPosition = rt.anchoredPosition;
        copy.localScale = rt.localScale;

        return copy;
    }


    #endregion

    #region Buy Items

    /// <summary>
    /// If no video ad is ready at this moment, nothing happens and the buttons stay usable.
    /// Otherwise the buttons are locked for waitTimeForAds seconds before the ad, and
    /// OnInterstitialEnded unlocks them.
    /// </summary>
    private IEnumerator ShowInterstitial()
    {
        if (PluginManager.ads != null && PluginManager.ads.IsVideoAdAvailable())
        {
            SetButtons(false);
            yield return new WaitForSeconds(PluginManager.waitTimeForAds);
            // Subscribed just before showing, and the handler removes itself when it runs.
            PluginManager.ads.OnInterstitialEnded += OnInterstitialEnded;
            PluginManager.ads.ShowVideoAd();
        }
    }

    /// <summary>
    /// Removes itself, unlocks the buttons, restarts the ad and store polling, and asks the ad
    /// plugin to cache a fullscreen ad.
    /// </summary>
    private void OnInterstitialEnded()
    {
        PluginManager.ads.OnInterstitialEnded -= OnInterstitialEnded;
        SetButtons(true);
        PluginManager.ads.CacheFullscreenAd();
    }

    /// <summary>
    /// Passing false stops the polling and disables every button. Passing true restarts CheckAds
    /// and CheckIAP, which re-enable video and IAP only once they are available.
    /// </summary>
    private void SetButtons(bool active = true)
    {
        if (active)
        {
            StartCoroutine("CheckAds");
            StartCoroutine("CheckIAP");
        }
        else
        {
            StopCoroutine("CheckAds");
            StopCoroutine("CheckIAP");
            continueVideo.GetComponent<Button>().interactable = false;
            continueIAP.GetComponent<Button>().interactable = false;
        }
        // Next stays locked after a loss until the tutorial is completed; a win completes it.
        nextButton.GetComponent<Button>().interactable = active && SaveManager.Instance.GetPlayerData().tutorialCompleted;
        mainMenuButton.GetComponent<Button>().interactable = active;
        restartButton.GetComponent<Button>().interactable = active;
        hardcoreWinOk.GetComponent<Button>().interactable = active;
        continueFree.GetComponent<Button>().interactable = active;
        continueCandy.GetComponent<Button>().interactable = active;
    }

    /**
     * Enable the video button while an Ad is Available
     */
    private IEnumerator CheckAds()
    {
        // Polls once a second and follows availability both ways, so the video button can be
        // disabled again after being enabled.
        while (true)
        {
            if (PluginManager.ads != null && PluginManager.ads.IsFullscreenAdAvailable(eAdNetwork.SuperSonic))
                continueVideo.GetComponent<Button>().interactable = true;
            else continueVideo.GetComponent<Button>().interactable = false;
            yield return new WaitForSeconds(1f);
        }
    }

    /**
     * Enable the iap button and show its price while the store offers the product
     */
    private IEnumerator CheckIAP()
    {
        // Only the case with a price enables the IAP button. The other cases change only the
        // label.
        while (true)
        {
            if (PluginManager.iap != null && PluginManager.iap.IsAvailable())
            {
                if (iaps == null)
                    iaps = PluginManager.iap.GetIAPProducts();

                if (iaps.ContainsKey(product))
                {
                    // The price and the currency are passed as the first and second format
                    // arguments of the localized text.
                    textIAP.text = string.Format(LanguageManager.Instance.GetTextValue("Text.IAPFreeCheckpoint"), iaps[product].price, iaps[product].currency);
                    continueIAP.GetComponent<Button>().interactable = true;
                }
                else
                {
                    textIAP.text = LanguageManager.Instance.GetTextValue("Text.IAPError");
                }
            }
            else
            {
                textIAP.text = LanguageManager.Instance.GetTextValue("Text.IAPNotAvailable");
            }
            

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// product is the checkpoint product that CheckIAP prices and BuyCheckpoint buys.
    /// </summary>
    eIAP product = eIAP.freeCheckpoint;
    /// <summary>
    /// A blocker popup covers the panel until one of the three handlers closes it.
    /// </summary>
    public void BuyCheckpoint()
    {
        // Handlers are subscribed only when the store is available. Each outcome handler removes
        // all three.
        if (PluginManager.iap.IsAvailable())
        {
            PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
            PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
            PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;
            GummyPanelManager.Instance.OpenPopup("Blocker Popup", null);
            PluginManager.iap.PurchaseProduct(product);
        }
        else
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.StoreNoAvailable") + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Error);
        }
    }

    /// <summary>
    /// Shared with BuyCandyDoublerIAP, and the product id decides the reward. Buying free
    /// checkpoints also sets removeAdsPurchased.
    /// </summary>
    private void OnPurchaseSuccess(eIAP id)
    {
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;

        switch (id)
        {
            case eIAP.freeCheckpoint:
                SaveManager.Instance.GetPlayerData().removeAdsPurchased = true;
                SaveManager.Instance.GetPlayerData().freeCheckpointsPurchased = true;
                break;
            case eIAP.candyDoubler:
                SaveManager.Instance.GetPlayerData().candyDoublerPurchased = true;
                CandyDoublerWatched();
                break;
            default:
                Logger.LogWarning("GoogleIAB unknown iap item: " + id);
                break;
        }

        GummyPanelManager.Instance.ClosePopup("Blocker Popup");
        SaveManager.Instance.Save();
        // Runs for every product id, including the candy doubler, and switches the continue
        // options to the free one.
        continueFree.SetActive(true);
        continueCandy.SetActive(false);
        continueVideo.SetActive(false);
        continueIAP.SetActive(false);
    }

    /// <summary>
    /// The store error is shown up to its first '('. For example, "Payment declined (code 7)" shows
    /// "Payment declined ", and an empty error shows only the message.
    /// </summary>
    private void OnPurchaseFailed(eIAP item, string error = "")
    {
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;

        GummyPanelManager.Instance.ClosePopup("Blocker Popup");
        int bracketIndex = error.IndexOf('(');
        GummyPanelManager.Instance.OpenMessagePopup("<color=#ff0000ff>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.PurchaseFailed") + "\n" + (bracketIndex >= 0 ? error.Substring(0, bracketIndex) : error) + "</color>", MessagePopupController.CharacterImageType.Negative);
    }

    private void OnPurchaseCancelled(eIAP item)
    {
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;

        GummyPanelManager.Instance.ClosePopup("Blocker Popup");
        GummyPanelManager.Instance.OpenMessagePopup("<color=#ff0000ff>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.PurchaseCancelled") + "</color>", MessagePopupController.CharacterImageType.Negative);
    }

    #endregion

    #region Stars and Fireworks

    /// <summary>
    /// One star for any survivor, a second above 55 percent of the releasable characters, and a
    /// third above 90 percent. Both limits are strict. With 20 releasable, 11 saved gives one star,
    /// 12 gives two and 19 gives three.
    /// </summary>
    private void SetAchievedStars()
    {
        MapData mapData = SaveManager.Instance.GetMapData();
        LevelData levelData = mapData.GetLevelDataWithLevelID(SceneManager.GetActiveScene().name);
        // The hardcore branch increments the same counter, so each first win open counts once.
        SaveManager.Instance.GetPlayerData().levelsPlayedSinceLastRating++;

        levelText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Text.Level"),(int)levelData.leaderboardID+1);

        SetDiamond(levelData.foundSecret);

        int achievedStars = 0;
        if (GameStateController.savedPeople > 0)
            achievedStars++;
        if (GameStateController.savedPeople / (float)levelData.numberOfReleasableChars > 0.55f)
            achievedStars++;
        if (GameStateController.savedPeople / (float)levelData.numberOfReleasableChars > 0.9f)
            achievedStars++;

        if (achievedStars < 3)
        {
            backgroundCircle.color = Color.cyan;
            backgroundCircle.gameObject.SetActive(true);
            // The number needed is floor(releasable times 0.9) plus 1 minus saved. With 20
            // releasable and 12 saved this is 18 + 1 - 12 = 7, and 19 saved is the first count
            // above 90 percent.
            neccessaryCharacterForPerfectionText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Text.NeedMoreChar"), Mathf.FloorToInt(levelData.numberOfReleasableChars * 0.9f) + 1 - GameStateController.savedPeople);
        }
        else
        {
            backgroundCircle.color = Color.yellow;
            backgroundCircle.gameObject.SetActive(true);
            // Picks one of the three-star message keys at random.
            neccessaryCharacterForPerfectionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(MessageVariants.threeStarsVariants[Random.Range(0,MessageVariants.threeStarsVariants.Length)]);
            neccessaryCharacterForPerfectionText.gameObject.AddComponent<PulsingAnimation>();
        }

        survivorsText.text = GameStateController.savedPeople.ToString();
        candyText.text = CharacterHandler.Instance.candiesCollectedThisLevel.ToString();

        StartCoroutine(ActivateStarAnimation(achievedStars));
    }

    /// <summary>
    /// Once the doubler has been bought, every win applies it automatically and the offer stays
    /// hidden.
    /// </summary>
    private void CheckCandyDoubler()
    {
        if (SaveManager.Instance.GetPlayerData().candyDoublerPurchased)
            CandyDoublerWatched();
        else
            candyDoubler.SetActive(true);
    }

    /// <summary>
    /// Closes the top popup first. Unlike the revive button, it reports when no ad is found.
    /// OnVideoFinished pays out by the reward value, not by which button started the video.
    /// </summary>
    public void CandyDoublerVideo()
    {
        GummyPanelManager.Instance.CloseTopPopup();
        bool internetAvailable = false;
        PluginManager.Instance.IsConnected((connected) =>
        {
            internetAvailable = connected;
        });

        if (!internetAvailable)
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.NoInternet") + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Negative);
            return;
        }

        if (PluginManager.ads != null && PluginManager.ads.IsFullscreenAdAvailable(eAdNetwork.SuperSonic))
        {
            startedWatchingVid = true;
            PluginManager.ads.OnVideoFinished += OnVideoFinished;
            PluginManager.ads.OnVideoCancelled += OnVideoCancelled;
            PluginManager.ads.ShowFullscreenAd("CoinPickupDoubler");
        }
        else
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.CantFindAds") + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Negative);
        }
    }

    private void CandyDoublerWatched()
    {
        candyDoubler.SetActive(false);
        // The level's candy is added to the total once. The shown level count is then doubled. For
        // example, 15 collected adds 15 to the coins and shows 30. The panel has already stored the
        // coins in the player data when it opened, so the new total is stored there too.
        CharacterHandler.Instance.Coins += CharacterHandler.Instance.candiesCollectedThisLevel;
        SaveManager.Instance.GetPlayerData().totalCandies = CharacterHandler.Instance.Coins;
        // Passes the new total to GameStateController as a candy change.
        GameStateController.Instance.OnCandyChange(CharacterHandler.Instance.Coins);
        CharacterHandler.Instance.candiesCollectedThisLevel += CharacterHandler.Instance.candiesCollectedThisLevel;
        candyText.text = CharacterHandler.Instance.candiesCollectedThisLevel.ToString();
    }

    /// <summary>
    /// Uses the same three purchase handlers as BuyCheckpoint. A successful candyDoubler purchase
    /// sets its flag and applies the doubling at once.
    /// </summary>
    public void BuyCandyDoublerIAP()
    {
        GummyPanelManager.Instance.CloseTopPopup();

        if (PluginManager.iap.IsAvailable())
        {
            PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
            PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
            PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;
            GummyPanelManager.Instance.OpenPopup("Blocker Popup", null);
            PluginManager.iap.PurchaseProduct(eIAP.candyDoubler);
        }
        else
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.StoreNoAvailable") + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Error);
        }
    }

    /// <summary>
    /// The toggles are sorted by world x, so the stars fill from left to right. This assumes every
    /// Toggle under the win panel is a star.
    /// </summary>
    private IEnumerator ActivateStarAnimation(int achievedStars)
    {
        starToggles = winPanel.GetComponentsInChildren<Toggle>();
        starToggles = starToggles.OrderBy((item) => item.gameObject.transform.position.x).ToArray();

        for (int i = 0; i < achievedStars; i++) //activate stars one by one with particles (here we switch between the empty star, and the colored star state)
        {
            // The third star also starts the fireworks.
            if (i == 2)
                StartCoroutine(PlayFireWorks());

            SoundManager.Instance.CreateOneShot(AudioConfigDatabase.Instance.gainedStarSound);
            float timer = 0;
            // The star's fill image is the first child of the toggle's first child. Its fill goes
            // from 0 to 1 over 0.25 seconds.
            Image checkMark = starToggles[i].transform.GetChild(0).transform.GetChild(0).GetComponent<Image>();

            while (timer < 0.25f)
            {
                starToggles[i].isOn = true;
                timer += Time.deltaTime;
                checkMark.fillAmount = Mathf.Lerp(0, 1, timer / 0.25f);
                yield return null;
            }

            for (int j = 0; j < checkMark.transform.childCount; j++)
            {
                checkMark.transform.GetChild(j).GetComponent<ParticleSystem>().Play(true);
                starParticles.Add(checkMark.transform.GetChild(j));
            }

            starToggles[i].gameObject.AddComponent<PulsingAnimation>();
        }

        // Started after the last star is lit, whatever the number of stars.
        StartCoroutine(StarParticlesCheck());
    }


    #region Fireworks Stuff
    /// <summary>
    /// Waits 0.1 seconds, then plays every firework in shuffled order 0.3 seconds apart. It stops
    /// them all once no popup is on top; an open popup delays the stop until it closes.
    /// </summary>
    private IEnumerator PlayFireWorks()
    {
        yield return new WaitForSeconds(.1f);
        fireworkMainObject.SetActive(true);
        SetRandomOrder();

        for (int i = 0; i < randomOrder.Count; i++)
        {
            fireworkThreeStars[randomOrder[i]].transform.GetComponent<ParticleSystem>().Play(true);
            yield return new WaitForSeconds(.3f);
        }

        while (GummyPanelManager.Instance.GetTopPopup()!= null)
        {
            yield return new WaitForSeconds(.1f);
        }

        for (int i = 0; i < fireworkThreeStars.Count; i++)
        {
            fireworkThreeStars[i].transform.GetComponent<ParticleSystem>().Stop(true);
        }
    }

    /// <summary>
    /// Draws indices without replacement. With three fireworks the pool is [0,1,2]; drawing
    /// position 1 adds 1 and leaves [0,2], and so on until all are used.
    /// </summary>
    private void SetRandomOrder()
    {
        randomOrder = new List<int>();
        List<int> templist = new List<int>();
        for (int i = 0; i < fireworkThreeStars.Count; i++)
            templist.Add(i);
        int rand = 0;
        while (randomOrder.Count != fireworkThreeStars.Count)
        {
            rand = Random.Range(0, templist.Count);
            randomOrder.Add(templist[rand]);
            templist.RemoveAt(rand);
        }
    }
    #endregion
    #endregion

    #region Star And Diamond Animation

    /// <summary>
    /// activates and deactivates the particles on the stars if a panel has been opened (camera states don't pause physics updates)
    /// </summary>
    private IEnumerator StarParticlesCheck()
    {
        while (true)
        {
            if (GummyPanelManager.Instance.GetTopPopup() != null && starParticles[0].GetComponent<ParticleSystem>().isPlaying)
            {
                for (int i = 0; i < starParticles.Count; i++)
                {
                    starParticles[i].GetComponent<ParticleSystem>().Stop(true);
                }
            }

            else if (GummyPanelManager.Instance.GetTopPopup() == null && !starParticles[0].GetComponent<ParticleSystem>().isPlaying)
            {
                for (int i = 0; i < starParticles.Count; i++)
                {
                    starParticles[i].GetComponent<ParticleSystem>().Play(true);
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Does nothing when the secret was not found, so the character stays hidden from OnOpened.
    /// </summary>
    private void SetDiamond(bool found)
    {
        if (found)
        {
            charachter.SetActive(true);
            diamondImg.sprite = diamondSpriteAnimation[0];
            StartCoroutine(DiamondAnimation());
            StartCoroutine(DiamondGlow());
        }
    }

    private IEnumerator DiamondAnimation()
    {
        while (true)
        {

            // Each pause is the base delay shifted by up to half of randomRangeDelay either way.
            yield return new WaitForSeconds(delayBetweenAnimations + Random.Range(-randomRangeDelay / 2f, randomRangeDelay / 2f));
            for (int i = 0; i < diamondSpriteAnimation.Length; i++)
            {
                diamondImg.sprite = diamondSpriteAnimation[i];
                yield return new WaitForSeconds(delayBetweenFrames);
            }
        }
    }

    /// <summary>
    /// The glow is moved under the diamond only while the diamond has no children, and is placed at
    /// local (0, 1, -10). After that it is hidden every frame that a popup is on top.
    /// </summary>
    private IEnumerator DiamondGlow()
    {
        if (diamondImg.transform.childCount == 0)
        {
            glow.gameObject.SetActive(true);
            glow.transform.SetParent(diamondImg.transform, true);
            glow.transform.localPosition = new Vector3(0, 1, -10);
        }

        while (true)
        {
            if (GummyPanelManager.Instance.GetTopPopup() != null && glow.activeSelf)
                glow.SetActive(false);

            if (GummyPanelManager.Instance.GetTopPopup() == null && !glow.activeSelf)
                glow.SetActive(true);

            yield return null;
        }
    }

    #endregion

    /// <summary>
    /// Only a strictly greater distance becomes the new best, which is saved at once and celebrated
    /// with fireworks. An equal distance shows as current. On the first open this runs before
    /// OnOpened's own interstitial check.
    /// </summary>
    private void EndlessResults()
    {
        if(SaveManager.Instance.GetPlayerData().endlessCurrentDistance > SaveManager.Instance.GetPlayerData().endlessBestDistance)
        {
            SaveManager.Instance.GetPlayerData().endlessBestDistance = SaveManager.Instance.GetPlayerData().endlessCurrentDistance;
            SaveManager.Instance.Save();
            endlessText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Text.NewBest") + "\n" + SaveManager.Instance.GetPlayerData().endlessBestDistance;
            StartCoroutine(PlayFireWorks());
        }
        else
        {
            endlessText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Text.Current") + "\n" + SaveManager.Instance.GetPlayerData().endlessCurrentDistance;
        }
        bestDistanceText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Text.Best") + ": " + SaveManager.Instance.GetPlayerData().endlessBestDistance;

        if (!SaveManager.Instance.GetPlayerData().removeAdsPurchased && PluginManager.interstitialCounter % PluginManager.interstitialRate == 0)
        {
            PluginManager.interstitialCounter++;
            StartCoroutine(ShowInterstitial());
        }
    }
}
