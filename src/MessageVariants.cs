/// <summary>
/// Localization keys that the messages pick from at random.
/// </summary>
public static class MessageVariants {
    public static string[] congratulationVariants = { "Message.Congrats01", "Message.Congrats02", "Message.Congrats03" };
    public static string[] hintVariants = { "LoadingScreen.Hint01", "LoadingScreen.Hint02", "LoadingScreen.Hint03" };
    public static string[] threeStarsVariants = { "Text.ThreeStars01", "Text.ThreeStars02", "Text.ThreeStars03" };
}
