/*
 * A sub-objective driven by outside calls. DecCounter counts down to completion at zero, while
 * CompleteSubObjective completes immediately regardless of the counter.
 */
namespace game
{
    public class CSubObjectiveManual : CSubObjective
    {
        public int TargetCounterValue;

        public override void Init(CObjective cObjective)
        {
            base.Init(cObjective);
            Counter = TargetCounterValue;
        }

        public void CompleteSubObjective()
        {
            Objective.OnSubObjectiveCounterChange();
            Complete();
        }

        public void DecCounter()
        {
            DecreaseCounter();
            if (Counter == 0)
                Complete();
        }
    }
}
