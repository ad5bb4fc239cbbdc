/*
 * Idle behaviour for workers away from home. OnStateEnter subscribes to road danger changes and
 * diverts to BlockedState, MoveWithBagState or HomeIdleState when one applies; otherwise it
 * registers the worker and, for heroes and dogs, starts an enemy scan. Tick walks militia to one
 * random free point and others to StayIdlePoint, waits, then walks home and enters HomeIdleState.
 * OnStateExit restores run speed and removes the listener and the scan.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class IdleState : BaseState
    {
        private readonly IWorker _worker;
        private Coroutine _checkForEnemyCoroutine;

        public IdleState(IWorker worker)
        {
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            // Defers the walk by one frame after entry.
            yield return null;
            _worker.SetSpeedMode(WorkerSpeedMode.WALK);

            // movement for military worker beneath StayIdlePoint
            if (_worker.WorkerType == E_PEOPLE_TYPE.E_MILITIA)
            {
                // Picked relative to the current road point; a null result skips straight to
                // walking home.
                var randomFreePoint = CWaypoints.Instance.GetRandomFreePoint(_worker.CharacterController.CurrentRoadPoint);
                if (randomFreePoint != null)
                {
                    // The lambda passed to MoveToPoint is true while no dangerous point lies
                    // between the current road point and the chosen point.
                    yield return _worker.CharacterController.MoveToPoint(randomFreePoint, true,
                        () => CWaypoints.Instance.GetRoadDangerousPoint(
                            _worker.CharacterController.CurrentRoadPoint, randomFreePoint) == null);

                    _worker.CharacterController.StopMoving();
                    _worker.CharacterController.RotateFace();
                    // Random.Range with ints excludes the upper bound, so this plays rest1 or
                    // rest2.
                    _worker.CharacterController.Animator.Play($"rest{Random.Range(1, 3)}");
                    // The float overload gives a rest of 3 to 5 seconds.
                    yield return new WaitForSeconds(Random.Range(3.0f, 5.0f));
                }
            }
            else if (_worker.StayIdlePoint != null)
            {
                yield return _worker.CharacterController.MoveToPoint(_worker.StayIdlePoint);
                _worker.CharacterController.StopMoving();
                _worker.CharacterController.RotateFace();
                yield return new WaitForSeconds(_worker.Config.IdleWaitTime);
            }

            // Every branch ends here, including the one skipped for a null point, so the worker
            // always walks home before HomeIdleState.
            yield return _worker.CharacterController.MoveToPoint(_worker.HomePoint);

            _worker.StateMachine.SetState(new HomeIdleState(_worker));
        }

        public override void OnStateEnter()
        {
            // Added first, so the listener is in place even when an early return below leaves the
            // state; OnStateExit removes it.
            CLevelController.Instance.OnRoadDangerChange.AddListener(CheckForRoadBlock);
            // look for dangerous points
            if (CWaypoints.Instance.GetRoadDangerousPoint(_worker.CharacterController.CurrentRoadPoint,
                _worker.HomePoint) != null)
            {
                _worker.StateMachine.SetState(new BlockedState(_worker));
                return;
            }

            // register in UC
            CLevelController.Instance.GetUnitController().RegisterWorker(_worker);

            // is scared worker?
            var scaredWorker = _worker as IScare;
            // Workers that do not implement IScare count as not scared. The flag is consumed here,
            // so it affects only this one return.
            bool wasScared = scaredWorker?.WasScaredRecently ?? false;
            if (wasScared)
            {
                scaredWorker.WasScaredRecently = false;
            }

            // move to drop point if having resource
            if (_worker.Bag != null)
            {
                // A worker that was just scared drops its bag at the base drop point instead of
                // the point matched to the bag.
                _worker.StateMachine.SetState(new MoveWithBagState(_worker, wasScared));
                return;
            }

            // Already on the home road point, so no wandering is needed.
            if (_worker.CharacterController.CurrentRoadPoint == _worker.HomePoint)
            {
                _worker.StateMachine.SetState(new HomeIdleState(_worker));
                return;
            }

            // search attack targets
            if (_worker.WorkerType == E_PEOPLE_TYPE.E_HERO || _worker.WorkerType == E_PEOPLE_TYPE.E_DOG)
            {
                // The handle is kept so OnStateExit can stop the scan.
                _checkForEnemyCoroutine = _worker.CharacterController.StartCoroutine(CheckForNearbyEnemy());
            }
        }

        public override void OnStateExit()
        {
            // Leaving idle always restores the running speed that Tick lowered to WALK.
            _worker.SetSpeedMode(WorkerSpeedMode.RUN);
            CLevelController.Instance.OnRoadDangerChange.RemoveListener(CheckForRoadBlock);
            if (_checkForEnemyCoroutine != null)
            {
                _worker.CharacterController.StopCoroutine(_checkForEnemyCoroutine);
            }
        }

        private void CheckForRoadBlock()
        {
            // Runs on every road danger change; only the route home matters here.
            if (CWaypoints.Instance.GetRoadDangerousPoint(_worker.CharacterController.CurrentRoadPoint,
                _worker.HomePoint) != null)
            {
                _worker.StateMachine.SetState(new BlockedState(_worker));
            }
        }

        private IEnumerator CheckForNearbyEnemy()
        {
            var uc = CLevelController.Instance.GetUnitController();
            while (true)
            {
                // The search radius is the collider's x extent, half its width. The result is the
                // first enemy that this worker type can target, that can currently be targeted and
                // that is not immune, or null when none match.
                var enemy = uc.GetEnemiesInAZone(_worker.transform.position,
                        _worker.CharacterController.Collider.bounds.extents.x)
                    .Find(e => e.Config.CanBeTargetedBy == _worker.WorkerType &&
                               e.CanBeTarget() &&
                               !e.Config.IsImmuneToDamage);
                if (enemy != null)
                {
                    _worker.StateMachine.SetState(new FightingState(_worker, enemy));
                    yield break;
                }

                // Rechecks once per frame until an enemy appears or OnStateExit stops the
                // coroutine.
                yield return null;
            }
        }
    }
}
