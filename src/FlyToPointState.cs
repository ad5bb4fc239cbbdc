/*
 * Flies a character straight to a fixed point, turns it to face forward and leaves it in an
 * EmptyState.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class FlyToPointState : BaseState
    {
        private readonly CharacterController _character;
        private readonly Vector3 _targetPoint;

        public FlyToPointState(CharacterController character, Vector3 targetPoint)
        {
            _character = character;
            _targetPoint = targetPoint;
        }

        public override IEnumerator Tick()
        {
            // The flight finishes before the rotation and the state change run.
            yield return _character.FlyToPoint(_targetPoint, false);
            _character.RotateFace();
            _character.StateMachine.SetState(new EmptyState());
        }
    }
}
