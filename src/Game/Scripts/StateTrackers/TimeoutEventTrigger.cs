/*
 * Counts scaled frame time and fires once Timeout seconds have passed, with no Init needed.
 */
using UnityEngine;

namespace game
{
    public class TimeoutEventTrigger : GameEventTrigger
    {
        public float Timeout;

        private float _timePassed;

        private void Update()
        {
            _timePassed += Time.deltaTime;
            // After the timeout this is true on every frame, and Trigger's guard makes those later
            // calls no-ops.
            if (_timePassed >= Timeout)
            {
                Trigger();
            }
        }
    }
}
