/*
 * On entry, stops the Kirenean doe, turns it toward the attacking worker and plays the attack
 * animation.
 */
using UnityEngine;

namespace game
{
    public class KireneanDoeAttackedState : BaseState
    {
        private readonly KireneanDoe _doe;
        private readonly IWorker _worker;

        public KireneanDoeAttackedState(KireneanDoe doe, IWorker worker)
        {
            _doe = doe;
            _worker = worker;
        }

        public override void OnStateEnter()
        {
            _doe.StopMoving();
            // Faces the worker's current position at the moment of entry.
            _doe.SetDirection(_worker.transform.position, false);
            _doe.Animator.Play("attack");
        }
    }
}
