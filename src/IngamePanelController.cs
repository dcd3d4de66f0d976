/*
 * Drives the in-game HUD while the panel is enabled. It listens to game-state and input events,
 * hides the start and shop buttons when play begins (showing pause if UI is on), and opens the
 * results panel when play ends. During play the EventSystem object is switched off, so the pause
 * and invincibility buttons are reached through OnClick, which hit-tests their rects against
 * screen points that InputManager forwards. Start caches those rects and the invincibility button,
 * and both OnClick and OnOpened read them.
 */
using SA.Android.App;
using System.Collections;
using System.Collections.Generic;
using ALLETOR.GuiManager;
using ALLETOR.Messenger;
using ALLETOR.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;

public class IngamePanelController : GummyGuiPanel
{
    public GameObject startButton;
    public GameObject shopButton;
    public Button pauseButton;
    public GameObject continueBoostButton;
    public GameObject ingameClover;

    Button invincibleButton;
    EventSystem eventSystem;
    RectTransform pauseRectTransform, invincibleRectTransform;
    /// <summary>
    /// Set by GameStarting and cleared by Reset on an endless-mode reset; OnApplicationPause opens
    /// the pause panel only while it is true.
    /// </summary>
    public bool gameStarted = false;

    public Text invincibleCheat;

    public void BackButton()
    {
        // Level data and the save file are written before the scene changes, so progress made so
        // far is kept on the way back to the main menu.
        GameStateController.Instance.SaveLevelData();
        SaveManager.Instance.Save();
        Hashtable table = new Hashtable();
        table.Add("OpenPanel", "New Map Panel");
        // The table is carried into the next scene with a request to open the New Map Panel there.
        Messenger.Instance.SendMessageToNextScene(table);
        Hashtable transitionTable = new Hashtable();
        transitionTable.Add("ScreenTransition", "GoFullBlack");
        // The full-black transition message is sent only outside endless mode, while the level
        // load happens either way.
        if (!PluginManager.endlessModeOn)
        {
            Messenger.Instance.SendDefaultMessage("TransitionMessage", transitionTable);
        }
        LevelLoader.LoadLevel("mainMenu");
    }

    void Start()
    {
        pauseRectTransform = pauseButton.GetComponent<RectTransform>();
        invincibleRectTransform = invincibleCheat.transform.parent.GetComponent<RectTransform>();
        invincibleButton = invincibleRectTransform.GetComponent<Button>();
        pauseButton.gameObject.SetActive(false);
        eventSystem = EventSystem.current;
    }

    void OnEnable()
    {
        GameStateController.Instance.OnGameEnding += OnGameEnding;
        GameStateController.Instance.OnGameStarting += GameStarting;
        GameStateController.Instance.OnGamePaused += OnGamePaused;
        GameStateController.Instance.OnResetForEndless += Reset;
        InputManager.Instance.OnClickThroughUI += OnClick;
        // The label text and the visibility of its parent button are set from the global flags
        // each time the panel is enabled.
        invincibleCheat.text = "INVINCIBLE: " + (PluginManager.invincible ? "ON" : "OFF");
        invincibleCheat.transform.parent.gameObject.SetActive(PluginManager.showDebug);
        if (PluginManager.endlessModeOn && EndlessController.instance != null)
        {
            // Only an endless run that was restarted from the pause menu is reset here.
            if (EndlessController.instance.restartedFromPause)
            {
                EndlessController.instance.ResetEndless();
            }
        }
    }

    void OnDisable()
    {
        GameStateController.Instance.OnGameEnding -= OnGameEnding;
        GameStateController.Instance.OnGameStarting -= GameStarting;
        InputManager.Instance.OnClickThroughUI -= OnClick;
        GameStateController.Instance.OnResetForEndless -= Reset;
    }

    private void Reset()
    {
        gameStarted = false;
    }

    /// <summary>
    /// Both animation hooks skip any animation and invoke the end callback at once, so opening and
    /// closing this panel finish immediately.
    /// </summary>
    protected override void StartClosedAnimation() {
        onAnmationEnded.Invoke();
    }

    protected override void StartOpenedAnimation() {
        onAnmationEnded.Invoke();
    }

