/*
 * Base class for sub-objectives. It holds a counter of remaining work and a completion flag, and
 * reports both to the owning objective set in Init. Subclasses lower or raise the counter and call
 * Complete. Raising the counter on a completed sub-objective undoes completion through the
 * objectives controller.
 */
using UnityEngine;

namespace game
{
    public class CSubObjective: MonoBehaviour
    {
        /// <summary>
        /// Defaults to 1 until a subclass sets it in Init.
        /// </summary>
        public int Counter { get; protected set; } = 1;
        [HideInInspector]
        public bool IsCompleted = false;
        public CObjective Objective { get; protected set; }

        public virtual int InEditorCounter => 1;  // for editor view only

        public virtual void Init(CObjective cObjective)
        {
            Objective = cObjective;
        }
        
        protected void DecreaseCounter(int value=1)
        {
            Counter -= value;
            Objective.OnSubObjectiveCounterChange();
        }
        
        protected void IncreaseCounter(int value=1)
        {
            // Raising is a negative decrease, so a counter of 0 plus 1 becomes 1, and the
            // objective is notified before completion is undone.
            DecreaseCounter(-value);
            if (IsCompleted)
                UndoComplete();
        }
        
        protected void SetCounter(int value)
        {
            Counter = value;
            Objective.OnSubObjectiveCounterChange();
        }

        protected virtual void Complete()
        {
            if (Objective == null)
            {
                Debug.LogError("CSubObjective::Complete - SubObjective was not initialized!");
                return;
            }
            // Completion is reported only once until UndoComplete resets the flag.
            if (IsCompleted) return;

            IsCompleted = true;
            Objective.OnSubObjectiveComplete();
        }
        
        public virtual void UndoComplete()
        {
            IsCompleted = false;
            CLevelController.Instance.GetObjectivesController().RevertObjectiveCompletion(Objective);
        }
    }
}
