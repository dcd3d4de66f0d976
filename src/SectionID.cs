/// <summary>
/// Map sections in map order; (int)id indexes the section name list, so "continued" stays last.
/// </summary>
public enum SectionID { none, simple, antigravity, jetpack, mirror, speed, mixed, moving, continued }
