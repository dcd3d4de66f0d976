/// <summary>
/// Texture modification kinds: unchanged, or NewTexture.
/// </summary>
public enum TextureModificationType { unchanged, NewTexture }
