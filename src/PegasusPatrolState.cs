/*
 * Moves the Pegasus at patrol speed. An unfed Pegasus walks its waypoints back and forth without
 * end, keeping its place in CurrentMoveIndex and InverseMoveDirection on the Pegasus. A fed
 * Pegasus instead returns to the first waypoint and stands there, facing forward. Pegasus.Update
 * watches for enemies while this state is current.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace game
{
    public class PegasusPatrolState : BaseState
    {
        private readonly Pegasus _pegasus;

        public PegasusPatrolState(Pegasus pegasus)
        {
            _pegasus = pegasus;
        }

        public override IEnumerator Tick()
        {
            // A fed Pegasus stays in this state after the move, so Pegasus.Update can still start
            // a fight.
            if (_pegasus.IsFeeded)
            {
                yield return _pegasus.MoveToPoint(_pegasus.MoveWaypoints[0], true, null);
                _pegasus.StopMoving();
                _pegasus.RotateFace();
                yield break;
            }

            while (true)
            {
                yield return _pegasus.MoveToPoint(_pegasus.MoveWaypoints[_pegasus.CurrentMoveIndex], true, null);

                if (_pegasus.InverseMoveDirection)
                {
                    _pegasus.CurrentMoveIndex--;
                }
                else
                {
                    _pegasus.CurrentMoveIndex++;
                }

                // With 4 points the visits run 0, 1, 2, 3, 2, 1, 0, 1: the direction flips when
                // the index reaches 3 (Count − 1) and when it reaches 0, before either end point
                // is visited.
                if ((_pegasus.CurrentMoveIndex == 0) ||
                    (_pegasus.CurrentMoveIndex >= _pegasus.MoveWaypoints.Count - 1))
                {
                    _pegasus.InverseMoveDirection = !_pegasus.InverseMoveDirection;
                }
            }
        }

        public override void OnStateEnter()
        {
            _pegasus.Speed = _pegasus.PatrolSpeed;
        }
    }
}
