/*
 * Shows a gift button that becomes usable once the saved gift time has passed. After a rewarded
 * ad, it grants one clover and starts a new one-hour wait. The GetTimer coroutine polls every 0.1
 * s: while waiting it greys the gift and shows a countdown, and once the time is reached it
 * switches the gift on and stops itself. Pressing the button checks the connection and ad
 * availability, then subscribes to the ad's finish and cancel events. A finished ad with the
 * random gift reward opens the spin panel and saves the new time, and any finish restarts
 * GetTimer. The box's idle bobbing is a legacy animation clip built in code.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class RandomGiftController : MonoBehaviour
{
    public Image randomGiftBackground;
    public GameObject  randomGiftShine;
    public GameObject  randomGift;
    public GameObject randomBox;
    public Text normalText;
    public Text timer;
    float Counter;
    System.TimeSpan span;
    Animation anim;
    float localY;
    float localX;
    public SpinPanelController spinController;
    /// <summary>
    /// Wait between gifts, in seconds: 3600 is one hour.
    /// </summary>
    float giftTime = 3600;
    /// <summary>
    /// Starts true so the first waiting pass applies the off state once; after that, only the
    /// countdown text is updated.
    /// </summary>
    bool giftOn = true;
    /// <summary>
    /// Set while an ad shown from here is pending. It blocks repeat presses and makes
    /// OnVideoFinished ignore a finish it did not request.
    /// </summary>
    bool watchedAd = false;
   
    void OnEnable()
    {
        // Started and stopped by name, because StopCoroutine with a string only stops coroutines
        // that were started by that name.
        StartCoroutine("GetTimer");
    }

    void OnDisable()
    {
        StopCoroutine("GetTimer");
    }


    /// <summary>
    /// Waits for SaveManager, then compares the saved gift time with the local clock every 0.1 s.
    /// </summary>
    IEnumerator GetTimer()
    {
        while (SaveManager.Instance == null)
        {
            yield return new WaitForSeconds(0.1f);
        }

        while (true) 
        {	
            if (SaveManager.Instance.GetPlayerData().giftTimer < DateTime.Now)
            {
                RandomGiftSetter();
                normalText.text = LanguageManager.Instance.GetTextValue("LuckySpin.WatchAdForSpin");

            }
            else
            {
                // giftOn keeps the off state from being reapplied every 0.1 s; only the countdown
                // text updates.
                if(giftOn)
                {
                    RandomGiftSetter(false);
                }
                // Remaining time until the gift; a gift time 1 h 2 min 5 s ahead fills the format
                // with 1, 2 and 5.
                span = new TimeSpan(SaveManager.Instance.GetPlayerData().giftTimer.Subtract(DateTime.Now).Ticks);
                timer.text = string.Format(LanguageManager.Instance.GetTextValue("LuckySpin.WaitTimer"), span.Hours, span.Minutes, span.Seconds);
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Sets every visual for one state. On plays the bobbing, shows the shine and normal text,
    /// colours the background orange and allows presses only if PluginManager.canWatchForClover.
    /// Off stops the bobbing, greys the background and shows the countdown. Switching on also stops
    /// GetTimer, so the gift stays available until an ad finishes and restarts the loop.
    /// </summary>
    private void RandomGiftSetter(bool on = true)
    {
        giftOn = on;
        PlayAnim(on);
        randomGift.GetComponent<ALLETOR.GuiManager.GuiButton>().SetInteractivity(on && PluginManager.canWatchForClover);
        randomGiftBackground.color = !on ? Color.grey : new Color(1, 0.7f, 0, 1);
        randomGiftShine.SetActive(on);
        timer.gameObject.SetActive(!on);
        normalText.gameObject.SetActive(on);
        if (on)
            StopCoroutine("GetTimer");
    }

    public void ButtonRandomGift()
    {
        if(watchedAd)
        {
            return;
        }
        
        // internetAvailable is read right after IsConnected returns, so it is true only if the
        // callback has already run by then.
        bool internetAvailable = false;
        PluginManager.Instance.IsConnected((bool connected) => { internetAvailable = connected; });
        if(!internetAvailable)
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" +
                                                        LanguageManager.Instance.GetTextValue("Message.NoInternet") + "\n" +
                                                        LanguageManager.Instance.GetTextValue("Message.TryLater") +
                                                        "</color>",
                                                        MessagePopupController.CharacterImageType.Negative,
                                                        MessagePopupController.IconType.None, string.Empty);
            return;
        }
       
        // Only the SuperSonic network is checked. watchedAd is set before the ad is shown, so a
        // second press returns early.
        if (PluginManager.ads != null && PluginManager.ads.IsFullscreenAdAvailable(eAdNetwork.SuperSonic))
        {
            watchedAd = true;
            PluginManager.ads.OnVideoFinished += OnVideoFinished;
            PluginManager.ads.OnVideoCancelled += OnVideoCancelled;
            PluginManager.ads.ShowFullscreenAd("GiftRewarded");
        }
        else
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" +
                                                        LanguageManager.Instance.GetTextValue("Message.CantFindAds") + "\n" +
                                                        LanguageManager.Instance.GetTextValue("Message.TryLater") +
                                                        "</color>",
                                                        MessagePopupController.CharacterImageType.Negative,
                                                        MessagePopupController.IconType.None, string.Empty);
        }
    }

    /// <summary>
    /// Removes both event handlers before acting. Only eAdReward.randomgift grants anything; other
    /// rewards just restart the timer loop.
    /// </summary>
    void OnVideoFinished(eAdReward reward)
    {
        if (!watchedAd)
        {
			return;
		}
        watchedAd = false;

        PluginManager.ads.OnVideoFinished -= OnVideoFinished;
        PluginManager.ads.OnVideoCancelled -= OnVideoCancelled;

        switch (reward)
        {
            case eAdReward.randomgift:

                OpenSpinPanel();
                break;
        }

        StartCoroutine("GetTimer");
    }

    /// <summary>
    /// Picks a random congratulation key; Random.Range with int arguments excludes the upper bound,
    /// so every index of the array can be drawn. It shows the message with the clover icon, sets
    /// the next gift time an hour ahead, adds the clover and the ad count, and saves before logging
    /// the count.
    /// </summary>
    void OpenSpinPanel()
    {
        string body = "<size=170><color=#ffff00ff>" +
            LanguageManager.Instance.GetTextValue(MessageVariants.congratulationVariants[UnityEngine.Random.Range(0, MessageVariants.congratulationVariants.Length)])
            + "</color></size>\n" +
            LanguageManager.Instance.GetTextValue("Message.RecievedClover");
        GummyPanelManager.Instance.OpenMessagePopup(body, MessagePopupController.CharacterImageType.Positive,
            MessagePopupController.IconType.Clover, "x 1");
        SaveManager.Instance.GetPlayerData().giftTimer = DateTime.Now.AddSeconds(giftTime);
        SaveManager.Instance.GetPlayerData().totalClover++;
        SaveManager.Instance.GetPlayerData().adsWatchedForClover++;
        SaveManager.Instance.Save();

        Dictionary<string, string> customParams = new Dictionary<string, string>();
        customParams.Add("adsWatchedForClover", SaveManager.Instance.GetPlayerData().adsWatchedForClover.ToString());
        AnalyticsManager.LogEvent("WatchedAdForClover", customParams);

        // If the spin panel is already open, it rechecks its clovers; otherwise it is opened.
        if (GummyPanelManager.Instance.GetCurrentlyOpenPanelID().Equals("SpinPanel"))
        {
            spinController.CheckClover();
        }

        if (!GummyPanelManager.Instance.GetCurrentlyOpenPanelID().Equals("SpinPanel"))
        {
            GummyPanelManager.Instance.OpenPanel("SpinPanel", null);
        }
    }

    /// <summary>
    /// Fires freeCandyReward if it has listeners, such as the Resume handler PausePanelController
    /// adds while paused. It then removes both handlers and allows another press.
    /// </summary>
    void OnVideoCancelled()
    {
		if(PluginManager.Instance.freeCandyReward != null)
		{
			PluginManager.Instance.freeCandyReward();
		}
        PluginManager.ads.OnVideoFinished -= OnVideoFinished;
        PluginManager.ads.OnVideoCancelled -= OnVideoCancelled;
        watchedAd = false;
    }

    #region Animation

    /// <summary>
    /// Adds an Animation component to the box and builds a looping legacy clip 2 s long. y rises 10
    /// units by 1 s and returns by 2 s, with tangents smoothed at weight 0.9, while x is held at
    /// its start. Positions are captured once, so the clip bobs around where the box sat when it
    /// was first animated.
    /// </summary>
    private void SetAnim()
    {
        randomBox.gameObject.AddComponent<Animation>();
        anim = randomBox.gameObject.GetComponent<Animation>();       

        localY = randomBox.gameObject.transform.localPosition.y;
        localX = randomBox.gameObject.transform.localPosition.x;

        AnimationCurve curveY = new AnimationCurve();
        curveY.AddKey(0f, localY);
        curveY.AddKey(1f, localY + 10);
        curveY.AddKey(2f, localY);

        AnimationCurve curveX = new AnimationCurve();
        curveX.AddKey(0f, localX);
        curveX.AddKey(1f, localX);
        curveX.AddKey(2f, localX);

        curveY.SmoothTangents(0, 0.9f);
        curveY.SmoothTangents(1, 0.9f);
        curveY.SmoothTangents(2, 0.9f);


        AnimationClip clip = new AnimationClip();
        clip.legacy = true;
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", curveY);
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", curveX);

        anim.AddClip(clip, "move");
        anim.wrapMode = WrapMode.Loop;
    }

    /// <summary>
    /// Builds the clip on first use, detected by the box having no Animation component yet.
    /// </summary>
    private void PlayAnim(bool play = false)
    {
        if (randomBox.gameObject.GetComponent<Animation>() == null)
            SetAnim();

        if (play)
        {
            anim.Play("move");
        }
        else
        {
            anim.Stop("move");
        }
    }
    #endregion
}
