/*
 * Makes a boar keep looking for a field to attack, and wander when it finds none. On each pass it
 * asks Boar.SetFieldTarget for a field. If it gets one, it walks there, stops, cancels the field's
 * interaction, faces the field and plays the attack. One frame later it sets the field to
 * "blocked", hands the target back through ReleaseFieldTarget, and waits 3 seconds. With no field,
 * the boar walks to a random free road point and waits 3 seconds before trying again.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class BoarBehaviorState : BaseState
    {
        private readonly Boar _boar;
        private InteractableObject _target;
        private int _patrolIndex = 0;

        public BoarBehaviorState(Boar boar)
        {
            _boar = boar;
        }

        public override IEnumerator Tick()
        {
            while (true)
            {
                _target = _boar.SetFieldTarget();
                if (_target != null)
                {
                    yield return _boar.CharacterController.MoveToPoint(_target.RoadPoint, true);
                    _boar.CharacterController.StopMoving();
                    // Cancelling first breaks off whatever interaction the field is in before it
                    // is blocked.
                    _target.CancelInteraction();
                    _boar.CharacterController.SetDirection(_target.transform.position, false);
                    _boar.CharacterController.Animator.Play("attack");

                    // The field is blocked one frame after the attack animation starts.
                    yield return null;
                    _target.StatesApi.SetStateByName("blocked");
                    _boar.ReleaseFieldTarget(_target);
                    yield return new WaitForSeconds(3);
                }
                else
                {
                    yield return _boar.CharacterController.MoveToPoint(
                        CWaypoints.Instance.GetRandomFreePoint(_boar.CharacterController.CurrentRoadPoint, true),
                        true);
                    _boar.CharacterController.StopMoving();
                    yield return new WaitForSeconds(3);
                }
            }
        }

        /// <summary>
        /// Leaving the state mid-attack still hands the last target back, so it does not stay held
        /// by this boar.
        /// </summary>
        public override void OnStateExit()
        {
            _boar.ReleaseFieldTarget(_target);
        }
    }
}
