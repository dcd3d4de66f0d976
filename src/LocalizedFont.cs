using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class LocalizedFont : MonoBehaviour {
	// Text object the component is attached to.
	Text textObject;

	// Register with the OnChangeLanguage event and cache the text component if
	// the control has the component.
	void Start() {
		textObject = GetComponent<Text>();

		// Get a reference to the LanguageManager instance
		LanguageManager languageManager = LanguageManager.Instance;

		// Register with the OnChangeLanguage event
		languageManager.OnChangeLanguage += OnChangeLanguage;

		// Applies the current language once at start, since the event only fires on later changes.
		OnChangeLanguage(languageManager);
	}

	/// <summary>
	/// Unsubscribes only while the LanguageManager still exists, so destroying this during shutdown
	/// does not create a new one.
	/// </summary>
	void OnDestroy() {
		// For safety, check are we still subscribed to an event on destroy.
		if (LanguageManager.HasInstance) {
			LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
		}
	}

	/// <summary>
	/// Font is swapped only when the object carries a Text component; without one this handler does
	/// nothing.
	/// </summary>
	void OnChangeLanguage(LanguageManager languageManager) {
		// Update font
		Font targetFont = FontManager.Instance.GetFont(languageManager.CurrentlyLoadedCulture.languageCode);
		if (textObject != null) {
			textObject.font = targetFont;
			//A chinesenél kell egy kis helyet adni a 2 soros szöveg sor közének
			if (!targetFont.name.Equals("GH")){
				textObject.lineSpacing = 1f;
			}
		}
	}
}
