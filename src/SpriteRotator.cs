using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The carousel of the customization panel: one ModellCharacterSprite per character, stood round a
/// circle. A drag spins it and the character that comes to the front is the one being dressed; let
/// go, the spin dies away and the carousel settles with the panel's character in front.
/// </summary>
public class SpriteRotator : MonoBehaviour
{
    private static SpriteRotator instance;
    public static SpriteRotator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SpriteRotator>();
            }
            return instance;
        }
    }

    public ModellCharacterSprite modellPrefab;
    public float radius = 3f;
    // Degrees turned per second for each unit of velocity.
    public float degreesPerVelocity = 60f;
    // How quickly a spin dies away once it is no longer pushed.
    public float friction = 4f;
    // Below this velocity a spin that was let go settles on a character.
    public float settleVelocity = 0.2f;
    public float settleSpeed = 8f;

    [HideInInspector]
    public List<ModellCharacterSprite> createdObjects = new List<ModellCharacterSprite>();
    [HideInInspector]
    public int currentlySelectedCharIndex;
    [HideInInspector]
    public bool beingDragged;

    float angle;
    float velocity;

    void Awake()
    {
        instance = this;
        // One model per character, dressed as the save has it.
        for (int i = 0; i < CharacterConfigDatabase.Instance.characters.Count; i++)
        {
            ModellCharacterSprite modell = Instantiate(modellPrefab, transform);
            createdObjects.Add(modell);
            modell.Initialize(CharacterConfigDatabase.Instance.characters[i].color,
                SaveManager.Instance.GetCharacterGraphicsData(i, CharacterCustomizationPanelController.CategoryType.headwear),
                SaveManager.Instance.GetCharacterGraphicsData(i, CharacterCustomizationPanelController.CategoryType.accessory),
                SaveManager.Instance.GetCharacterGraphicsData(i, CharacterCustomizationPanelController.CategoryType.glass));
        }
        PlaceModells();
    }

    void Update()
    {
        float step = 360f / createdObjects.Count;
        angle += velocity * degreesPerVelocity * Time.deltaTime;
        velocity = Mathf.Lerp(velocity, 0f, friction * Time.deltaTime);
        if (beingDragged || Mathf.Abs(velocity) >= settleVelocity)
        {
            // While it spins, the character passing the front becomes the one being dressed.
            int front = Mathf.RoundToInt(angle / step) % createdObjects.Count;
            if (front < 0)
            {
                front += createdObjects.Count;
            }
            if (front != CharacterCustomizationPanelController.Instance.characterIndex)
            {
                CharacterCustomizationPanelController.Instance.ButtonNextCharacter(front);
            }
        }
        else
        {
            // Settles on the panel's character, also when it was switched without a drag.
            velocity = 0f;
            float targetAngle = angle + Mathf.DeltaAngle(angle, CharacterCustomizationPanelController.Instance.characterIndex * step);
            angle = Mathf.Lerp(angle, targetAngle, settleSpeed * Time.deltaTime);
        }
        currentlySelectedCharIndex = CharacterCustomizationPanelController.Instance.characterIndex;
        PlaceModells();
    }

    /// <summary>
    /// Character i stands i steps round the circle; the one at the carousel's angle is in front,
    /// nearest the camera.
    /// </summary>
    void PlaceModells()
    {
        float step = 360f / createdObjects.Count;
        for (int i = 0; i < createdObjects.Count; i++)
        {
            float theta = (i * step - angle) * Mathf.Deg2Rad;
            createdObjects[i].transform.localPosition = new Vector3(Mathf.Sin(theta) * radius, 0f, (1f - Mathf.Cos(theta)) * radius);
        }
    }

    public void SetVelocity(float newVelocity)
    {
        velocity = newVelocity;
    }

    /// <summary>
    /// Shows the panel's selected style on every model: at once when usePreview is set, otherwise
    /// each model dissolves into it.
    /// </summary>
    public void RefreshCharacterStyles(bool usePreview)
    {
        foreach (ModellCharacterSprite modell in createdObjects)
        {
            modell.RefreshStyle(usePreview);
        }
    }

    public ModellCharacterSprite GetModellByIndex(int index)
    {
        return createdObjects[index];
    }

    public void ReRollCharacterAnimations()
    {
        foreach (ModellCharacterSprite modell in createdObjects)
        {
            modell.ReRollAnimation();
        }
    }

    /// <summary>
    /// Dresses every model again as the save has it, dropping what was only previewed.
    /// </summary>
    public void ReInitializeFromSave()
    {
        for (int i = 0; i < createdObjects.Count; i++)
        {
            createdObjects[i].ReInitalizeFromSave(SaveManager.Instance.GetCharacterGraphicsData(i, CharacterCustomizationPanelController.CategoryType.headwear),
                SaveManager.Instance.GetCharacterGraphicsData(i, CharacterCustomizationPanelController.CategoryType.accessory),
                SaveManager.Instance.GetCharacterGraphicsData(i, CharacterCustomizationPanelController.CategoryType.glass));
        }
    }
}
