/*
 * Fires only when other code calls ActivateTrigger, and only the first call has an effect.
 */
using UnityEngine;

namespace game
{
    public class ManualEventTrigger : GameEventTrigger
    {
        public void ActivateTrigger()
        {
            Trigger();
        }
    }
}
