/*
 * Runs the lucky spin button while it is enabled. It refreshes the label and the clover total each
 * frame, bobs the clover image with a looping animation built in code, and, once the tutorial is
 * completed, places the hidden clover on one of the levels that have stars. Each coroutine first
 * waits for SaveManager.Instance to exist. GetTimer and GetCloverTimer are started by name so that
 * OnDisable can stop them by name.
 */
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LuckySpinButtonController : MonoBehaviour {

    public GameObject cloverImage;
    public Text normalText;
    public Text totalClover;

    Animation anim;
    float localY, localX;

    /// <summary>
    /// Ids of levels with at least one star; the clover map is drawn from this pool.
    /// </summary>
    List<string> mapIDs = new List<string>();
    private void OnEnable()
    {
        StartCoroutine(SetCloverMap());
        StartCoroutine("GetTimer");
        PlayAnim();
    }

    private void OnDisable()
    {
        StopCoroutine("GetTimer");
        StopCoroutine("GetCloverTimer");
        PlayAnim(false);
    }

    IEnumerator GetTimer()
    {
        while(SaveManager.Instance == null)
        {
            yield return null;
        }
        while (true)
        {
            // Once giftTimer has passed, the label offers a spin for watching an ad; before then
            // it shows the plain lucky spin text.
            if (SaveManager.Instance.GetPlayerData().giftTimer < DateTime.Now)
            {
                normalText.text = LanguageManager.Instance.GetTextValue("LuckySpin.WatchAdForSpin");
            }
            else
            {
                normalText.text = LanguageManager.Instance.GetTextValue("LuckySpin.LuckySpin");
            }
            totalClover.text = SaveManager.Instance.GetPlayerData().totalClover.ToString();
            yield return null;
        }
    }

    public void OpenLuckySpinPanel()
    {
        // Opens the spin panel unless it is already the open panel.
        if (!GummyPanelManager.Instance.GetCurrentlyOpenPanelID().Equals("SpinPanel"))
        {
            GummyPanelManager.Instance.OpenPanel("SpinPanel", null); 
        }
    }

    void SetAnim()
    {
        // The curves span two seconds: y rises 10 units above the start position at one second and
        // returns at two, while x stays fixed. Smoothing the three keys rounds the motion, and the
        // loop wrap mode repeats it.
        cloverImage.gameObject.AddComponent<Animation>();
        anim = cloverImage.gameObject.GetComponent<Animation>();
        localY = cloverImage.gameObject.transform.localPosition.y;
        localX = cloverImage.gameObject.transform.localPosition.x;
        AnimationCurve curveY = new AnimationCurve();
        curveY.AddKey(0, localY);
        curveY.AddKey(1, localY + 10f);
        curveY.AddKey(2, localY);
        AnimationCurve curveX = new AnimationCurve();
        curveX.AddKey(0, localX);
        curveX.AddKey(1, localX);
        curveX.AddKey(2, localX);
        curveY.SmoothTangents(0, 0.9f);
        curveY.SmoothTangents(1, 0.9f);
        curveY.SmoothTangents(2, 0.9f);
        AnimationClip clip = new AnimationClip();
        // The clip is marked legacy so it can be played through the Animation component.
        clip.legacy = true;
        clip.SetCurve("", typeof(Transform), "localPosition.y", curveY);
        clip.SetCurve("", typeof(Transform), "localPosition.x", curveX);
        anim.AddClip(clip, "move");
        anim.wrapMode = WrapMode.Loop;
    }

    void PlayAnim(bool play = true)
    {
        // The animation is built on first use, detected by the Animation component not existing
        // yet; this first use can also come from OnDisable.
        if (cloverImage.gameObject.GetComponent<Animation>() == null)
        {
            SetAnim();
        }
        if (play)
        {
            anim.Play("move");
        }
        else
        {
            anim.Stop("move");
        }
    }

    IEnumerator SetCloverMap()
    {
        while(SaveManager.Instance == null)
        {
            yield return null;
        }
        if (SaveManager.Instance.GetPlayerData().tutorialCompleted)
        {
            mapIDs = new List<string>();
            foreach (var sectionData in SaveManager.Instance.GetMapData().sectionDataList)
            {
                foreach (var levelData in sectionData.levelDataList)
                {
                    // Example: six levels with stars start the clover timer, while five or fewer
                    // never place a clover.
                    if (levelData.achievedStars > 0)
                    {
                        mapIDs.Add(levelData.id);
                    }
                }
            }
            if(mapIDs.Count > 5)
            {
                StartCoroutine("GetCloverTimer");
            }
        }
    }

    IEnumerator GetCloverTimer()
    {
        while (SaveManager.Instance == null)
        {
            yield return null;
        }
        while (true)
        {
            // The loop waits frame by frame until cloverTimer has passed, handles that expiry
            // once, and then ends with break.
            if (SaveManager.Instance.GetPlayerData().cloverTimer < DateTime.Now)
            {
                // cloverTime is in seconds, turned into ticks by TicksPerSecond. If the timer ran
                // out over one full period ago, a new clover is placed, the timer restarts and a
                // missed clover is counted.
                if(SaveManager.Instance.GetPlayerData().cloverTimer < DateTime.Now.Subtract(new TimeSpan((long)(PluginManager.cloverTime) * TimeSpan.TicksPerSecond)))
                {
                    SaveManager.Instance.GetPlayerData().canFindClover = true;
                    SaveManager.Instance.GetPlayerData().cloverTimer = DateTime.Now.AddSeconds(PluginManager.cloverTime);
                    SaveManager.Instance.GetPlayerData().cloverMapId = mapIDs[UnityEngine.Random.Range(0, mapIDs.Count)];
                    SaveManager.Instance.GetPlayerData().missedClover++;
                    SaveManager.Instance.GetPlayerData().missedCloverOnMap = 0;
                    break;
                }
                // Within one period of expiry, a clover is placed only if none can be found yet;
                // it goes on a new random map and the timer is left alone. Example: with a
                // cloverTime of 3600, a timer that ran out 10 minutes ago lands here, while one
                // that ran out two hours ago took the branch above.
                if (!SaveManager.Instance.GetPlayerData().canFindClover)
                {
                    SaveManager.Instance.GetPlayerData().cloverMapId = mapIDs[UnityEngine.Random.Range(0, mapIDs.Count)];
                    SaveManager.Instance.GetPlayerData().missedCloverOnMap = 0;
                    SaveManager.Instance.GetPlayerData().canFindClover = true;
                }
                break;
            }
            yield return null;
        }
    }
}
