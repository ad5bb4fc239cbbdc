/*
 * Worker state for a worker whose way home is blocked. On entry the worker stops and is
 * unregistered from the unit controller. Main and gremlin workers stay in place with a bubble and
 * listen for road danger changes. They wake up once the road from their current point to home has
 * no dangerous point. Every other worker type teleports to its idle point and returns to its
 * default state. On exit the listener is removed, the worker is registered again, and the bubble
 * is hidden.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class BlockedState : BaseState
    {
        private readonly IWorker _worker;
        private readonly CLevelController _levelController;
        private readonly CWaypoints _waypoints;

        public BlockedState(IWorker worker)
        {
            _worker = worker;
            _levelController = CLevelController.Instance;
            _waypoints = CWaypoints.Instance;
        }

        private void CheckIfStillBlocked()
        {
            // Ignores danger-change events once the worker or its object is gone or inactive.
            if (_worker == null || _worker.CharacterController == null || !_worker.CharacterController.gameObject.activeSelf)
            {
                return;
            }
            var roadDangerousPoint = _waypoints.GetRoadDangerousPoint(_worker.CharacterController.CurrentRoadPoint,
                _worker.HomePoint);
            if (roadDangerousPoint == null)
            {
                // Leaves this state through the awake animation, whose exit re-registers the
                // worker.
                _worker.StateMachine.SetState(new AwakeAnimationState(_worker));
            }
        }

        public override void OnStateEnter()
        {
            _worker.CharacterController.StopMoving();
            _levelController.GetUnitController().UnregisterWorker(_worker);
            if (_worker.WorkerType != E_PEOPLE_TYPE.E_MAIN &&
                _worker.WorkerType != E_PEOPLE_TYPE.E_GREMLIN)
            {
                // The teleport runs on the character controller, so it continues after this state
                // has started it.
                _worker.CharacterController.StartCoroutine(TeleportHome());
            }
            else
            {
                _levelController.OnRoadDangerChange.AddListener(CheckIfStillBlocked);
                // Faces the screen by aiming at a point one forward step behind the worker.
                _worker.CharacterController.SetDirection(_worker.transform.position - CommonIncludes.PlaneForwardDirection);
                // Snaps the worker onto its current road point so it waits exactly on the road.
                _worker.CharacterController.SetCurrentPosition(_worker.CharacterController.CurrentRoadPoint.Position);
                _worker.transform.Find("worker_bubble")?.gameObject.SetActive(true);
            }
        }

        public override void OnStateExit()
        {
            // Removing a listener that was never added, as for teleporting workers, is harmless.
            _levelController.OnRoadDangerChange.RemoveListener(CheckIfStillBlocked);
            _levelController.GetUnitController().RegisterWorker(_worker);
            _worker.transform.Find("worker_bubble")?.gameObject.SetActive(false);
        }

        /// <summary>
        /// Plays a blast effect at the worker's spot and another at its idle point. The worker
        /// moves at the halfway mark of the departure clip, the default state is set at the clip's
        /// end, and then both effect objects are destroyed.
        /// </summary>
        private IEnumerator TeleportHome()
        {
            var prefab = _levelController.WorkerTeleportPrefab;
            var teleportFrom = Object.Instantiate(prefab);
            var teleportTo = Object.Instantiate(prefab);
            teleportFrom.transform.position = _worker.transform.position;
            teleportTo.transform.position = _worker.StayIdlePoint.Position;
            var animator = teleportFrom.GetComponent<Animator>();
            animator.Play("blast");
            teleportTo.GetComponent<Animator>().Play("blast");
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f)
            {
                yield return null;
            }
            _worker.CharacterController.SetCurrentPosition(_worker.StayIdlePoint.Position);
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                yield return null;
            }
            _worker.ToDefaultState();
            Object.Destroy(teleportFrom);
            Object.Destroy(teleportTo);
        }
    }
}
