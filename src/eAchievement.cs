/// <summary>
/// Achievements; the section members are named exactly like their SectionID.
/// </summary>
public enum eAchievement {
    all4boost, allshiny, boost10times, complete, customization110, customizationall, customizationten, firstetap, firsttry,
    pickcandybig, stars90, starteralive, trialanderror,
    antigravity, jetpack, mirror, speed, mixed, moving
}
