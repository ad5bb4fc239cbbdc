/*
 * Trigger that fires when another hint completes. It passes on the first of that hint's dynamic
 * objects, so this hint can point at the same target.
 */
using System.Linq;
using UnityEngine;

namespace game
{
    public class DynamicHintChainEventTrigger : GameEventTrigger
    {
        public CTutorialHint TargetHint;
        
        public override void Init()
        {
            TargetHint.OnHintCompletedEvent.AddListener(() =>
            {
                AddDynamicObject(TargetHint.GetDynamicObjects().FirstOrDefault());
                Trigger();
            });
        }
    }
}
