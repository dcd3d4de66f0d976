using UnityEngine;
using System;

/// <summary>
/// A character style: the sprites it swaps in, how the character colour tints it, and whether the
/// player has acquired it.
/// </summary>
[Serializable]
public class CharacterSyleData {
    public enum TextureModType {
        unchanged,
        NewTexture
    }

    [Serializable]
    public class TextureEntry {
        public TextureModificationType textureModType;
        public Sprite sprite;
    }

    [Serializable]
    public class ModellHeadEntry {
        public TextureModType textureModType;
        public Sprite sprite;
    }

    public bool styleAcquired;

    // Runner sprites, one entry per sprite of CharacterConfigDatabase's arrays
    public TextureEntry[] slimBodySprites = new TextureEntry[0];
    public TextureEntry[] normalBodySprites = new TextureEntry[0];
    public TextureEntry[] fatBodySprites = new TextureEntry[0];
    public TextureEntry head = new TextureEntry();
    public TextureEntry eyes = new TextureEntry();
    public TextureEntry mouth = new TextureEntry();
    public TextureEntry releasableHead = new TextureEntry();

    // Customization model
    public ModellHeadEntry modellHead = new ModellHeadEntry();
    public bool overrideOriginalFaces;
    public FaceEntry[] faces;
    public bool overrideOriginalModelArray;
    public Sprite[] modellBodies;

    public bool allowColorDifference;
    public bool colorAffectsBody;
    public bool colorAffectsHead;
    public bool colorAffectsEyes;
    public bool colorAffectsMouth;
    public Color tintColor = Color.white;

    public bool overrideSplatterColor;
    public Color splatterColor = Color.white;

    public CharacterSyleData Copy() {
        return (CharacterSyleData)this.MemberwiseClone();
    }
}
