/*
 * Defines NPC movement settings and a waypoint patrol state shared by NPC characters. The patrol
 * walks the given road points in PING_PONG or LOOP order and pauses PauseTimer seconds at each
 * point. During each pause it may play one random idle animation. The IDLE move type hands control
 * straight to StandIdleState.
 */
using System.Collections;
using System.Collections.Generic;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Maps an animator state name to the chance, from 0 to 1, that it plays at each stop.
    /// </summary>
    [System.Serializable]
    public class StringToFloatDict : SerializableDictionaryBase<string, float>
    {
    }

    [System.Serializable]
    public class NpcMoveSettings
    {
        public NpcMoveType MoveType;

        /// <summary>
        /// Seconds the NPC stands still after reaching each waypoint.
        /// </summary>
        public float PauseTimer = 3f;

        public StringToFloatDict PossibleIdleAnim = new StringToFloatDict();
    }

    public class NpcWaypointsMoveBehavior : BaseState
    {
        private readonly CharacterController _characterController;
        private readonly List<Point> _movePoints;
        private readonly NpcMoveSettings _moveSettings;
        /// <summary>
        /// The next waypoint to walk to; it starts at 0 with each new instance, so recreating the
        /// state restarts the patrol.
        /// </summary>
        private int _currentMoveIndex;
        private bool _inverseMoveDirection;

        public NpcWaypointsMoveBehavior(CharacterController characterController, List<Point> waypoints,
            NpcMoveSettings moveSettings)
        {
            _characterController = characterController;
            _movePoints = waypoints;
            _moveSettings = moveSettings;
        }

        public override IEnumerator Tick()
        {
            if (_moveSettings.MoveType == NpcMoveType.IDLE)
            {
                _characterController.StateMachine.SetState(new StandIdleState(_characterController));
                yield break;
            }

            while (true)
            {
                // With fewer than 2 points, the loop idles a frame at a time and never moves, even
                // if points are added later.
                if (_movePoints.Count < 2)
                {
                    yield return null;
                    continue;
                }

                yield return _characterController.MoveToPoint(_movePoints[_currentMoveIndex], true, null);

                if (_inverseMoveDirection)
                {
                    _currentMoveIndex--;
                }
                else
                {
                    _currentMoveIndex++;
                }

                // PING_PONG with 3 points: visits run 0, 1, 2; the index then reaches 3, flips
                // direction and drops to 1; next it visits 1, then reaches 0 and flips forward
                // again; so the order is 0, 1, 2, 1, 0, 1, and so on.
                if (_moveSettings.MoveType == NpcMoveType.PING_PONG)
                {
                    if (_currentMoveIndex == 0)
                    {
                        _inverseMoveDirection = !_inverseMoveDirection;
                    }

                    if (_currentMoveIndex >= _movePoints.Count)
                    {
                        _inverseMoveDirection = !_inverseMoveDirection;
                        _currentMoveIndex -= 2;
                    }
                }
                else if (_moveSettings.MoveType == NpcMoveType.LOOP)
                {
                    // LOOP wraps from the end to the first point: 0, 1, 2, 0, 1, …
                    if (_currentMoveIndex >= _movePoints.Count)
                    {
                        _currentMoveIndex = 0;
                    }
                }

                _characterController.StopMoving();
                yield return new WaitForSeconds(_moveSettings.PauseTimer);

                if (_moveSettings.PossibleIdleAnim.Count > 0)
                {
                    // Entries are rolled in turn, and the first success plays and ends the rolls,
                    // so at most one idle animation runs per stop; a value of 1 or more always
                    // passes.
                    foreach (var anim in _moveSettings.PossibleIdleAnim)
                    {
                        if (Random.Range(0f, 1f) <= anim.Value)
                        {
                            _characterController.Animator.Play(anim.Key);
                            // Waits a frame so the state info reports the newly played clip.
                            yield return null;
                            while (_characterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                            {
                                yield return null;
                            }
                            break;
                        }
                    }
                }

            }
        }

        public override void OnStateEnter()
        {
            _characterController.StopMoving();
        }
    }
}
