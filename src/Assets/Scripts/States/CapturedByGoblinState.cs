/*
 * Worker state in which a goblin base captures a worker. On entry the worker drops its job, stops
 * and is unregistered. Tick flies it to the base over one second while spinning, then hides it and
 * hands it to the base. Exiting the state registers the worker again.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class CapturedByGoblinState : BaseState
    {
        private readonly IWorker _worker;
        private readonly GoblinBase _goblinBase;

        public CapturedByGoblinState(IWorker worker, GoblinBase goblinBase)
        {
            _worker = worker;
            _goblinBase = goblinBase;
        }

        public override IEnumerator Tick()
        {
            var fromRotation = _worker.transform.rotation.eulerAngles;
            var basePos = _goblinBase.transform.position;
            var fromPos = _worker.transform.position;
            float elapsedTime = 0.0f;
            // The flight lasts 1 second.
            float flyTimer = 1.0f;
            
            while (elapsedTime < flyTimer) {
                elapsedTime += Time.deltaTime;
                // Lerp clamps its fraction, so a final frame that overshoots 1 s still lands
                // exactly on the base.
                var pos = Vector3.Lerp(fromPos, basePos, elapsedTime / flyTimer);
                _worker.CharacterController.SetCurrentPosition(pos);
                // Adds 1500 degrees over the flight, about 4.2 turns. At the halfway mark y is the
                // start plus 750, taken modulo 360.
                var yRot = Mathf.Lerp(fromRotation.y, fromRotation.y+1500, elapsedTime / flyTimer) % 360.0f;
                _worker.transform.rotation = Quaternion.Euler(fromRotation.x, yRot, fromRotation.z);
                yield return null;
            }

            // Restores the pre-flight rotation and the exact base position after the spin.
            _worker.transform.rotation = Quaternion.Euler(fromRotation);
            _worker.CharacterController.SetCurrentPosition(basePos);
            _worker.CharacterController.IsVisible = false;
            // Tick sets no further state, so the worker stays captured until the base or other
            // code changes its state.
            _goblinBase.AddCapturedWorker(_worker);
        }

        public override void OnStateEnter()
        {
            _worker.CurrentTarget?.CancelInteraction();
            _worker.CharacterController.StopMoving();
            CLevelController.Instance.GetUnitController().UnregisterWorker(_worker);
        }

        public override void OnStateExit()
        {
            CLevelController.Instance.GetUnitController().RegisterWorker(_worker);
        }
    }
}
