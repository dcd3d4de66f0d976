using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dressed character drawn in the GUI: body and head tinted with the character's color, and the
/// headwear, accessory and glasses it wears. A slot with no sprite is hidden.
/// </summary>
public class UICharacter : MonoBehaviour
{
    public Image body;
    public Image head;
    public Image eyes;
    public Image mouth;
    public Image accessories;
    public Image glasses;
    public Image headwear;

    public void Initialize(Color color, CharacterGraphicsData headwear, CharacterGraphicsData accessory, CharacterGraphicsData glasses)
    {
        body.color = color;
        head.color = color;

        SetItem(accessories, accessory);
        SetItem(this.glasses, glasses);
        SetItem(this.headwear, headwear);

        // Any item can hide the eyes or mouth, for example a mask.
        eyes.gameObject.SetActive(!(headwear.isDisableEyes || accessory.isDisableEyes || glasses.isDisableEyes));
        mouth.gameObject.SetActive(!(headwear.isDisableMouth || accessory.isDisableMouth || glasses.isDisableMouth));
    }

    void SetItem(Image image, CharacterGraphicsData item)
    {
        image.sprite = item.sprite;
        image.gameObject.SetActive(item.sprite != null);
    }
}
