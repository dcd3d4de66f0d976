/*
 * Handles the rate-app popup. Rate asks the platform for a review only when a connection is
 * reported. Both Rate, after that request, and DontAskAgain set rateItSuppressed in the player
 * data and save it.
 */
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Controller of the review popup
/// </summary>
public class ReviewPopupController : GummyGuiPopup
{
    /// <summary>
    /// Opens Rate It URL
    /// </summary>
    public void Rate()
    {
        bool internetAvailable = false;
        // Only the callback can set internetAvailable, and it is read right after IsConnected
        // returns; while it is false the no-internet message shows and nothing is saved.
        PluginManager.Instance.IsConnected((connected) => { internetAvailable = connected; });
        if (!internetAvailable)
        {
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" +
            LanguageManager.Instance.GetTextValue("Message.NoInternet") + "\n" +
            LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
            return;
        }
        SocialHandler.AskForReview();
        // The flag is set only after a review request, never when the connection check fails.
        SaveManager.Instance.GetPlayerData().rateItSuppressed = true;
        SaveManager.Instance.Save();
    }

    /// <summary>
    /// Save that never ask again
    /// </summary>
    public void DontAskAgain()
    {
        SaveManager.Instance.GetPlayerData().rateItSuppressed = true;
        SaveManager.Instance.Save();
    }
}
