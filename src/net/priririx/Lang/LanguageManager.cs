/*
 * Parses the Lang text resource once, on the first Instance access, into one dictionary keyed
 * "Section/key". GetText reads from that dictionary, and Format fills string.Format placeholders
 * in the result. A key that is missing makes GetText throw KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace net.priririx.Lang
{
    /// <summary>
    /// The game's texts, read from Resources/Lang.txt: [Section] lines, each followed by its
    /// key=value lines.
    /// </summary>
    public class LanguageManager
    {
        private static LanguageManager instance;

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                }
                return instance;
            }
        }

        private LanguageManager()
        {
            string section = string.Empty;
            foreach (string rawLine in Resources.Load<TextAsset>("Lang").text.Split('\n'))
            {
                string line = rawLine.Trim();
                // Lines without '=', or starting with it, are skipped. The value is everything
                // after the first '=', so "a=b=c" under [Menu] stores "Menu/a" as "b=c". A
                // repeated key keeps its last value.
                int separator = line.IndexOf('=');
                if (line.StartsWith("["))
                {
                    section = line.Trim('[', ']');
                }
                else if (separator > 0)
                {
                    texts[section + "/" + line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }
        }

        public string GetText(string section, string key)
        {
            return texts[section + "/" + key];
        }

        public string Format(string section, string key, params object[] args)
        {
            return string.Format(GetText(section, key), args);
        }
    }
}
