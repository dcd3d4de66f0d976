// Stand-in for SmartLocalization (Smart Localization for Unity): SmartCultureInfo, one supported
// language as listed in the language manifest.
namespace SmartLocalization {
    public class SmartCultureInfo {
        public string languageCode;
        public string nativeName;
    }
}
