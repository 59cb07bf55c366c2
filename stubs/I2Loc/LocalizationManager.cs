// Stands in for I2 Localization's LocalizationManager, over an empty language source: no translation
// ships, so every term is left to the caller (StringTable then shows the term itself).
using System.Collections.Generic;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static readonly Dictionary<string, string> s_terms = new Dictionary<string, string>();
        private static string s_languageCode = "en";

        public static string CurrentLanguageCode
        {
            get { return s_languageCode; }
            set { s_languageCode = value; }
        }

        public static bool TryGetTermTranslation(string Term, out string Translation, bool FixForRTL)
        {
            return s_terms.TryGetValue(Term, out Translation);
        }

        // No Localize components exist, so there is nothing to refresh.
        public static void LocalizeAll()
        {
        }
    }
}
