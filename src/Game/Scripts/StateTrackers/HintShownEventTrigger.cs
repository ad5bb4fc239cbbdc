/*
 * Fires once when the target tutorial hint raises its completion event, because Init wires that
 * event straight to Trigger.
 */
using UnityEngine;

namespace game
{
    public class HintShownEventTrigger : GameEventTrigger
    {
        public CTutorialHint TargetHint;
        public override void Init()
        {
            TargetHint.OnHintCompletedEvent.AddListener(Trigger);
        }
    }
}
