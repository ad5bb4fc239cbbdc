/*
 * Counts down sandwatch uses reported by the level controller. Each use lowers the counter by one,
 * and the sub-objective completes when the counter reaches zero.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game {
	public class CSubObjectiveSandwatchUse : CSubObjective {
        public int TargetCount;

        public override int InEditorCounter => TargetCount;

        public override void Init(CObjective cObjective) {
            base.Init(cObjective);
            Counter = TargetCount;
            CLevelController.Instance.OnSandwatchUse.AddListener(OnSandwatchUse);
        }

        private void OnSandwatchUse() {
            DecreaseCounter();
            if(Counter == 0)
                Complete();
        }
    }
}
