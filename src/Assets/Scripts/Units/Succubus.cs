/*
 * A succubus keeps the charm casting time and the list of workers it has charmed. Reset empties
 * the list.
 */
using UnityEngine;

namespace game
{
    public class Succubus : CEnemy
    {
        public float CharmCastingTime = 10f;
        public readonly System.Collections.Generic.List<IWorker> CharmedWorkers = new System.Collections.Generic.List<IWorker>();
        public override void GoToMainState()
        {
            StateMachine.SetState(new SuccubusBehaviorState(this));
        }
        public override void Reset()
        {
            base.Reset();
            CharmedWorkers.Clear();
        }
    }
}
