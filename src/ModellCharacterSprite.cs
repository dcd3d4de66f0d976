/*
 * Renders one layered sprite character and animates switches between styles with a dissolve driven
 * by the material's _CutoffDistance. Initialize gives the character its own material copy, lays
 * out customization items with InitalizeLook and applies the selected style with InitalizeStyle.
 * RefreshStyle runs StyleChangeAnimation, which dissolves out, swaps the style and dissolves back
 * in. If RefreshStyle is called again mid-change, RestoreChangeAnimation plays the change
 * backwards. The two coroutines pass their progress through reverseValue and timeStartedWaiting,
 * so that reversing and then re-forwarding resumes from the same point. Each character starts
 * after a delay based on its distance from the selected one in SpriteRotator, and waits at the end
 * so all characters finish together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModellCharacterSprite : MonoBehaviour
{
    public Material mat;

    public SpriteRenderer body;
    public SpriteRenderer head;
    public SpriteRenderer eyes;
    public SpriteRenderer mouth;
    public SpriteRenderer accessories;
    public SpriteRenderer glasses;
    public SpriteRenderer headwear;
    /// <summary>
    /// Override layers already given a depth in the current InitalizeLook call. A second item on
    /// the same layer is pushed further forward.
    /// </summary>
    List<CharacterGraphicsData.OverrideLayer> alreadyUsedLayers = new List<CharacterGraphicsData.OverrideLayer>();
    /// <summary>
    /// Number of GetZByLayer calls since the last InitalizeLook. It spaces items with no override
    /// layer.
    /// </summary>
    int ZCount;
    public string[] idleClipNames;
    public Sprite[] bodySprites;

    public Sprite[] earWiggleSpriteSheet;
    Sprite defaultBody, defaultMouth, defaultEyes;
    public float ZDifference = 0.1f;
    Color cachedColor = Color.white;
    public FaceEntry[] faceEntries; //skins altfaces
    /// <summary>
    /// Sprites before any style override, captured on the first InitalizeStyle call. Later calls
    /// can fall back to them when a style doesn't override.
    /// </summary>
    private FaceEntry[] originalFaceEntries;
    Sprite originalHead;
    Sprite[] originalBodies;
    public AnimationCurve animationCurve;
    public AnimationCurve animationCurve2;
    Coroutine skinAnimationCoroutine;
    Coroutine skinTransitionCoroutine;
    //operates on the base styles array
    int currentSkinindex;
    /// <summary>
    /// Style that was shown before the current change. RestoreChangeAnimation reapplies it. -1
    /// means none yet.
    /// </summary>
    int fromTransitionSkinIndex = -1;
    bool inSkinTransition;
    float originalMatValue;
    /// <summary>
    /// Time the current forward change began, backdated when resuming. RestoreChangeAnimation uses
    /// it to work out how far the change had got.
    /// </summary>
    float timeStartedWaiting;
    /// <summary>
    /// Timer of an interrupted transition. Non-zero tells StyleChangeAnimation to resume from that
    /// point instead of starting fresh.
    /// </summary>
    float reverseValue;
    float timeStoppedReversing;

    public void Initialize(Color color, CharacterGraphicsData headwear, CharacterGraphicsData accessory, CharacterGraphicsData glasses)
    {
        // The material is copied so each character's dissolve value changes independently.
        // OnDestroy frees the copy.
        mat = Instantiate(mat);
        InitalizeLook(new CustomizationItems { accessory = accessory, headwear = headwear, glass = glasses });
        body.material = mat;
        head.material = mat;
        eyes.material = mat;
        mouth.material = mat;
        accessories.material = mat;
        this.headwear.material = mat;
        this.glasses.material = mat;

        // Stored so later style refreshes reuse the same base color.
        cachedColor = color;
        InitalizeStyle(color);
    }

    void OnDestroy()
    {
        Destroy(mat);
    }
    public void InitalizeStyle(Color color, int customStyleIndex = -1)
    {
        if (originalFaceEntries == null)
        {
            originalFaceEntries = faceEntries;
            originalHead = head.sprite;
            originalBodies = bodySprites;
        }

        // The panel's temporary selection is used unless the caller forces a style index, as
        // RestoreChangeAnimation does to go back.
        int targetSkinIndex = CharacterCustomizationPanelController.Instance.tempSelectedIndex;

        if (customStyleIndex != -1)
        {
            targetSkinIndex = customStyleIndex;
        }

        currentSkinindex = targetSkinIndex;
        CharacterSyleData data = SaveManager.Instance.GetGraphicsCollection().characterStyles[targetSkinIndex];

        //bodies
        if (data.modellHead.textureModType != CharacterSyleData.TextureModType.unchanged)
        {
            head.sprite = data.modellHead.sprite;
        }
        // Each part uses either the character color or the style's fixed tint, per the style's
        // flags. Without color difference, only the body and head are tinted.
        if (data.allowColorDifference)
        {
            eyes.color = data.colorAffectsEyes ? color : data.tintColor;
            body.color = data.colorAffectsBody ? color : data.tintColor;
            head.color = data.colorAffectsHead ? color : data.tintColor;
            mouth.color = data.colorAffectsMouth ? color : data.tintColor;
        }
        else
        {
            body.color = data.tintColor;
            head.color = data.tintColor;
        }
        faceEntries = !data.overrideOriginalFaces ? originalFaceEntries : data.faces;
        head.sprite = data.modellHead.textureModType != CharacterSyleData.TextureModType.unchanged ? data.modellHead.sprite : originalHead;
        bodySprites = !data.overrideOriginalModelArray ? originalBodies : data.modellBodies;
        // The first face entry and the first body are the style's resting look, so both arrays
        // need at least one element.
        eyes.sprite = faceEntries[0].eyeSprite;
        mouth.sprite = faceEntries[0].mouthSprite;
        body.sprite = bodySprites[0];
        // Any earlier ear-wiggle loop is stopped so restyling never leaves one swapping head
        // sprites.
        if (skinAnimationCoroutine != null)
        {
            StopCoroutine(skinAnimationCoroutine);
        }
        // Ear wiggling runs only for style 0, the style the wiggle frames belong to.
        if (targetSkinIndex == 0)
        {
            skinAnimationCoroutine = StartCoroutine(EarWiggling());
        }
        // Snapshot used by ResetDefaultSprites after random emotions.
        defaultBody = body.sprite;
        defaultEyes = eyes.sprite;
        defaultMouth = mouth.sprite;

        // The idle clip is re-rolled only when the selection differs from the style last
        // transitioned from and no index was forced. The clip starts at a random point so
        // characters don't move in sync.
        if (CharacterCustomizationPanelController.Instance.tempSelectedIndex != fromTransitionSkinIndex && customStyleIndex == -1)
        {
            Animator anim = GetComponent<Animator>();
            anim.Play(idleClipNames[UnityEngine.Random.Range(0, idleClipNames.Length)], 0, Random.Range(0f, 1f));
        }
    }
    /// <summary>
    /// With instantChange, state is reset and the style applied at once. Otherwise a second call
    /// during a transition reverses it, and a call outside one starts a new forward change.
    /// </summary>
    public void RefreshStyle(bool instantChange = false)
    {
        //if we're in a transition already, go into reverse mode. enter transition at the side, and animate from there
        if (instantChange)
        {
            inSkinTransition = false;
            timeStartedWaiting = 0;
            reverseValue = 0;
            timeStoppedReversing = 0;

            // A running transition would otherwise go on dissolving and reapplying styles.
            StopAllCoroutines();
            InitalizeStyle(cachedColor);
            fromTransitionSkinIndex = currentSkinindex;
            // 4 is the cutoff both dissolve phases start from and end at, so this shows the
            // character fully.
            mat.SetFloat("_CutoffDistance", 4);

            return;
        }
        if (inSkinTransition)
        {
            inSkinTransition = false;
            StopAllCoroutines();
            StartCoroutine(RestoreChangeAnimation());
        }
        else
        {
            StopAllCoroutines();
            skinTransitionCoroutine = StartCoroutine(StyleChangeAnimation());
        }
    }

    public void ReInitalizeFromSave(CharacterGraphicsData headwear, CharacterGraphicsData accessory, CharacterGraphicsData glasses)
    {
        InitalizeLook(new CustomizationItems() { accessory = accessory, headwear = headwear, glass = glasses });
        RefreshStyle(true);

        InitalizeStyle(cachedColor);

        // Item renderers whose sprite is null are hidden.
        this.headwear.gameObject.SetActive(this.headwear.sprite != null);
        accessories.gameObject.SetActive(accessories.sprite != null);
        this.glasses.gameObject.SetActive(this.glasses.sprite != null);
    }

    /// <summary>
    /// After a random 3–20 second pause, the ear frames play through twice at 0.08 s each. The head
    /// then rests on frame 1, so the sheet needs at least two frames.
    /// </summary>
    IEnumerator EarWiggling()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 20f));

            for (int i = 0; i < earWiggleSpriteSheet.Length; i++)
            {
                head.sprite = earWiggleSpriteSheet[i];
                yield return new WaitForSeconds(0.08f);
            }
            for (int i = 0; i < earWiggleSpriteSheet.Length; i++)
            {
                head.sprite = earWiggleSpriteSheet[i];
                yield return new WaitForSeconds(0.08f);
            }
            head.sprite = earWiggleSpriteSheet[1];
        }
    }
    IEnumerator StyleChangeAnimation()
    {
        bool continuing = false;
        // The start delay is 0.075 s per step from the selected character. For example, with 5
        // characters, the selected one at 3 and this one at 1, there are 3 steps and the delay is
        // 0.225 s.
        float portOutDelay = DetermineAnimationIndex(SpriteRotator.Instance.createdObjects.IndexOf(this)) * 0.075f;
        float timePassedSinceAnimationStarted = 0;
        inSkinTransition = true;
        // When resuming after a reversal, the start delay is skipped and the start time is
        // backdated. A later reversal then computes the same elapsed time.
        if (reverseValue == 0)
        {
            timeStartedWaiting = Time.timeSinceLevelLoad;
            yield return new WaitForSeconds(portOutDelay);
        }
        else
        {
            timePassedSinceAnimationStarted = reverseValue;
            continuing = true;
            reverseValue = 0;
            timeStartedWaiting = Time.timeSinceLevelLoad - timePassedSinceAnimationStarted - (portOutDelay);
        }
        float timer = timePassedSinceAnimationStarted;
        bool hadChangedSkinAlready = false;
        // From 0 to 1 s the character dissolves out, and from 1 to 2 s it dissolves back in. Each
        // curve is evaluated at twice the phase time.
        while (timer <= 2f)
        {
            if (timer <= 1f)
            {
                mat.SetFloat("_CutoffDistance", Mathf.Lerp(4, 0.25f, animationCurve.Evaluate(timer / 0.5f)));
            }
            else if (timer <= 2f)
            {
                if (!hadChangedSkinAlready)
                {
                    // Only the first created character refreshes the rotator color, so it happens
                    // once per change.
                    if (SpriteRotator.Instance.createdObjects.IndexOf(this) == 0)
                    {
                        CharacterCustomizationPanelController.Instance.RefreshRotatorColor();
                    }
                    hadChangedSkinAlready = true;

                    // A resumed change keeps the fromTransitionSkinIndex set before the reversal,
                    // so it still points at the original style.
                    if (!continuing)
                    {
                        fromTransitionSkinIndex = currentSkinindex;
                    }

                    InitalizeStyle(cachedColor);
                }
                mat.SetFloat("_CutoffDistance", Mathf.Lerp(0.25f, 4f, animationCurve2.Evaluate((timer - 1f) / 0.5f)));
            }

            timer += Time.deltaTime;
            yield return null;

        }
        // Waits out the rest of the slowest character's delay, so all characters finish together.
        // For example, with 5 characters and this delay at 0.225 s, it waits 0.3 − 0.225 = 0.075
        // s.
        yield return new WaitForSeconds(((SpriteRotator.Instance.createdObjects.Count - 1) * 0.075f) - portOutDelay);
        reverseValue = 0;
        inSkinTransition = false;
        fromTransitionSkinIndex = currentSkinindex;
    }

    /// <summary>
    /// Runs the change backwards from how far it had got. Passing back below 1 s puts back the
    /// previous style once. If the character was still in its start delay, the elapsed time is
    /// negative and only the waiting loop runs.
    /// </summary>
    IEnumerator RestoreChangeAnimation()
    {
        float shouldHaveWaited = DetermineAnimationIndex(SpriteRotator.Instance.createdObjects.IndexOf(this)) * 0.075f;
        float timePassedSinceAnimationStarted = Time.timeSinceLevelLoad - (timeStartedWaiting + shouldHaveWaited);

        float timer = timePassedSinceAnimationStarted;
        // reverseValue follows the timer, so a new forward change can pick up exactly where this
        // one is.
        reverseValue = timer;
        float originalReverseValue = reverseValue;
        bool hadChangedSkinAlready = false;
        while (timer >= 0)
        {
            if (timer <= 1f)
            {
                if (!hadChangedSkinAlready)
                {
                    hadChangedSkinAlready = true;
                    if (SpriteRotator.Instance.createdObjects.IndexOf(this) == 0)
                    {
                        CharacterCustomizationPanelController.Instance.RefreshRotatorColor();
                    }
                    InitalizeStyle(cachedColor, fromTransitionSkinIndex);
                }
                mat.SetFloat("_CutoffDistance", Mathf.Lerp(4, 0.25f, animationCurve.Evaluate(timer / 0.5f)));
            }

            else if (timer <= 2f)
            {
                mat.SetFloat("_CutoffDistance", Mathf.Lerp(0.25f, 4f, animationCurve2.Evaluate((timer - 1f) / 0.5f)));
            }

            timer -= Time.deltaTime;
            reverseValue = timer;
            yield return null;

        }
        //this will create a synchronization wall where the animations wait for each other to finish out at an earlier time. 
        //** The wall will be created based on the original timer value at the time the coroutine is stopped
        float synchronizerWaitingTime = Mathf.Clamp((2 - originalReverseValue), 0, float.PositiveInfinity);
        // For example, a reversal that began at 1.5 s waits a further 0.5 s here.
        float waitTimer = 0;

        while (waitTimer <= synchronizerWaitingTime)
        {
            waitTimer += Time.deltaTime;
            reverseValue -= Time.deltaTime;
            yield return null;
        }
        reverseValue = 0;

    }

    /// <summary>
    /// Counts forward steps from the selected character, wrapping around the list. With 5
    /// characters and the selected one at 3, index 4 gives 1 and index 1 gives 1 + 5 − 3 = 3.
    /// </summary>
    int DetermineAnimationIndex(int index)
    {
        int result = index;
        int count = SpriteRotator.Instance.createdObjects.Count;
        int currentlySelected = SpriteRotator.Instance.currentlySelectedCharIndex;

        if (index < currentlySelected)
        {
            result += count - currentlySelected;
        }

        else
        {
            result = index - currentlySelected;
        }
        return result;
    }

    /// <summary>
    /// Face and body are picked independently from the current style's arrays, which can give
    /// mismatched combinations.
    /// </summary>
    public void ChooseRandomEmotionWithRandomBody()
    {
        FaceEntry randomFace = faceEntries[Random.Range(0, faceEntries.Length)];
        eyes.sprite = randomFace.eyeSprite;
        mouth.sprite = randomFace.mouthSprite;

        body.sprite = bodySprites[Random.Range(0, bodySprites.Length)];
    }

    public void ResetDefaultSprites()
    {
        body.sprite = defaultBody;
        eyes.sprite = defaultEyes;
        mouth.sprite = defaultMouth;
    }
    /// <summary>
    /// Missing items are replaced by empty data, so sprite, layer and flag reads still work. Any
    /// item can hide the eyes or mouth. The eyes, mouth and head share one depth offset, and items
    /// are stacked in front of them.
    /// </summary>
    public void InitalizeLook(CustomizationItems data)
    {
        ZCount = 0;
        alreadyUsedLayers = new List<CharacterGraphicsData.OverrideLayer>();

        eyes.gameObject.SetActive(true);
        mouth.gameObject.SetActive(true);

        if (data.accessory == null)
        {
            data.accessory = new CharacterGraphicsData();
        }
        if (data.glass == null)
        {
            data.glass = new CharacterGraphicsData();
        }
        if (data.headwear == null)
        {
            data.headwear = new CharacterGraphicsData();
        }




        Sprite accessorySprite = data.accessory.sprite;
        Sprite glassesSprite = data.glass.sprite;
        Sprite headwearSprite = data.headwear.sprite;

        List<CharacterGraphicsData> allCustomizationItems = new List<CharacterGraphicsData>();

        allCustomizationItems.Add(data.accessory);
        allCustomizationItems.Add(data.glass);
        allCustomizationItems.Add(data.headwear);

        foreach (var item in allCustomizationItems)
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

        SetZTo(head.gameObject, ZDifference);
        SetZTo(eyes.gameObject, ZDifference);
        SetZTo(mouth.gameObject, ZDifference);
        // The call order sets the ZCount each item sees: accessory 1, glasses 2, headwear 3.
        SetZTo(accessories.gameObject, GetZByLayer(data.accessory.layer));
        SetZTo(glasses.gameObject, GetZByLayer(data.glass.layer));
        SetZTo(headwear.gameObject, GetZByLayer(data.headwear.layer));


        accessories.sprite = accessorySprite;
        glasses.sprite = glassesSprite;
        headwear.sprite = headwearSprite;
    }

    /// <summary>
    /// Resets the object's local z to 0, then moves it Z units toward negative world z from there.
    /// </summary>
    void SetZTo(GameObject obj, float Z)
    {
        obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 0);
        obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, obj.transform.position.z - Z);
    }

    /// <summary>
    /// With ZDifference 0.1, an item with no layer gets 0.1 × (1 + ZCount), for example 0.4 for
    /// headwear. A layered item gets 0.1 plus 0.1 × its layer rank, for example 0.3 for Glass. Each
    /// repeat of the same layer adds 0.5, so a second Glass item gets 0.8.
    /// </summary>
    float GetZByLayer(CharacterGraphicsData.OverrideLayer layer)
    {
        float layerZ = 0;
        ZCount++;
        switch (layer)
        {
            case CharacterGraphicsData.OverrideLayer.None:
                return ZDifference + ZDifference * ZCount;
            case CharacterGraphicsData.OverrideLayer.Accessory:
                layerZ = ZDifference + (System.Convert.ToInt32(alreadyUsedLayers.Contains(layer)) / 2f);
                alreadyUsedLayers.Add(layer);
                return ZDifference + layerZ;
            case CharacterGraphicsData.OverrideLayer.Glass:
                layerZ = (ZDifference * 2) + (System.Convert.ToInt32(alreadyUsedLayers.Contains(layer)) / 2f);
                alreadyUsedLayers.Add(layer);

                return ZDifference + layerZ;
            case CharacterGraphicsData.OverrideLayer.Headwear:
                layerZ = (ZDifference * 3) + (System.Convert.ToInt32(alreadyUsedLayers.Contains(layer)) / 2f);
                alreadyUsedLayers.Add(layer);

                return ZDifference + layerZ;
            default:
                return ZDifference + layerZ;
        }
    }
    /// <summary>
    /// Gives the renderer for a panel category, or null for any category it doesn't map.
    /// </summary>
    public SpriteRenderer GetSpriteWithCategory(CharacterCustomizationPanelController.CategoryType cat)
    {
        switch (cat)
        {
            case CharacterCustomizationPanelController.CategoryType.headwear:
                return headwear;
            case CharacterCustomizationPanelController.CategoryType.glass:
                return glasses;
            case CharacterCustomizationPanelController.CategoryType.accessory:
                return accessories;
            default:
                return null;
        }

    }

    /// <summary>
    /// Starts a random idle clip at a random normalized time, independent of any style change.
    /// </summary>
    public void ReRollAnimation()
    {
        Animator anim = GetComponent<Animator>();
        anim.Play(idleClipNames[UnityEngine.Random.Range(0, idleClipNames.Length)], 0, Random.Range(0f, 1f));

    }
}
