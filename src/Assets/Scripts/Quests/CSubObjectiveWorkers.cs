/*
 * Completes once the unit controller holds at least the required number of workers of the target
 * people type. This is re-checked on every worker-count change. The counter is set to the
 * requirement and is not lowered here.
 */
using System.Linq;
using UnityEngine;

namespace game
{
    public class CSubObjectiveWorkers : CSubObjective
    {
        public E_PEOPLE_TYPE TargetPeopleType;
        public int RequiredWorkersCount;

        private CLevelController _levelController;
        private int _currentResourceCount;

        public override int InEditorCounter => RequiredWorkersCount;

        public override void Init(CObjective cObjective)
        {
            base.Init(cObjective);
            Counter = RequiredWorkersCount;
            // A non-positive requirement logs an error and skips subscribing, so this class never
            // completes it.
            if (RequiredWorkersCount <= 0)
            {
                Debug.LogError("CSubObjectiveWorkers::Start - SubObjective fields was not set");
                return;
            }

            _levelController = CLevelController.Instance;
            _levelController.GetUnitController().OnWorkersCountChange.AddListener(OnWorkersCountChange);
        }

        private void OnWorkersCountChange()
        {
            if (_levelController.GetUnitController().GetWorkers().Count(w => w.WorkerType == TargetPeopleType) >= RequiredWorkersCount)
                Complete();
        }
    }
}
