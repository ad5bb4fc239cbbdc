/*
 * Counts target objects whose current state becomes the named state, each at most once, using a
 * per-object flag. With rollback enabled, a flagged object that gets a new state is unflagged and
 * raises the counter. All changes stop once the sub-objective is completed.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
    public class CSubObjectiveCurrentState : CSubObjective
    {
        public string TargetStateName;
        public List<InteractableObject> TargetObjects;
        [Header("Leave empty if TargetCount = number of objects in the list (almost all cases)")]
        public int TargetCount;

        public bool CanRollback;

        private readonly Dictionary<InteractableObject, bool> _subObjectiveState = new Dictionary<InteractableObject, bool>();

        public override int InEditorCounter => TargetCount > 0 ? TargetCount : TargetObjects.Count;

        public override void Init(CObjective cObjective)
        {
            base.Init(cObjective);

            // TargetCount 2 with five objects means any two objects reaching the state complete
            // it.
            Counter = TargetCount > 0 ? TargetCount : TargetObjects.Count;

            foreach (InteractableObject obj in TargetObjects)
            {
                _subObjectiveState[obj] = false;
                
                obj.StatesApi.OnNewCurrentState.AddListener(stateInfo =>
                {
                    if (IsCompleted) return;
                    
                    if (stateInfo.State.StateName == TargetStateName && !_subObjectiveState[obj])
                    {
                        _subObjectiveState[obj] = true;
                        DecreaseCounter();
                        if (Counter == 0)
                            Complete();
                    }
                    else if (_subObjectiveState[obj] && CanRollback)
                    {
                        _subObjectiveState[obj] = false;
                        IncreaseCounter();
                    }
                });
            }
        }
    }
}
