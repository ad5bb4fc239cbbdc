/*
 * One-second animated flight from the worker's current spot to its home point, spinning around the
 * y axis. It ends by restoring the starting rotation, setting the exact home position and
 * switching to the default state.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class WorkerFreedFromCaveState : BaseState
    {
        private readonly IWorker _worker;

        public WorkerFreedFromCaveState(IWorker worker)
        {
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            var fromRotation = _worker.transform.rotation.eulerAngles;
            var toPos = _worker.HomePoint.Position;
            var fromPos = _worker.transform.position;

            var elapsedTime = 0f;
            // Flight duration in seconds.
            var flyTimer = 1f;

            while (elapsedTime < flyTimer)
            {
                elapsedTime += Time.deltaTime;

                var posNew = Vector3.Lerp(fromPos, toPos, elapsedTime / flyTimer);
                _worker.CharacterController.SetCurrentPosition(posNew);

                // The y angle advances 1500 degrees over the flight, wrapped into 0 to 360. For
                // example, starting from 0, at half time 750 % 360 gives 30.
                var resultRotationY =
                    Mathf.Lerp(fromRotation.y, fromRotation.y + 1500, elapsedTime / flyTimer) % 360;
                _worker.transform.rotation = Quaternion.Euler(fromRotation.x, resultRotationY, fromRotation.z);

                yield return null;
            }

            // Restores the starting rotation, which undoes the spin, and sets the final position
            // explicitly.
            _worker.transform.rotation = Quaternion.Euler(fromRotation);
            _worker.CharacterController.SetCurrentPosition(toPos);
            _worker.CharacterController.RotateFace(); // reset animator values

            _worker.ToDefaultState();
        }

        public override void OnStateEnter()
        {
            // Makes a hidden worker visible for the flight.
            _worker.CharacterController.IsVisible = true;
        }
    }
}
