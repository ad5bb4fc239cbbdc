/*
 * Runs an ordered activation puzzle. Each listed object reports when it enters state index 1, and
 * that object is appended to a progress list that must match the configured order as a prefix. A
 * wrong step resets every object activated so far and clears the list. Matching the full list
 * starts this object's manual time state.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class GongsQuest : MonoBehaviour
    {
        [Header("Список объектов для взаимодействия в нужном порядке")]
        public List<InteractableObject> QuestInteractions;
        private InteractableObject _self;
        private List<InteractableObject> _questProgress = new();

        private void Start()
        {
            _self = GetComponent<InteractableObject>();
            foreach (InteractableObject interactableObject in QuestInteractions)
            {
                interactableObject.StatesApi.OnNewCurrentState.AddListener(
                    stateInfo =>
                    {
                        // Only entering state index 1 counts as an activation; other state changes
                        // are ignored.
                        if (stateInfo.StateIndex != 1) return;
                        OnQuestObjectActivated(interactableObject);
                    });
            }
        }

        private void OnQuestObjectActivated(InteractableObject activatedObject)
        {
            _questProgress.Add(activatedObject);
            // Checks the whole prefix each time. Example with order A, B, C: activating A then C
            // gives [A, C]; C differs from B, so both A and C are reset.
            for (int i = 0; i < _questProgress.Count; i++)
            {
                if (_questProgress[i] != QuestInteractions[i])
                {
                    ResetQuestProgress();
                    return;
                }
            }

            // An equal count with every element matched means the full sequence is done; clearing
            // afterwards lets the puzzle be solved again.
            if (_questProgress.Count == QuestInteractions.Count)
            {
                OnQuestCompleted();
            }
        }

        private void OnQuestCompleted()
        {
            _self.ActivateManualTimeState();
            _questProgress.Clear();
        }

        private void ResetQuestProgress()
        {
            foreach (InteractableObject q in _questProgress)
            {
                Debug.Log(q.gameObject.name);
                q.ActivateManualTimeState();
            }

            _questProgress.Clear();
        }
    }
}
