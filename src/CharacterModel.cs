/*
 * Drives a UI character built from layered images through a teleport recolor and idle animations.
 * PlayTeleportAnimation stores the new color, locks the character swap buttons and starts the
 * animator state. Animation events then call TeleportAnimationAlphaMinEvent to apply the color and
 * TeleportAnimationEndEvent to unlock the buttons half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterModel : MonoBehaviour
{
    public Image body;
    public Image head;
    public Image eyes;
    public Image mouth;
    public Image accessory;
    public Image headwear;
    public Image glass;

    public ParticleSystem particle;
   
    
    public Animator animator;
    public List<Button> characterSwapButtons;

    public const string animatorTeleport = "Teleport";
    public const string animatorWait = "Wait anim";

    public int maxWaitAnim = 2;
    Color newColor;

    /// <summary>
    /// The swap buttons stay disabled until TeleportAnimationEndEvent runs, so a new swap can't
    /// start mid-teleport.
    /// </summary>
    public void PlayTeleportAnimation(Color newColor)
    {
        this.newColor = newColor;
        foreach (var characterSwapButton in characterSwapButtons)
        {
            characterSwapButton.interactable = false;
        }

        animator.CrossFade(animatorTeleport, 0.1f);
        particle.startColor = newColor;
    }

    public void SetColor(Color newColor)
    {
        body.color = head.color = newColor;
    }

    public void TeleportAnimationAlphaMinEvent()
    {
        // Keeps the head's current alpha so the recolor doesn't undo the fade the animation is
        // applying.
        newColor.a = head.color.a;

        SetColor(newColor);
    }

    public void TeleportAnimationEndEvent()
    {
        StartCoroutine(EndTeleportAnimation());
    }

    public void EventDefaultAnimation()
    {
        // The integer Random.Range excludes its upper bound, so the +1 makes maxWaitAnim
        // reachable. With 2 this picks "Wait anim 0", "Wait anim 1" or "Wait anim 2".
        animator.CrossFade(animatorWait + " " + Random.Range(0, maxWaitAnim+1), 0.1f);
        
    }

    IEnumerator EndTeleportAnimation()
    {
        yield return new WaitForSeconds(0.5f);

        foreach (var characterSwapButton in characterSwapButtons)
        {
            characterSwapButton.interactable = true;
        }
    }
}
