/*
 * Drives one part of a timed gameplay modifier (anti-gravity, light speed or jet pack) made of
 * sibling pickups under a shared parent. An Activator starts the modifier and tags the parent
 * "ActivatedPickUp". A Deactivator ends the modifier only once the parent has that tag. Notifiers
 * sit one level deeper and pulse the global character brightness as the end approaches. The
 * parent's tag is the only state shared between the parts. In endless mode the parts are hidden
 * instead of destroyed, so ResetModifier can restore them.
 */
using UnityEngine;
using System.Collections;

public class GamePlayModifierPickUp : MonoBehaviour
{
    public delegate void DeactivateCallBack(bool onoff);
    public GamePlayModifierPickUpTypes pickUpType;
    public ModifierFunctionality functionality;

    public enum GamePlayModifierPickUpTypes { AntiGravity, LightSpeed, JetPack }
    public enum ModifierFunctionality { Activator, Deactivator, Notifier}

    private float brightnessValue = 0f;

    void OnTriggerEnter2D(Collider2D other) {

        // Only the leading player triggers a pickup; followers pass through.
        if (other.CompareTag("Player") && other.gameObject == CharacterHandler.Instance.leadingPlayer.gameObject) {

            if (functionality == ModifierFunctionality.Activator) {
                Activate(pickUpType, other.GetComponent<CharacterMover>().runningDirection, other);
            }
            else if (functionality == ModifierFunctionality.Deactivator && transform.parent.CompareTag("ActivatedPickUp")) {
                DeActivate(pickUpType, other.GetComponent<CharacterMover>().runningDirection);
            }
            else if (functionality == ModifierFunctionality.Notifier && transform.parent.parent.CompareTag("ActivatedPickUp")) {
                Notify();
            }
        }
    }

    void Activate(GamePlayModifierPickUpTypes type, int runningDirection, Collider2D other) {
        // The parent is tagged before this Activator is hidden or destroyed, because later
        // triggers depend on the tag.
        transform.parent.tag = "ActivatedPickUp";
        switch (type) {
            case GamePlayModifierPickUpTypes.AntiGravity: {
                    // The gravity point starts inversion at the player's x. The Deactivator later
                    // adds a point with false at its own x to end it.
                    GravityChangePoint gravityPoint = new GravityChangePoint(other.transform.position.x, true, runningDirection);
                    CharacterHandler.Instance.GravityChangePointAdded(gravityPoint);
                    break;
                }
            case GamePlayModifierPickUpTypes.LightSpeed: {
                    GameStateController.Instance.OnLightSpeedPickUp(true);
                    break;
                }
            case GamePlayModifierPickUpTypes.JetPack: {
                    GameStateController.Instance.OnJetPackPickUp(true);
                    break;
                }
        }
        if (PluginManager.endlessModeOn) {
            gameObject.SetActive(false);
        } else {
            Destroy(gameObject);
        }
    }

