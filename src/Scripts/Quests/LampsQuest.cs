/*
 * Completes once the lamps together show every required colour. Any lamp state change rechecks all
 * lamps by mapping each lamp's current state name to a colour. On success it raises
 * OnQuestCompleted once and latches.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class LampsQuest : MonoBehaviour
    {
        public enum LampColors
        {
            Red,
            Green,
            Yellow
        }
        public List<LampColors> RequiredColors;
        public List<InteractableObject> Lamps;
        public UnityEvent OnQuestCompleted = new UnityEvent();
        private bool _questCompleted;
        
        /// <summary>
        /// Keys are exact, case-sensitive state names; a lamp in any other state counts as
        /// uncoloured.
        /// </summary>
        private readonly ReadOnlyDictionary<string, LampColors> StateNameToLampColorDict =
            new ReadOnlyDictionary<string, LampColors>(
                new Dictionary<string, LampColors>
                {
                    {"red", LampColors.Red},
                    {"green", LampColors.Green},
                    {"yellow", LampColors.Yellow}
                });
        
        private void Start()
        {
            foreach (InteractableObject lamp in Lamps)
            {
                lamp.StatesApi.OnNewCurrentState.AddListener(OnQuestLampNewState);
            }
        }

        private void OnQuestLampNewState(StateInfo stateInfo)
        {
            // Latched after the first success, so later lamp changes do not raise the event again.
            if (_questCompleted) return;
            CheckQuestCompletion();
        }

        private void CheckQuestCompletion()
        {
            // Copied so each lamp's colour can remove one matching entry without changing
            // RequiredColors.
            var tempColors = new List<LampColors>(RequiredColors);
            foreach (InteractableObject lamp in Lamps)
            {
                var stateName = lamp.CurrentStateData.StateName;
                // A lamp whose state has no colour ends this check as incomplete.
                if (!StateNameToLampColorDict.ContainsKey(stateName)) return;
                var color = StateNameToLampColorDict[stateName];
                // Removes a single occurrence, so duplicates in RequiredColors need that many
                // lamps. Example: required Red, Red, Green with lamps red, green, yellow leaves
                // one Red, so the quest is not complete; colours that are not required are
                // ignored.
                tempColors.Remove(color);
            }

            if (tempColors.Count == 0)
            {
                _questCompleted = true;
                OnQuestCompleted.Invoke();
            }
        }
    }
}
