/*
 * Holds the intro for one second after the panel opens, then opens the Ingame Panel.
 * SkipIntroAnimation stops that wait and opens the Ingame Panel at once, and runningIntroAnimation
 * reports whether the wait is still going.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroAnimationPanel : GummyGuiPanel
{
    Coroutine introAnimation;
    bool isRunningIntroAnimation = true;

    public bool runningIntroAnimation
    {
        get
        {
            return isRunningIntroAnimation;
        }
    }

    public void SkipIntroAnimation()
    {
        // The null check covers a skip made before OnOpened has started the coroutine.
        if(introAnimation != null)
        {
            StopCoroutine(introAnimation);
        }
        isRunningIntroAnimation = false;
        GummyPanelManager.Instance.OpenPanel("Ingame Panel", null);
    }

    override internal protected void OnOpened(Dictionary<object, object> messages = null)
    {
        base.OnOpened(messages);
        introAnimation = StartCoroutine(StartIngamePanel());
    }

    private IEnumerator StartIngamePanel()
    {
        isRunningIntroAnimation = true;
        yield return new WaitForSeconds(1f);
        isRunningIntroAnimation = false;
        GummyPanelManager.Instance.OpenPanel("Ingame Panel", null);
    }
}