    void DeActivate(GamePlayModifierPickUpTypes type, int runningDirection) {
        

        switch (type) {
            case GamePlayModifierPickUpTypes.AntiGravity: {
                    RemoveSign();
                    // ZeroBrightness fades the global _CharacterBrightness toward 0 over 0.25
                    // seconds. The Notifiers' pulse coroutines stop when those objects are hidden
                    // or destroyed below.
                    StartCoroutine(ZeroBrightness());
                    GravityChangePoint gravityPoint = new GravityChangePoint(transform.position.x, false, runningDirection);
                    CharacterHandler.Instance.GravityChangePointAdded(gravityPoint);
                    break;
                }
            case GamePlayModifierPickUpTypes.LightSpeed: {
                    RemoveSign();
                    StartCoroutine(ZeroBrightness());
                    GameStateController.Instance.OnLightSpeedPickUp(false);
                    break;
                }
            case GamePlayModifierPickUpTypes.JetPack: {
                    RemoveSign();
                    StartCoroutine(ZeroBrightness());
                    GameStateController.Instance.OnJetPackPickUp(false);
                    break;
                }
        }

        // Disables every Deactivator so the end triggers once, then removes the Notifiers (hidden in
        // endless mode, which reuses them through ResetModifier).
        GamePlayModifierPickUp[] pickUps = transform.parent.GetComponentsInChildren<GamePlayModifierPickUp>();

        foreach(GamePlayModifierPickUp pickUp in pickUps) {
            if(pickUp.functionality == ModifierFunctionality.Deactivator) {
                pickUp.GetComponent<BoxCollider2D>().enabled = false;
            }
        }

        pickUps = transform.parent.GetComponentsInChildren<GamePlayModifierPickUp>();

        foreach (GamePlayModifierPickUp pickUp in pickUps) {
            if (pickUp.functionality == ModifierFunctionality.Notifier) {
                if (PluginManager.endlessModeOn) {
                    pickUp.gameObject.SetActive(false);
                } else {
                    Destroy(pickUp.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Endless mode reuses the deactivator through ResetModifier, so its sign (the first child) is
    /// hidden rather than destroyed.
    /// </summary>
    void RemoveSign() {
        if (PluginManager.endlessModeOn) {
            transform.GetChild(0).gameObject.SetActive(false);
        } else {
            Destroy(transform.GetChild(0).gameObject);
        }
    }

    void Notify() {

        StartCoroutine(PulseCharacter());
        // Disabling the trigger keeps a second overlap from starting another pulse coroutine.
        GetComponent<BoxCollider2D>().enabled = false;
    }

    IEnumerator PulseCharacter() {

        float tarValue = 0.8f;
        float period = ConfigDatabase.Instance.GravityPickUpBlinkingPeriod;

        float defDistance = transform.localPosition.x;

        while (true) {

            // The target alternates between 0 and 0.8. It starts at 0.8, so the first half-cycle
            // ramps from 0 up to 0.8.
            tarValue = 0.8f - tarValue;

            float timer = 0f;
            while (timer < period) {

                timer += Time.deltaTime;
                // The ramp always takes 0.25 seconds regardless of period. Mathf.Lerp clamps t, so
                // for longer periods the value holds at the end until the half-cycle finishes.
                brightnessValue = Mathf.Lerp(tarValue, 0.8f - tarValue, timer / 0.25f);
                Shader.SetGlobalFloat("_CharacterBrightness", brightnessValue);
                yield return null;
            }

            if (CharacterHandler.Instance.leadingPlayer != null) {
                // The period is recomputed from the player's distance relative to this Notifier's
                // starting local x. For example, with a base period of 1 and a distance equal to
                // |defDistance|, the period becomes 1 - 0.4 = 0.6.
                period = ConfigDatabase.Instance.GravityPickUpBlinkingPeriod - ConfigDatabase.Instance.GravityPickUpBlinkingPeriod * 0.4f * (Vector2.Distance(CharacterHandler.Instance.leadingPlayer.transform.position, transform.position) / Mathf.Abs(defDistance));

                // Keeps the period at no less than 10% of the base, for example 0.1 when the base
                // is 1.
                period = Mathf.Clamp(period, ConfigDatabase.Instance.GravityPickUpBlinkingPeriod * 0.1f, Mathf.Infinity);
            }
            else {
                // Without a leading player the pulsing ends.
                yield break;
            }
        }
    }

    IEnumerator ZeroBrightness() {

        float timer = 0f;
        float defValue = brightnessValue;

        // The <= condition lets the last step reach t of 1 or more. Lerp clamps t, so the
        // brightness ends at exactly 0.
        while (timer <= 0.25f) {

            timer += Time.deltaTime;
            brightnessValue = Mathf.Lerp(defValue, 0f, timer / 0.25f);
            Shader.SetGlobalFloat("_CharacterBrightness", brightnessValue);
            yield return null;
        }
    }

    /// <summary>
    /// An activator is shown again; a deactivator gets back the trigger and the sign that DeActivate
    /// took, and the Notifiers are shown again with their triggers.
    /// </summary>
    public void ResetModifier() {
        gameObject.SetActive(true);
        if (functionality == ModifierFunctionality.Deactivator) {
            GetComponent<BoxCollider2D>().enabled = true;
            transform.GetChild(0).gameObject.SetActive(true);
            // Passing true includes the Notifiers that DeActivate hid, which a plain lookup would
            // skip.
            foreach (GamePlayModifierPickUp pickUp in transform.parent.GetComponentsInChildren<GamePlayModifierPickUp>(true)) {
                if (pickUp.functionality == ModifierFunctionality.Notifier) {
                    pickUp.gameObject.SetActive(true);
                    pickUp.GetComponent<BoxCollider2D>().enabled = true;
                }
            }
        }
    }
}
