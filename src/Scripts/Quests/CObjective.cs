/*
 * Groups child sub-objectives into one objective. Init collects them, initialises each with this
 * objective and publishes the summed counter. Sub-objectives report back through
 * OnSubObjectiveCounterChange and OnSubObjectiveComplete. The objective becomes ready only when
 * every sub-objective is completed, and UndoComplete clears the ready flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    
    public class CountUnityEvent : UnityEvent<int> {}
    public class CObjective : MonoBehaviour
    {
        public string TranslationKey = "";
        public UnityEvent OnObjectiveReady = new UnityEvent();
        [HideInInspector] public readonly CountUnityEvent OnObjectiveCounterChange = new CountUnityEvent();
        public int ObjectiveCounter { get; private set; }
        [HideInInspector] public List<CSubObjective> SubObjectives = new List<CSubObjective>();
        public bool IsReady { get; private set; }
        
        public void Init()
        {
            // AddRange appends to the list, so each Init call adds the children again.
            SubObjectives.AddRange(GetComponentsInChildren<CSubObjective>());

            foreach (CSubObjective subObjective in SubObjectives)
            {
                subObjective.Init(this);
            }
            OnSubObjectiveCounterChange();
        }

        public void OnSubObjectiveComplete()
        {
            if (SubObjectives.All(s => s.IsCompleted))
            {
                IsReady = true;
                OnObjectiveReady.Invoke();
            }
        }

        public void OnSubObjectiveCounterChange()
        {
            // Sums the remaining work across sub-objectives and sends the total to listeners. For
            // example, counters 2 and 3 give 5.
            ObjectiveCounter = SubObjectives.Sum(subObjective => subObjective.Counter);
            OnObjectiveCounterChange.Invoke(ObjectiveCounter);
        }

        public void UndoComplete()
        {
            IsReady = false;
        }
    }
}
