/*
 * Holds one level's walkthrough data and builds its localized guide text on first request, then
 * caches it. The text is made from the level name, then each objective with its count, then any
 * localized strings whose keys contain "guide_<level>_". The first of those strings becomes the
 * advice, the second the hint, and the rest a numbered strategy list. All text comes from the game
 * controller's text replace controller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;
using SerializeField = UnityEngine.SerializeField;

namespace game
{    
    [CreateAssetMenu(fileName = "WalkthroughItem", menuName = "WalkthroughItem", order = 58)]
    public class WalkthroughItem : ScriptableObject
    {
        [SerializeField] public int LevelNumber;
        [SerializeField] public ObjectivesDictionary LevelObjectives;
        [SerializeField] public Sprite LevelScreenshot;

        private string _walkthroughText;

        private const string StepKey = "guide";

        public string GetWalkthroughText()
        {
            // The cache is checked by content, so an empty result would be rebuilt on every call.
            // The field is assigned only here, so the text stays in the language that was active
            // at the first call.
            if (string.IsNullOrEmpty(_walkthroughText))
            {
                _walkthroughText = PrepareWalkthroughText();
            }

            return _walkthroughText;
        }
        
        private string PrepareWalkthroughText()
        {
            var replaceController = GameController.Instance.GetTextReplaceController();
            
            var textBuilder = new StringBuilder();

            textBuilder.AppendLine(replaceController.GetLevelNameText(LevelNumber));
            textBuilder.AppendLine();

            // The Goals header is written only when the level has objectives.
            if (LevelObjectives.Count > 0)
            {
                textBuilder.AppendLine(replaceController.GetTextByKey("Goals"));
            }
            
            foreach (KeyValuePair<string, int> objective in LevelObjectives)
            {
                textBuilder.Append(" - ");
                textBuilder.AppendLine(replaceController.GetTextWithParameter(objective.Key, objective.Value));
            }
            
            textBuilder.AppendLine();
            
            // Relies on the order of the returned strings: index 0 is advice, 1 is hint, and 2
            // onward are strategy. Once any match exists, at least two are expected.
            var stepToStrategy = replaceController.GetStringsContains($"{StepKey}_{LevelNumber}_");

            if (stepToStrategy.Count == 0)
            {
                return textBuilder.ToString();
            }
            
            textBuilder.AppendLine(replaceController.GetTextByKey("Manual_advice"));
            textBuilder.AppendLine(stepToStrategy[0]);
            textBuilder.AppendLine();

            textBuilder.AppendLine(replaceController.GetTextByKey("Manual_hint"));
            textBuilder.AppendLine(stepToStrategy[1]);
            textBuilder.AppendLine();

            textBuilder.AppendLine(replaceController.GetTextByKey("Manual_strategy"));
            // Strategy steps are numbered from 1: the third match prints as "1) ..." and the
            // fourth as "2) ...".
            for (var index = 2; index < stepToStrategy.Count; index++)
            {
                textBuilder.Append(index - 1);
                textBuilder.Append(") ");
                textBuilder.AppendLine(stepToStrategy[index]);
            }

            return textBuilder.ToString();
        }
    }

    [Serializable]
    public class ObjectivesDictionary : SerializableDictionaryBase<string, int>
    {
        
    }
}
