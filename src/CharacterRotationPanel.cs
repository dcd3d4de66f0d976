/*
 * Turns drags on a UI panel into spin velocity on the shared SpriteRotator. It also flags the
 * rotator as dragged while the drag lasts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterRotationPanel : MonoBehaviour, IDragHandler, IPointerDownHandler, IEndDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
        SpriteRotator.Instance.beingDragged = true;
        // The sign is flipped and the value scaled, so a 10-pixel drag to the left gives a
        // velocity of +1.
        SpriteRotator.Instance.SetVelocity(-eventData.delta.x * 0.1f);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        SpriteRotator.Instance.beingDragged = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
      
        SpriteRotator.Instance.SetVelocity(-eventData.delta.x * 0.1f);
    }


}
