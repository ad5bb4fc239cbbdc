/*
 * Walks an enemy through its patrol waypoints in a loop. It uses the enemy's own PatrolIndex, so a
 * new patrol state carries on from where the last one stopped. Before each move, any enemy whose
 * type is not SPIRIT checks the road to the next waypoint for a dangerous point. If it finds one,
 * the index goes back to 0 and the check is tried again on the next frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class EnemyPatrolState : BaseState
    {
        private readonly IEnemy _enemy;
        private readonly CWaypoints _waypoints;

        public EnemyPatrolState(IEnemy enemy)
        {
            _enemy = enemy;
            _waypoints = CWaypoints.Instance;
        }

        public override IEnumerator Tick()
        {
            while (true)
            {
                // Wraps the index. For example, with 3 waypoints, the index goes 0, 1, 2, and then
                // returns to 0.
                if (_enemy.PatrolIndex >= _enemy.PatrolWaypoints.Count)
                {
                    _enemy.PatrolIndex = 0;
                }

                // Spirits skip the danger check and walk any road.
                if (_enemy.Config.Type != EnemyType.SPIRIT && _waypoints.GetRoadDangerousPoint(
                        _enemy.CharacterController.CurrentRoadPoint, _enemy.PatrolWaypoints[_enemy.PatrolIndex], true) !=
                    null)
                {
                    // Going back to 0 makes the enemy head for the first waypoint; it retries
                    // every frame until a safe road is found.
                    _enemy.PatrolIndex = 0;
                    yield return null;
                    continue;
                }

                yield return _enemy.CharacterController.MoveToPoint(_enemy.PatrolWaypoints[_enemy.PatrolIndex], false);

                _enemy.PatrolIndex++;
            }
        }

        /// <summary>
        /// Stops movement, so an enemy pulled out of patrol does not keep walking.
        /// </summary>
        public override void OnStateExit()
        {
            _enemy.CharacterController.StopMoving();
        }
    }
}
