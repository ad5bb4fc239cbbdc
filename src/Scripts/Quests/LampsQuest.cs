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
            foreach (InteractableObject pillar in Lamps)
            {
                pillar.StatesApi.OnNewCurrentState.AddListener(OnQuestPillarNewState);
            }
        }

        private void OnQuestPillarNewState(StateInfo stateInfo)
        {
            if (_questCompleted) return;
            CheckQuestCompletion();
        }

        private void CheckQuestCompletion()
        {
            var tempColors = new List<LampColors>(RequiredColors);
            foreach (InteractableObject pillar in Lamps)
            {
                var stateName = pillar.CurrentStateData.StateName;
                if (!StateNameToLampColorDict.ContainsKey(stateName)) return;
                var color = StateNameToLampColorDict[stateName];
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
