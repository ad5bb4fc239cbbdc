using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    // The game's texts in the build language, read from StreamingAssets/<dictionary name>.txt: one "key=value" a line,
    // "#p" standing for a parameter and "\n" for a line break.
    public class TextReplaceController : MonoBehaviour
    {
        private const string ParameterMark = "#p";

        private Dictionary<string, string> _texts;
        private readonly List<string> _keys = new List<string>();

        private Dictionary<string, string> Texts
        {
            get
            {
                if (_texts == null)
                    LoadDictionary(GameController.Instance.Config.GetDictionaryName());
                return _texts;
            }
        }

        private void LoadDictionary(string dictionaryName)
        {
            _texts = new Dictionary<string, string>();
            _keys.Clear();
            string path = Path.Combine(Application.streamingAssetsPath, dictionaryName + ".txt");
            if (!File.Exists(path))
            {
                Debug.LogError("Strings file not found: " + path);
                return;
            }

            foreach (var line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (line.StartsWith("#") || separator <= 0)
                    continue;
                string key = line.Substring(0, separator).Trim();
                if (!_texts.ContainsKey(key))
                    _keys.Add(key);
                _texts[key] = line.Substring(separator + 1).Replace("\\n", "\n");
            }
        }

        // a key with no text shows as itself
        public string GetTextByKey(string key)
        {
            if (key != null && Texts.TryGetValue(key, out var text))
                return text;
            Debug.LogWarning("No text for the key '" + key + "'");
            return key;
        }

        public string GetTextWithParameter<T>(string key, T param)
        {
            return GetTextByKey(key).Replace(ParameterMark, param?.ToString() ?? "");
        }

        // every %Key% in the text is replaced by the key's text
        public string GetText(string text)
        {
            return Regex.Replace(text ?? "", "%([^%\\s]+)%", match => GetTextByKey(match.Groups[1].Value));
        }

        public string GetLevelNameText(int levelNumber)
        {
            return GetTextWithParameter("Level_name", levelNumber);
        }

        public string GetCurrentLevelNameText()
        {
            return GetLevelNameText(GameController.Instance.CurrentLevelNumber);
        }

        // the texts whose keys hold the given part, in the file's order
        public List<string> GetStringsContains(string keyPart)
        {
            var texts = Texts;
            return _keys.Where(k => k.Contains(keyPart)).Select(k => texts[k]).ToList();
        }

        // puts the texts into a panel made at run time: each %Key% in its Text components
        public void SetPanelParameter(GameObject panel)
        {
            foreach (var text in panel.GetComponentsInChildren<Text>(true))
                text.text = GetText(text.text);
        }
    }
}
