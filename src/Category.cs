using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One category of the customization panel (headwear, glasses, accessories or styles): its card
/// list, the sample card the list is cloned from, and the badge on its tab that tells of new items.
/// </summary>
public class Category : MonoBehaviour
{
    public ScrollRect scrollRect;
    public ScrollRectSnap scrollRectSnap;
    public CharacterCard sampleCharacterCard;
    public Image notificationImage;

    [HideInInspector]
    public List<CharacterCard> initializedCards = new List<CharacterCard>();

    /// <summary>
    /// Shows the category's list and reports its scrolling to the given callbacks.
    /// </summary>
    public void Active(Action<int> start, Action<int> scrolling, Action<int> end)
    {
        scrollRect.gameObject.SetActive(true);
        scrollRectSnap.StartScrollingEvent += start;
        scrollRectSnap.ScrollingEvent += scrolling;
        scrollRectSnap.EndScrollingEvent += end;
    }

    /// <summary>
    /// Hides the list and stops reporting to the callbacks that Active hooked.
    /// </summary>
    public void Deactive(Action<int> start, Action<int> scrolling, Action<int> end)
    {
        scrollRectSnap.StartScrollingEvent -= start;
        scrollRectSnap.ScrollingEvent -= scrolling;
        scrollRectSnap.EndScrollingEvent -= end;
        scrollRect.gameObject.SetActive(false);
    }
}
