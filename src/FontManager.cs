/*
 * Maps language codes to fonts. Instance finds the scene's FontManager, or else instantiates the
 * "Font Manager" prefab from Resources. GetFont returns the first entry whose code matches
 * exactly, or defaultFont when none does.
 */
using UnityEngine;

public class FontManager : MonoBehaviour {

	[System.Serializable]
	public class FontEntry {
		public string languageCode;
		public Font font;
	}

	public FontEntry[] fonts;
	public Font defaultFont;

	static FontManager instance;

	public static FontManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<FontManager>();
				if (instance == null) {
					// Load the prefab and instantiate
					FontManager prefab = Resources.Load<FontManager>("Font Manager");
					instance = Instantiate(prefab);
				}
			}

			return instance;
		}
	}

	public Font GetFont(string languageCode) {
		for (int i = 0; i < fonts.Length; i++) {
			if (fonts[i].languageCode == languageCode) {
				return fonts[i].font;
			}
		}
		return defaultFont;
	}
}
