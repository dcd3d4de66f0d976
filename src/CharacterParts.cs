using UnityEngine;

/// <summary>
/// The sprite layers of a runner: body, head and face, and the items it wears on top of them.
/// </summary>
public class CharacterParts : MonoBehaviour
{
    public SpriteRenderer body;
    public SpriteRenderer head;
    public SpriteRenderer eyes;
    public SpriteRenderer mouth;
    public SpriteRenderer accessories;
    public SpriteRenderer glasses;
    public SpriteRenderer headwear;

    /// <summary>
    /// Squashed and stretched by the jump animation; the parts above hang under it.
    /// </summary>
    public GameObject pivotChangerObj;

    public float ZDifference = 0.01f;

    /// <summary>
    /// Puts on the items; an empty slot (an item with no sprite) shows nothing. An item may hide the
    /// eyes or the mouth, and each item sits in front of the face by its layer.
    /// </summary>
    public void InitalizeLook(CustomizationItems items)
    {
        eyes.gameObject.SetActive(true);
        mouth.gameObject.SetActive(true);
        foreach (CharacterGraphicsData item in new[] { items.accessory, items.glass, items.headwear })
        {
            if (item.isDisableEyes)
            {
                eyes.gameObject.SetActive(false);
            }
            if (item.isDisableMouth)
            {
                mouth.gameObject.SetActive(false);
            }
        }

        PutOn(accessories, items.accessory);
        PutOn(glasses, items.glass);
        PutOn(headwear, items.headwear);
    }

    void PutOn(SpriteRenderer slot, CharacterGraphicsData item)
    {
        slot.sprite = item.sprite;
        // Accessory below glasses below headwear, all in front of the head.
        Vector3 local = slot.transform.localPosition;
        slot.transform.localPosition = new Vector3(local.x, local.y, -ZDifference * (2 + (int)item.layer));
    }
}
