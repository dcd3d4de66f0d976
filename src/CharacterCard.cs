using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item card of the customization panel. Tapping it puts the item on the model, swaps it in or
/// takes it off; the card shows the item's price, whether it is video only, locked or new, and is
/// coloured by the panel when equipped or bought.
/// </summary>
public class CharacterCard : MonoBehaviour
{
    public CharacterGraphicsData graphicsData;
    [HideInInspector]
    public CharacterCustomizationPanelController controller;

    // Everything that is drawn; SetAlphaLines hides it when the card is far off the list.
    public GameObject rootObject;
    public Image backgroundImage;
    public Image itemImage;
    public Image eyes;
    public Image candyImage;
    public Text costText;
    public Image videoImage;
    public Image lockImage;
    public Text newText;
    public Image selectedImage;
    public Color defaultColor = Color.white;

    public void Initialize(CharacterGraphicsData data)
    {
        graphicsData = data;
        // Named after its item, so the card can be told apart from its clones.
        gameObject.name = data.id;
        itemImage.sprite = data.sprite;
        costText.text = data.cost.ToString();
        // A bought item shows no price; a video only item shows the video sign instead of candy.
        candyImage.gameObject.SetActive(!data.itemBought && !data.videoExclusiveItem);
        costText.gameObject.SetActive(!data.itemBought && !data.videoExclusiveItem);
        videoImage.gameObject.SetActive(!data.itemBought && data.videoExclusiveItem);
        lockImage.gameObject.SetActive(!data.itemUnlocked);
        newText.gameObject.SetActive(data.isNewItem && data.itemUnlocked);
    }

    /// <summary>
    /// The card's tap. A locked item cannot be worn until its level is completed. A bought item is
    /// saved on the character at once; a preview is saved only when it is bought.
    /// </summary>
    public void OnCardClicked()
    {
        if (!graphicsData.itemUnlocked)
        {
            return;
        }
        controller.selectedCard = this;
        controller.EquipSelectedItem();
        if (graphicsData.itemBought)
        {
            controller.Save(GetCategoryType());
        }
        // The buy or video button follows what is now worn in the category.
        controller.RefreshShopButton();
    }

    public void EquipThisCard()
    {
        controller.SetItem(graphicsData, controller.model.GetSpriteWithCategory(GetCategoryType()), this, true);
    }

    /// <summary>
    /// The card is no longer worn: its highlight goes until the panel colours it again.
    /// </summary>
    public void DeactiveCard()
    {
        selectedImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Null gives the default material back.
    /// </summary>
    public void ChangeMaterials(Material cardMaterial, Material itemMaterial)
    {
        backgroundImage.material = cardMaterial;
        itemImage.material = itemMaterial;
    }

    CharacterCustomizationPanelController.CategoryType GetCategoryType()
    {
        switch (graphicsData.layer)
        {
            case CharacterGraphicsData.OverrideLayer.Glass:
                return CharacterCustomizationPanelController.CategoryType.glass;
            case CharacterGraphicsData.OverrideLayer.Accessory:
                return CharacterCustomizationPanelController.CategoryType.accessory;
            default:
                return CharacterCustomizationPanelController.CategoryType.headwear;
        }
    }
}
