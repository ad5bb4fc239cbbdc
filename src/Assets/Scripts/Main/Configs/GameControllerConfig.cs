/*
 * Serializable build settings for the game controller. They map the chosen build language to a
 * strings dictionary name and a logo file name, and also hold cursor, title, logo paths and a
 * Steam API flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace game
{
    [Serializable]
    public class GameControllerConfig
    {
        [SerializeField] public bool IsCollection;
        [SerializeField] public Texture2D GameCursor;
        [SerializeField] public bool AllLanguage;
        [SerializeField] public BuildLang BuildLanguage;

        [SerializeField] public string GameTitle = "New_Yankee_9";

        public List<string> LogosPath = new List<string>
        {
            "logos/logo2.png",
            "logos/logo3.png"
        };

        public bool IsSteamApiEnabled;

        /// <summary>
        /// Six languages are mapped here. GetDictionaryName throws KeyNotFoundException for any
        /// BuildLanguage missing from this map.
        /// </summary>
        private static readonly Dictionary<BuildLang, string> LangToDictionaryFileMap = 
            new Dictionary<BuildLang, string>
            {
                { BuildLang.ENG, "strings_en" },
                { BuildLang.RUS, "strings_ru" },
                { BuildLang.GER, "strings_de" },
                { BuildLang.KOR, "strings_kr" },
                { BuildLang.FRE, "strings_fr" },
                { BuildLang.NLD, "strings_nl" },
            };

        public string GetDictionaryName() =>
            LangToDictionaryFileMap[BuildLanguage];

        /// <summary>
        /// A Russian collection build gives "logo_CE_RUS.png". A standard Korean build gives
        /// "logo_ENG.png", because LanguagePath falls back to ENG.
        /// </summary>
        public string GetLogoFileName()
        {
            var builder = new StringBuilder("logo");
            
            if (IsCollection)
                builder.Append("_CE");

            builder.Append('_').Append(LanguagePath()).Append(".png");
            
            return builder.ToString();
        }

        /// <summary>
        /// Only Russian and German get their own code. Every other language maps to "ENG",
        /// including those with their own dictionaries.
        /// </summary>
        public string LanguagePath()
        {
            switch (BuildLanguage)
            {
                case BuildLang.RUS:
                    return "RUS";
                case BuildLang.GER:
                    return "GER";
                default:
                    return "ENG";
            }
        }
    }
}
