/*
 * Pauses gameplay while the panel is open. OnOpened stores Time.timeScale and sets it to zero,
 * signals the pause, moves the mixer to its Pause Panel snapshot and listens for the free candy
 * reward. OnWillClosed removes that listener and returns the mixer to Default. The buttons leave
 * the pause in one of three ways: resuming at the stored time scale, restarting the level or
 * endless run, or saving and returning to the map.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using ALLETOR.Messenger;
using SmartLocalization;
using UnityEngine.Audio;

public class PausePanelController : GummyGuiPanel {

    bool startedRestarting = false;
    float prevTimeScale = 1.0f;

    #region Animations
    /// <summary>
    /// Both animation hooks report the animation as ended at once, without playing anything.
    /// </summary>
    protected override void StartClosedAnimation()
    {
        onAnmationEnded();
    }

    protected override void StartOpenedAnimation()
    {
        onAnmationEnded();
    }
    #endregion

    #region State Management
    protected internal override void OnOpened(Dictionary<object, object> messages)
    {
        base.OnOpened(messages);

        // Unscaled time lets the 1 s snapshot transition run while timeScale is 0.
        AudioConfigDatabase.Instance.audioMixer.updateMode = AudioMixerUpdateMode.UnscaledTime;
        AudioConfigDatabase.Instance.audioMixer.FindSnapshot("Pause Panel").TransitionTo(1f);

        // Stored so ResumeButton restores the speed the game actually had, not a fixed 1.
        prevTimeScale = Time.timeScale;
        Time.timeScale = 0;

        GameStateController.Instance.OnGamePaused.Invoke(true);
        if (PluginManager.Instance != null)
        {
            // A free candy reward while paused resumes the game; the handler is removed again in
            // OnWillClosed.
            PluginManager.Instance.freeCandyReward += Resume;
        }
    }

    protected internal override void OnWillClosed(string id)
    {
        if (PluginManager.Instance != null)
        {
            PluginManager.Instance.freeCandyReward -= Resume;
        }

        AudioConfigDatabase.Instance.audioMixer.updateMode = AudioMixerUpdateMode.UnscaledTime;
        AudioConfigDatabase.Instance.audioMixer.FindSnapshot("Default").TransitionTo(1f);

        base.OnWillClosed(id);
    }

    #endregion

    #region Buttons
    /// <summary>
    /// Does nothing if GameStateController is gone. The pause is left by opening the ingame panel
    /// rather than by closing this one.
    /// </summary>
    public void ResumeButton()
    {
        if (GameStateController.Instance != null)
        {
            UnityEngine.Time.timeScale = prevTimeScale;
            GameStateController.Instance.OnGamePaused.Invoke(false);
            GummyPanelManager.Instance.OpenPanel("Ingame Panel", null);
        }
    }

    private void Resume()
    {
        ResumeButton();
    }

    /// <summary>
    /// Endless mode restarts in place with a fade, and startedRestarting ignores presses while one
    /// is running. Otherwise the level data is saved and the active scene is reloaded at normal
    /// speed.
    /// </summary>
    public void RestartButton()
    {
        if(PluginManager.endlessModeOn)
        {
            if(!startedRestarting)
            {
                StartCoroutine(FadeAndRestart());
            }
        }
        else
        {
            AchievementManager.firstTry = false;
            UnityEngine.Time.timeScale = 1;
            GameStateController.Instance.SaveLevelData();
            SaveManager.Instance.Save();
            LevelLoader.LoadLevel(SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// Waits 0.5 s of unscaled time, because timeScale is still 0. It then resumes and marks the
    /// endless run as restarted from pause.
    /// </summary>
    IEnumerator FadeAndRestart()
    {
        startedRestarting = true;
        GameStateController.Instance.FadeInUnder(0.5f);
        float timer = 0;
        while (timer <= 0.5f)
        {
            timer += Time.unscaledDeltaTime;
            yield return null;
        }
        UnityEngine.Time.timeScale = 1;
        GameStateController.Instance.OnGamePaused.Invoke(false);
        EndlessController.instance.restartedFromPause = true;
        GummyPanelManager.Instance.OpenPanel("Ingame Panel", null);
        startedRestarting = false;
    }
    /// <summary>
    /// The full-black transition message is sent only outside endless mode; the map panel request
    /// goes to the next scene in both cases.
    /// </summary>
    public void MapButton()
    {
        UnityEngine.Time.timeScale = 1;
        GameStateController.Instance.SaveLevelData();
        SaveManager.Instance.Save();
        Hashtable sceneData = new Hashtable();
        sceneData.Add("OpenPanel", "New Map Panel");
        Messenger.Instance.SendMessageToNextScene(sceneData);
        Hashtable sceneTransitionData = new Hashtable();
        sceneTransitionData.Add("ScreenTransition", "GoFullBlack");
        if (!PluginManager.endlessModeOn)
        {
            Messenger.Instance.SendDefaultMessage("TransitionMessage", sceneTransitionData);
        }
        LevelLoader.LoadLevel("mainMenu");
    }
    #endregion
}
