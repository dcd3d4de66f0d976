/// <summary>
/// Ad networks; SuperSonic is the only value.
/// </summary>
public enum eAdNetwork { SuperSonic }
