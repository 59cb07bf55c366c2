// Stands in for I2 Localization's LocalizationManager, over a language source in a plain CSV file: a
// header row "Key" then one column a language by its code, then one row a term. The chosen language
// is kept in PlayerPrefs for the next start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string PREFS_KEY = "I2 Language";

        private static readonly Dictionary<string, List<string>> s_terms = new Dictionary<string, List<string>>();
        private static List<string> s_languageCodes = new List<string>();
        private static string s_languageCode = "en";

        /// <summary>
        /// Reads the source from the file (beside the program, as the scene holds it) and restores
        /// the saved language, or English.
        /// </summary>
        public static void LoadSource(string file)
        {
            s_terms.Clear();
            List<List<string>> rows = ReadCsv(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)));
            s_languageCodes = rows[0];
            for (int i = 1; i < rows.Count; i++)
            {
                s_terms[rows[i][0]] = rows[i];
            }
            string saved = PlayerPrefs.GetString(PREFS_KEY);
            s_languageCode = s_languageCodes.IndexOf(saved) > 0 ? saved : "en";
        }

        public static string CurrentLanguageCode
        {
            get { return s_languageCode; }
            set
            {
                if (s_languageCodes.IndexOf(value) > 0)
                {
                    s_languageCode = value;
                    PlayerPrefs.SetString(PREFS_KEY, value);
                }
            }
        }

        public static bool TryGetTermTranslation(string Term, out string Translation, bool FixForRTL)
        {
            List<string> row;
            int column = s_languageCodes.IndexOf(s_languageCode);
            bool found = s_terms.TryGetValue(Term, out row) && column < row.Count && row[column].Length > 0;
            Translation = found ? row[column] : null;
            return found;
        }

        // No Localize components exist, so there is nothing to refresh.
        public static void LocalizeAll()
        {
        }

        // Fields split at commas and rows at line ends, but inside double quotes, where "" is a quote.
        private static List<List<string>> ReadCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        field.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append(c);
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else if (c != '\r')
                {
                    field.Append(c);
                }
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
