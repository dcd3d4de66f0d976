/*
 * Steps through a sprite list on this object's SpriteRenderer, or on a UI Image when there is no
 * renderer. StartPlaying rewinds to the first sprite and enables the component, and Update then
 * moves on one sprite each time the timer passes nextStateTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cycles this object's SpriteRenderer (or Image) through sprites, one every nextStateTime seconds,
/// in a loop while enabled.
/// </summary>
public class SpriteAnimator : MonoBehaviour {

    public List<Sprite> sprites = new List<Sprite>();
    public float nextStateTime = 0.1f;

    int currentIndex;
    float timer;

    public void StartPlaying() {
        currentIndex = 0;
        timer = 0f;
        enabled = true;
        ShowCurrent();
    }

    void Update() {
        if (sprites.Count == 0) {
            return;
        }
        timer += Time.deltaTime;
        if (timer >= nextStateTime) {
            // Subtracting keeps the overshoot: with nextStateTime 0.1 and timer 0.13, the extra
            // 0.03 carries into the next frame.
            timer -= nextStateTime;
            currentIndex = (currentIndex + 1) % sprites.Count;
            ShowCurrent();
        }
    }

    void ShowCurrent() {
        if (sprites.Count == 0) {
            return;
        }
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null) {
            spriteRenderer.sprite = sprites[currentIndex];
        } else if (GetComponent<Image>() != null) {
            GetComponent<Image>().sprite = sprites[currentIndex];
        }
    }
}
