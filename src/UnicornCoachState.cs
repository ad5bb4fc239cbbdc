/*
 * Walks a character at speed 4 to a road point, turns it toward a given transform and parks it in
 * an EmptyState; Pegasus.MoveToQuestPoint uses it.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class UnicornCoachState : BaseState
    {
        private readonly CharacterController _character;
        private readonly Point _targetPoint;
        private readonly Transform _rotateTo;

        public UnicornCoachState(CharacterController character, Point targetPoint, Transform rotateTo)
        {
            _character = character;
            _targetPoint = targetPoint;
            _rotateTo = rotateTo;
        }

        public override IEnumerator Tick()
        {
            // Speed is set in Tick, not OnStateEnter, and this state never restores it.
            _character.Speed = 4;
            yield return _character.MoveToPoint(_targetPoint, true, null);
            // Waits one frame after arrival before stopping and turning toward _rotateTo.
            yield return null;
            _character.StopMoving();
            _character.SetDirection(_rotateTo.position, false);
            _character.StateMachine.SetState(new EmptyState());
        }
    }
}