    public void OnClick(Vector2 screenPosition)
    {
        // Clicks are acted on only in the InGame state. The pause rect is tested first, so a point
        // inside both rects triggers only pause, and the invincibility button must also be active
        // in the hierarchy.
        if (GameStateController.Instance.currentGameState == GameStateController.GameStates.InGame)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(pauseRectTransform, screenPosition, GuiCamera.Instance.guiCamera))
            {
                pauseButton.onClick.Invoke();
            }
            else if (invincibleButton.gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(invincibleRectTransform, screenPosition, GuiCamera.Instance.guiCamera))
            {
                invincibleButton.onClick.Invoke();
            }
        }
    }

    public void PauseButtonPush()
    {
        // Opens the pause panel only when three conditions hold: no popup is on top, the pause
        // panel is not already the open panel, and the last character has not started dying.
        if (string.IsNullOrEmpty(GummyPanelManager.Instance.GetTopPopup()) && !(GummyPanelManager.Instance.GetCurrentlyOpenPanelID().Equals("Pause Panel")) &&  !CharacterHandler.Instance.lastCharacterAlreadyStartedDieing)
        {
            GummyPanelManager.Instance.OpenPanel("Pause Panel", null);
        }
    }

    void GameStarting() {
        // Turning the EventSystem off stops normal UI input during play; OnGamePaused and
        // OnGameEnding turn it back on.
        eventSystem.gameObject.SetActive(false);
        gameStarted = true;
        startButton.gameObject.SetActive(false);
        shopButton.SetActive(false);
        // With showUI off, neither the pause button nor the invincibility button is shown during
        // play.
        if (PluginManager.showUI)
        {
            pauseButton.gameObject.SetActive(true);
            pauseButton.gameObject.GetComponent<GuiButton>().InitDinamicCreated(true);
        }
        else
        {
            pauseButton.gameObject.SetActive(false);
            invincibleCheat.transform.parent.gameObject.SetActive(false);
        }
    }

    private void OnGameEnding(bool win) {
        eventSystem.gameObject.SetActive(true);
        // When an endless run was restarted from pause, the flag is cleared and no results panel
        // opens. Otherwise the results panel receives "win" or "lose" under the GameState key.
        if (PluginManager.endlessModeOn && EndlessController.instance.restartedFromPause)
        {
            EndlessController.instance.restartedFromPause = false;
            return;
        }
        Dictionary<object, object> dict = new Dictionary<object, object>();
        dict.Add("GameState", win ? "win" : "lose");
        GummyPanelManager.Instance.OpenPanel("Results Panel", dict);
    }

    private void OnGamePaused(bool paused) {
        eventSystem.gameObject.SetActive(paused);
    }

    /// <summary>
    /// Unity calls this when the application is paused or resumed. Going to the background mid-game
    /// opens the pause panel unless a popup is already on top.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused && gameStarted)
        {
            if (string.IsNullOrEmpty(GummyPanelManager.Instance.GetTopPopup()))
            {
                GummyPanelManager.Instance.OpenPanel("Pause Panel", null);
            }
        }
    }

    public void Invincible()
    {
        // Flips the global invincibility flag and rewrites the label to match its new value.
        PluginManager.invincible = !PluginManager.invincible;
        invincibleCheat.text = "INVINCIBLE: " + (PluginManager.invincible ? "ON" : "OFF");
    }

    override internal protected void OnOpened(Dictionary<object, object> messages = null) {
        base.OnOpened(messages);
        
        // The continue boost button appears only for a game started from a checkpoint on a level
        // whose section is not simple.
        if (GameStateController.Instance.startedFromCheckPoint)
        {
            if (SaveManager.Instance.GetMapData().GetSectionIDWithLevelID(SceneManager.GetActiveScene().name) != SectionID.simple)
            {
                continueBoostButton.gameObject.SetActive(true);
            }
        }
        if(BoostPanelController.Instance != null)
        {
            BoostPanelController.Instance.Check();
        }
        // Both rects are registered as ignored with InputManager; these are the same rects that
        // OnClick hit-tests.
        InputManager.Instance.AddIgnoredRectTransform(pauseRectTransform);
        InputManager.Instance.AddIgnoredRectTransform(invincibleRectTransform);
    }

    public void SetButtonsForEndlessRestart()
    {
        // Undoes the button changes made by GameStarting, so an endless run can be started again
        // from the start button.
        pauseButton.gameObject.SetActive(false);
        startButton.gameObject.SetActive(true);
        shopButton.SetActive(true);
    }
}
