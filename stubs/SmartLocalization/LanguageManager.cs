// Stand-in for SmartLocalization (Smart Localization for Unity): the LanguageManager singleton that
// loads one language at a time from the game's language files and hands out its texts. The files
// are the plain JSON kept in src/Localization/ and copied beside the build: languages.json lists the
// supported cultures (the library's available-cultures manifest, first entry the default) and
// <code>.json maps each key to its text in that language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization {
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager : MonoBehaviour {
        static LanguageManager instance;

        /// <summary>Created on first access as a persistent object, as the library does.</summary>
        public static LanguageManager Instance {
            get {
                if (instance == null) {
                    GameObject go = new GameObject("LanguageManager");
                    instance = go.AddComponent<LanguageManager>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        public static bool HasInstance { get { return instance != null; } }

        public ChangeLanguageEventHandler OnChangeLanguage;

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        static string LanguageFolder { get { return Path.Combine(AppContext.BaseDirectory, "Localization"); } }

        List<SmartCultureInfo> availableLanguages;
        Dictionary<string, string> languageDatabase;

        void Awake() {
            if (instance != null && instance != this) {
                Destroy(gameObject);
                return;
            }
            instance = this;
            LoadLanguage(GetSupportedLanguages()[0]);
        }

        public List<SmartCultureInfo> GetSupportedLanguages() {
            if (availableLanguages == null) {
                string manifest = File.ReadAllText(Path.Combine(LanguageFolder, "languages.json"));
                availableLanguages = JsonSerializer.Deserialize<List<SmartCultureInfo>>(manifest, new JsonSerializerOptions { IncludeFields = true });
            }
            return new List<SmartCultureInfo>(availableLanguages);
        }

        /// <summary>Loads the language and raises OnChangeLanguage; an unsupported code is logged and changes nothing.</summary>
        public void ChangeLanguage(string languageCode) {
            SmartCultureInfo culture = GetSupportedLanguages().Find(c => c.languageCode == languageCode);
            if (culture == null) {
                Debug.LogError("LanguageManager: the language " + languageCode + " is not supported");
                return;
            }
            LoadLanguage(culture);
            if (OnChangeLanguage != null) OnChangeLanguage(this);
        }

        void LoadLanguage(SmartCultureInfo culture) {
            string json = File.ReadAllText(Path.Combine(LanguageFolder, culture.languageCode + ".json"));
            languageDatabase = JsonSerializer.Deserialize<Dictionary<string, string>>(json);
            CurrentlyLoadedCulture = culture;
        }

        /// <summary>The text for the key in the loaded language; null, with an error logged, for a key the language lacks.</summary>
        public string GetTextValue(string key) {
            string value;
            if (languageDatabase.TryGetValue(key, out value)) return value;
            Debug.LogError("LanguageManager.cs: Invalid Key:" + key + " for language: " + CurrentlyLoadedCulture.languageCode);
            return null;
        }
    }
}
