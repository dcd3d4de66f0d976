/*
 * Shows and hides three boost indicator panels. The speed and jetpack panels respond to pickup
 * events from GameStateController, and those handlers are subscribed only while this component is
 * enabled. The anti-gravity panel instead follows the leading player's gravity flag, which is
 * polled every frame. All three panels are hidden through the DisablePanel coroutine, which plays
 * an exit animation first.
 */
using UnityEngine;
using System.Collections;

public class BoostIndicatorPanel : MonoBehaviour
{

    public GameObject antiGravityPanel, jetPackPAnel, speedPanel;

    private bool antiGravityActivated = false;
    private bool antiGravityIndicatorShown = false;

    // Use this for initialization
    void OnEnable()
    {
        // When the UI is switched off, the object deactivates before subscribing. The OnDisable
        // that follows then removes handlers that were never added, which C# treats as a no-op.
        if (!PluginManager.showUI)
        {
            gameObject.SetActive(false);
            return;
        }
        GameStateController.Instance.OnLightSpeedPickUp += SpeedActivation;
        GameStateController.Instance.OnJetPackPickUp += JetPackActivation;
    }

    void OnDisable()
    {
        GameStateController.Instance.OnLightSpeedPickUp -= SpeedActivation; 
        GameStateController.Instance.OnJetPackPickUp -= JetPackActivation;
    }

    void Start()
    {
        // All three panels start hidden and appear only when a pickup or a gravity change turns
        // them on.
        antiGravityPanel.gameObject.SetActive(false);
        jetPackPAnel.gameObject.SetActive(false);
        speedPanel.gameObject.SetActive(false);
    }

    void Update()
    {
        // Without a leading player, the last known gravity state is kept, so the indicator does
        // not flicker off.
        if (CharacterHandler.Instance.leadingPlayer != null)
        {
            antiGravityActivated = CharacterHandler.Instance.leadingPlayer.gravityInversed;
        }

        // turn it on when an item is picked up
        if (antiGravityActivated && !antiGravityIndicatorShown)
        {
            // antiGravityIndicatorShown records the state last applied, so each branch runs once
            // per change rather than every frame.
            antiGravityIndicatorShown = true;
            AntiGravityActivation(true);
        }

        // turn off indicator when gravity is normal again
        if (!antiGravityActivated && antiGravityIndicatorShown)
        {
            antiGravityIndicatorShown = false;
            AntiGravityActivation(false);
        }
    }

    /// <summary>
    /// Event handler: true shows the panel and cancels any pending exit; false starts the timed
    /// fade-out.
    /// </summary>
    void SpeedActivation(bool onoff)
    {
        if (onoff)
        {
            speedPanel.SetActive(true);
            speedPanel.GetComponent<Animator>().SetBool("Disappear", false);
        }
        else 
        {
            StartCoroutine(DisablePanel(speedPanel));
        }
    }

    void JetPackActivation(bool onoff)
    {
        if (onoff)
        {
            jetPackPAnel.SetActive(true);
            jetPackPAnel.GetComponent<Animator>().SetBool("Disappear", false);
        }
        else
        {
            StartCoroutine(DisablePanel(jetPackPAnel));
        }
        
    }

    void AntiGravityActivation(bool onoff)
    {
        if (onoff)
        {
            antiGravityPanel.SetActive(true);
            antiGravityPanel.GetComponent<Animator>().SetBool("Disappear", false);
        }
        else
        {
            StartCoroutine(DisablePanel(antiGravityPanel));
        }
    }

    /// <summary>
    /// Plays the disappear animation for one second, then resets the flag so the panel can reappear
    /// cleanly next time. A pickup within that second has cleared the flag and keeps the panel.
    /// </summary>
    IEnumerator DisablePanel(GameObject panel)
    {
        Animator anim = panel.GetComponent<Animator>();
        anim.SetBool("Disappear", true);
        yield return new WaitForSeconds(1.0f);
        if (!anim.GetBool("Disappear"))
            yield break;
        anim.SetBool("Disappear", false);
        panel.SetActive(false);
    }
}
