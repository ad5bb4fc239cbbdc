/*
 * Counts target objects whose transition into the named state has finished. Each finished
 * transition lowers the counter, and the sub-objective completes at zero. With rollback enabled, a
 * recorded state that later becomes current again is removed from the finished set and raises the
 * counter.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
    public class CSubObjectiveStateFinished : CSubObjective
    {
        public string TargetStateName;
        public List<InteractableObject> TargetObjects;

        [Header("Leave empty if TargetCount = number of objects in the list (almost all cases)")]
        public int TargetCount;
        public bool CanRollback;

        /// <summary>
        /// Holds the state data of finished transitions. Rollback only raises the counter for a
        /// state it finds and removes here.
        /// </summary>
        private readonly HashSet<StateData> _finishedStates = new HashSet<StateData>();

        public override int InEditorCounter => TargetCount > 0 ? TargetCount : TargetObjects.Count;

        public override void Init(CObjective cObjective)
        {
            base.Init(cObjective);
            
            // A zero or negative TargetCount means one count per listed object. For example, three
            // objects with TargetCount 0 give a counter of 3.
            Counter = TargetCount > 0 ? TargetCount : TargetObjects.Count;
            foreach (InteractableObject obj in TargetObjects)
            {
                obj.StatesApi.OnStateTransitionStarted.AddListener(OnStateTransitionStarted);
                if (CanRollback)
                {
                    obj.StatesApi.OnNewCurrentState.AddListener(stateInfo =>
                    {
                        if (stateInfo.State.StateName == TargetStateName && _finishedStates.Remove(stateInfo.State))
                            IncreaseCounter();
                    });
                }
            }
        }

        private void OnStateTransitionStarted(StateTransition transition)
        {
            // Transitions started after completion, or into another state, are ignored. For the
            // rest, a listener is attached so counting happens only when that transition finishes.
            if (IsCompleted || transition.State.StateName != TargetStateName) return;

            transition.OnTransitionFinished.AddListener(t =>
            {
                _finishedStates.Add(t.State);
                DecreaseCounter();
                if (Counter == 0)
                    Complete();
            });
        }

    }
}
