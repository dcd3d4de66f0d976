/*
 * Runs the loading scene. It reads the messages left by the previous scene, takes the level to
 * load from a "LevelToLoad" entry, and forwards panel requests to the next scene. The level then
 * loads in the background with activation held back. For the main menu or splash, the scene
 * switches as soon as loading is ready. Otherwise a pulsing tap prompt waits for a click, a touch
 * or a NextScene call.
 */
using System;
using SmartLocalization;
using System.Collections;
using ALLETOR.Messenger;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class LoadingScene : MonoBehaviour
{
    public Text text;
    public GameObject loadText;
    private AsyncOperation async;
    public Button next;
    public GameObject hintText;
    bool openPanel = false;
    bool canDoNow = false;
    bool tapped = false;

    private void Awake() {
        hintText.SetActive(false);
        text.text = "<size=50>" + LanguageManager.Instance.GetTextValue("LoadingScreen.loading") + "</size>";
        hintText.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(MessageVariants.hintVariants[UnityEngine.Random.Range(0, MessageVariants.hintVariants.Length)]);
        hintText.GetComponent<Text>().fontSize = 25;
    }

    void Start()
    {
        hintText.GetComponent<Text>().fontSize = 26;
        hintText.SetActive(true);
        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        // Unused assets are unloaded only outside endless mode.
        if (!PluginManager.endlessModeOn)
            Resources.UnloadUnusedAssets();

        var msgs = Messenger.Instance.ReceiveMessageFromPreviousScene();

        // With no messages, it falls back to the main menu with the map panel; the panel request
        // is then rewritten below to suit the mode.
        if (msgs == null || msgs.Count == 0)
        {
            msgs = new List<Hashtable>();

            Hashtable tempMsg = new Hashtable();
            tempMsg.Add("OpenPanel", "New Map Panel");
            msgs.Add(tempMsg);
            tempMsg = new Hashtable();
            tempMsg.Add("LevelToLoad", "mainMenu");
            msgs.Add(tempMsg);
        }

        var levelToLoad = string.Empty;

        // If several messages name a level, the last one wins.
        foreach (var msg in msgs)
        {
            if (msg.ContainsKey("LevelToLoad"))
                levelToLoad = msg["LevelToLoad"].ToString();
            else if (msg.ContainsKey("OpenPanel"))
            {
                // Requests for the menu or the map are rewritten to the mode's panel; every panel
                // request is forwarded to the next scene.
                if (msg["OpenPanel"].Equals("New Map Panel") || msg["OpenPanel"].Equals("Main Menu panel"))
                {
                    if (PluginManager.endlessModeOn)
                        msg["OpenPanel"] = "Main Menu panel";
                    else
                        msg["OpenPanel"] = "New Map Panel";
                }

                Messenger.Instance.SendMessageToNextScene(msg);
            }
        }

        // Messages with a panel request but no level still end in the main menu, with the panel
        // chosen by mode.
        if (levelToLoad == string.Empty)
        {
            levelToLoad = "mainMenu";
            Hashtable tempMsg = new Hashtable();
            if (PluginManager.endlessModeOn)
                tempMsg.Add("OpenPanel", "Main Menu panel");
            else
                tempMsg.Add("OpenPanel", "New Map Panel");

            Messenger.Instance.SendMessageToNextScene(tempMsg);
        }

        if (levelToLoad.Equals("mainMenu") || levelToLoad.Equals("splash"))
        {
            // Returning to the menu or splash turns endless mode off.
            PluginManager.endlessModeOn = false;
            loadText.SetActive(true);
            text.gameObject.SetActive(false);
            hintText.SetActive(false);
            openPanel = true;
        }

        if (levelToLoad != string.Empty)
        {
            async = SceneManager.LoadSceneAsync(levelToLoad);
            async.allowSceneActivation = false;
        }
        
        // While activation is off, progress stops at 0.9, so reaching 0.89 means the load is done.
        while (async.progress < 0.89f)
        {
            yield return null;
        }

        // Menu and splash loads skip the tap prompt and activate at once.
        if (openPanel)
            tapped = true;
        else
        {
            canDoNow = true;
            text.text = "<size=75>" + LanguageManager.Instance.GetTextValue("Text.TapToContinue") + "</size>";
            text.gameObject.AddComponent<PulsingAnimation>();
        }

        while (!tapped)
            yield return new WaitForSeconds(0.01f);

        async.allowSceneActivation = true;
    }

    void Update()
    {
        if (canDoNow)
        {
            // Once the prompt is up, any touch in any phase counts.
            if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
            {
                tapped = true;
                canDoNow = false;
            }
        }
    }

    public void NextScene()
    {
        tapped = true;
    }

    void LoadFollowingScene(string scene)
    {
        SceneManager.LoadScene(scene);
    }
}
