/*
 * Holds character tuning values and sprites, and answers lookups for them. It also merges shop
 * item data from the database with saved progress. Start builds an id-keyed cache of the
 * accessory, glasses and headwear entries. It then replaces the body and face sprites with those
 * of the style picked in the save data. GetCharacterGraphicsData also triggers that setup when it
 * is called first. CharacterGraphicsCollection.MergeDataBaseAndSave copies the database collection
 * and overlays the saved flags by list index. CustomItemComparer orders the merged items for the
 * shop.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using System;

public class CharacterConfigDatabase : MonoBehaviour {


    /// <summary>
    /// Body sprite arrays, one per body type, are returned by GetCharacterSpriteArray.
    /// InitalizeSkin overwrites their entries in place with sprites from the selected style.
    /// </summary>
    public Sprite[] slimCharacterSprites;
    public Sprite[] normalCharacterSprites;
    public Sprite[] fatCharacterSprites;
    public Sprite jetPackSprite;

    public Sprite eyes;
    public Sprite hardcoreModeEyes;
    public Sprite mouth;
    public Sprite head;

    public AnimationCurve springAnimationCurve;

    public List<CharacterData> characters;

    public float springTime = 1f;

    /// <summary>
    /// The inspector ranges keep the minimum pitch below 1 and the maximum at 1 or above.
    /// </summary>
    [Range(0.5f, 0.99f)]
    public float jumpSoundPitchMin = 0.65f;
    [Range(1.0f, 1.79f)]
    public float jumpSoundPitchMax = 1.75f;

    public List<Sprite> headwearsSprites = new List<Sprite>();
    public List<Sprite> accessorySprites = new List<Sprite>();
    public List<Sprite> glassesSprites = new List<Sprite>();

    public float detectionMargin = 0.4f;

    public float jumpGracePeriod = 0.3f;

    /// <summary>
    /// GetPickUpDistance returns the small, normal and big values, chosen by candy type.
    /// </summary>
    public float smallCandyPickUpDistance = 5f;
    public float normalCandyPickUpDistance = 7f;
    public float bigCandyPickUpDistance = 9f;
    public float candyMagnetPickUpDistance = 15f;

    public CharacterGraphicsCollection characterGraphicsCollection;

    public List<AudioClip> jumpSounds;

    public GameObject doubleReleaseParticle;

    /// <summary>
    /// The singleton is set in Start; a read before that searches the scene instead.
    /// </summary>
    private static CharacterConfigDatabase instance;
	public static CharacterConfigDatabase Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<CharacterConfigDatabase>();
			}
			return instance;
		}
	}

    /// <summary>
    /// Sort shop items:
    /// 1) Bought
    /// 2) Available
    /// 3) Video exclusive
    /// 4) Ascending price
    /// 5) Locked items (alphabetically)
    /// </summary>
    public static int CustomItemComparer(CharacterGraphicsData d1, CharacterGraphicsData d2) {
        // Unlocked status is checked first, and pairs that tie on it fall through to the next
        // rule. When both items are bought, or both are unbought and video exclusive, no branch
        // returns, so the sprite-name comparison at the end decides. Example: two unlocked,
        // unbought, non-video items costing 50 and 30 return 1, so the 30 item sorts first.
        if (d1.itemUnlocked && !d2.itemUnlocked)
            return -1;
        else if (!d1.itemUnlocked && d2.itemUnlocked)
            return 1;
        else if (d1.itemUnlocked && d2.itemUnlocked) {
            if (d1.itemBought && !d2.itemBought)
                return -1;
            else if (!d1.itemBought && d2.itemBought)
                return 1;

            else if (!d1.itemBought && !d2.itemBought) {
                if (d1.videoExclusiveItem && !d2.videoExclusiveItem)
                    return -1;
                else if (!d1.videoExclusiveItem && d2.videoExclusiveItem)
                    return 1;

                else if (!d1.videoExclusiveItem && !d2.videoExclusiveItem) {
                    // Items of equal cost sort by sprite name.
                    if (d1.cost > d2.cost)
                        return 1;
                    else if (d1.cost < d2.cost)
                        return -1;
                    else if (d1.cost == d2.cost)
                        return String.Compare(d1.sprite.name, d2.sprite.name);
                }
            }
        }

        // If items are locked
        else if (!d1.itemUnlocked && !d2.itemUnlocked){
            // Level ids are compared as text with String.Compare, not as numbers, so "10" sorts
            // before "9".
            if (String.Compare(d1.unlockedOnLevel, d2.unlockedOnLevel) != 0)
                return String.Compare(d1.unlockedOnLevel, d2.unlockedOnLevel);
            else
                return String.Compare(d1.sprite.name, d2.sprite.name);
        }

        return String.Compare(d1.sprite.name, d2.sprite.name);
    }

    /// <summary>
    /// Initialize is guarded by a flag, so an earlier call from GetCharacterGraphicsData does not
    /// rebuild the cache here.
    /// </summary>
    void Start () {
        instance = this;
        Initialize();
    }

    void Initialize () {
        if (initalized)
            return;

        initalized = true;
        // All three categories share one dictionary keyed by id. Add throws on a duplicate id,
        // including the same id appearing in two different lists.
        characterGraphicsDataCache = new Dictionary<string, CharacterGraphicsData>();

        foreach (CharacterGraphicsData data in characterGraphicsCollection.characterAccessories) {
            // Entries without a sprite are never cached, so looking up their id returns empty
            // data.
            if (data.sprite != null)
                characterGraphicsDataCache.Add(data.id, data);
        }
        foreach (CharacterGraphicsData data in characterGraphicsCollection.characterGlasses) {
            if (data.sprite != null)
                characterGraphicsDataCache.Add(data.id, data);
        }
        foreach (CharacterGraphicsData data in characterGraphicsCollection.characterHeadwears) {
            if (data.sprite != null)
                characterGraphicsDataCache.Add(data.id, data);
        }

		InitalizeSkin ();
    }

	void InitalizeSkin() {
		// The saved style index is used to index characterStyles directly, so it must lie within
		// that list's range.
		int selectedSkin = SaveManager.Instance.GetPlayerData ().selectedCharacterStyleIndex;

		for (int i = 0; i < slimCharacterSprites.Length; i++) {
            // A style entry replaces a sprite only when its textureModType is NewTexture; any
            // other type keeps the inspector sprite. The style's slimBodySprites list needs at
            // least as many entries as this array.
            slimCharacterSprites [i] = (SaveManager.Instance.GetGraphicsCollection ().characterStyles [selectedSkin].slimBodySprites [i].textureModType != TextureModificationType.NewTexture) ? slimCharacterSprites [i] : SaveManager.Instance.GetGraphicsCollection ().characterStyles [selectedSkin].slimBodySprites [i].sprite;
		}

		for (int i = 0; i < fatCharacterSprites.Length; i++) {
			fatCharacterSprites [i] = (SaveManager.Instance.GetGraphicsCollection ().characterStyles [selectedSkin].fatBodySprites [i].textureModType != TextureModificationType.NewTexture) ? fatCharacterSprites [i] : SaveManager.Instance.GetGraphicsCollection ().characterStyles [selectedSkin].fatBodySprites [i].sprite;
		}

        for (int i = 0; i < normalCharacterSprites.Length; i++) {
            normalCharacterSprites[i] = (SaveManager.Instance.GetGraphicsCollection().characterStyles[selectedSkin].normalBodySprites[i].textureModType != TextureModificationType.NewTexture) ? normalCharacterSprites[i] : SaveManager.Instance.GetGraphicsCollection().characterStyles[selectedSkin].normalBodySprites[i].sprite;
        }

		// The face parts follow the same rule: only a NewTexture entry swaps in the style sprite.
		eyes = SaveManager.Instance.GetGraphicsCollection ().characterStyles [selectedSkin].eyes.textureModType != TextureModificationType.NewTexture ? eyes : SaveManager.Instance.GetGraphicsCollection ().characterStyles [selectedSkin].eyes.sprite;
		mouth = SaveManager.Instance.GetGraphicsCollection ().characterStyles [selectedSkin].mouth.textureModType != TextureModificationType.NewTexture ? mouth : SaveManager.Instance.GetGraphicsCollection ().characterStyles [selectedSkin].mouth.sprite;
		head = SaveManager.Instance.GetGraphicsCollection ().characterStyles [selectedSkin].head.textureModType != TextureModificationType.NewTexture ? head : SaveManager.Instance.GetGraphicsCollection ().characterStyles [selectedSkin].head.sprite;
	}

    Dictionary<string, CharacterGraphicsData> characterGraphicsDataCache;
    bool initalized = false;

    public CharacterGraphicsData GetCharacterGraphicsData(string id) {
        // This lets a lookup that runs before Start still find a filled cache.
        if (characterGraphicsDataCache == null) {
            Initialize();
        }

        // A null, empty or unknown id yields a fresh empty CharacterGraphicsData rather than null.
        if (id != string.Empty && id != null && characterGraphicsDataCache.ContainsKey(id))
            return characterGraphicsDataCache[id];
        else
            return new CharacterGraphicsData();
    }

    public Sprite[] GetCharacterSpriteArray (CharacterTypes type) {
        switch (type) {
            case CharacterTypes.Slim:
                return slimCharacterSprites;

        	case CharacterTypes.Normal:
                return normalCharacterSprites;

            case CharacterTypes.Fat:
                return fatCharacterSprites;
        }

        // Any other CharacterTypes value returns null.
        return null;
    }

    public Sprite GetJetPackSprite () {
        return jetPackSprite;
    }

    public float GetPickUpDistance (CandyType type) {
        switch (type) {
            case CandyType.Small:
                return smallCandyPickUpDistance;
            
        	case CandyType.Normal:
                return normalCandyPickUpDistance;

            case CandyType.Big:
                return bigCandyPickUpDistance;
        }

        // Any other CandyType value gives a pick-up distance of 0.
        return 0f;
    }

    /// <summary>
    /// Groups the three item categories and the character styles. The database copy and the saved
    /// copy of this collection are combined by MergeDataBaseAndSave.
    /// </summary>
    [Serializable]
    public class CharacterGraphicsCollection {
        public List<CharacterGraphicsData> characterGlasses;
        public List<CharacterGraphicsData> characterHeadwears;
        public List<CharacterGraphicsData> characterAccessories;
        public List<CharacterSyleData> characterStyles;

        public static CharacterGraphicsCollection MergeDataBaseAndSave(CharacterGraphicsCollection database, CharacterGraphicsCollection save) {
            // Flags are written into a copy, so the database's own lists are not the ones returned
            // or modified.
            CharacterGraphicsCollection copy = CharacterGraphicsCollection.Copy(database);

            // Save entries are matched by index. The save lists must be in the same order as the
            // database lists and at least as long.
            for (int i = 0; i < copy.characterAccessories.Count; i++) {
                copy.characterAccessories [i].itemBought = save.characterAccessories [i].itemBought;
                // Items whose database unlockedOnLevel is empty are always unlocked and never
                // marked new, whatever the save holds. Otherwise both flags come from the save.
                // itemBought always comes from the save.
                copy.characterAccessories[i].isNewItem = (database.characterAccessories[i].unlockedOnLevel == string.Empty) ? false : save.characterAccessories[i].isNewItem;
                copy.characterAccessories [i].itemUnlocked = database.characterAccessories[i].unlockedOnLevel == string.Empty ? true : save.characterAccessories[i].itemUnlocked;
            }

            for (int i = 0; i < copy.characterGlasses.Count; i++) {
                copy.characterGlasses [i].itemBought = save.characterGlasses [i].itemBought;
                copy.characterGlasses[i].isNewItem = (database.characterGlasses[i].unlockedOnLevel == string.Empty) ? false : save.characterGlasses[i].isNewItem;
                copy.characterGlasses [i].itemUnlocked = database.characterGlasses[i].unlockedOnLevel == string.Empty ? true : save.characterGlasses[i].itemUnlocked;
            }

            for (int i = 0; i < copy.characterHeadwears.Count; i++) {
                copy.characterHeadwears [i].itemBought = save.characterHeadwears [i].itemBought;
                copy.characterHeadwears[i].isNewItem = (database.characterHeadwears[i].unlockedOnLevel == string.Empty) ? false : save.characterHeadwears[i].isNewItem;
                copy.characterHeadwears [i].itemUnlocked = database.characterHeadwears[i].unlockedOnLevel == string.Empty ? true : save.characterHeadwears[i].itemUnlocked;
            }

            for (int i = 0; i < copy.characterStyles.Count; i++) {
                // Styles take only their acquired flag from the save; every other style field
                // stays as in the database.
                copy.characterStyles [i].styleAcquired = save.characterStyles [i].styleAcquired;
            }

            return copy;
        }

        public static CharacterGraphicsCollection Copy (CharacterGraphicsCollection coll) {
            // MemberwiseClone shares the list references, so all four lists are replaced with new
            // lists filled with each entry's Copy() result.
            CharacterGraphicsCollection copy = coll.MemberwiseClone() as CharacterGraphicsCollection;

            copy.characterAccessories = new List<CharacterGraphicsData>();
            copy.characterGlasses = new List<CharacterGraphicsData>();
            copy.characterHeadwears = new List<CharacterGraphicsData>();
            copy.characterStyles = new List<CharacterSyleData>();


            for (int i = 0; i < coll.characterAccessories.Count; i++) {
                copy.characterAccessories.Add(coll.characterAccessories[i].Copy());
            }
            for (int i = 0; i < coll.characterGlasses.Count; i++) {
                copy.characterGlasses.Add(coll.characterGlasses[i].Copy());
            }
            for (int i = 0; i < coll.characterHeadwears.Count; i++) {
                copy.characterHeadwears.Add(coll.characterHeadwears[i].Copy());
            }
            for (int i = 0; i < coll.characterStyles.Count; i++) {
                copy.characterStyles.Add(coll.characterStyles[i].Copy());
            }

            return copy;
        }
    }
}
