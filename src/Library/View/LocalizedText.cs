using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    /// Shows texts from the table in Resources/Localization/en (lines "key=format"; blank lines
    /// and lines starting with '#' are skipped). Formats take .NET composite items like {0:N0}.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        private const string TablePath = "Localization/en";

        private static Dictionary<string, string> _formats;

        private Text _text;

        /// <summary>
        /// Shows the key's format filled with args; an unknown key shows the key itself.
        /// </summary>
        public void SetText(string key, params object[] args)
        {
            string format = GetFormat(key);
            string text;
            try
            {
                text = string.Format(CultureInfo.InvariantCulture, format, args ?? new object[0]);
            }
            catch (FormatException)
            {
                // Fewer args than the format asks for: show the format rather than fail the caller.
                text = format;
            }
            SetExactText(text);
        }

        /// <summary>
        /// Shows the text as given, without lookup.
        /// </summary>
        public void SetExactText(string text)
        {
            if (_text == null)
            {
                // Looked up here, since texts are often set on a dialog before it is activated.
                _text = GetComponent<Text>();
            }
            _text.text = text;
        }

        private static string GetFormat(string key)
        {
            if (_formats == null)
            {
                _formats = LoadFormats();
            }

            string format;
            return key != null && _formats.TryGetValue(key, out format) ? format : key;
        }

        private static Dictionary<string, string> LoadFormats()
        {
            var formats = new Dictionary<string, string>();
            var asset = Resources.Load<TextAsset>(TablePath);
            if (asset == null)
            {
                Debug.Log("[LocalizedText] No table at Resources/" + TablePath);
                return formats;
            }

            foreach (var rawLine in asset.text.Split('\n'))
            {
                string line = rawLine.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }

                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }
                formats[line.Substring(0, separator).Trim()] = line.Substring(separator + 1);
            }
            return formats;
        }
    }
}
