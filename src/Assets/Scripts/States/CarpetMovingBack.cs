/*
 * Carpet worker state that shows the bag, moves straight to the home point, and then tells the
 * workplace controller that the carpet has arrived.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class CarpetMovingBack : BaseState
    {
        private readonly CarpetWorker _carpetWorker;

        public CarpetMovingBack(CarpetWorker carpetWorker)
        {
            _carpetWorker = carpetWorker;
        }

        public override IEnumerator Tick()
        {
            yield return _carpetWorker.CharacterController.MoveStraightToPoint(_carpetWorker.HomePoint);
            // Tick sets no new state; the workplace controller decides what happens next.
            _carpetWorker.WorkplaceController.OnCarpetArrived();
        }

        public override void OnStateEnter()
        {
            _carpetWorker.BagObject.SetActive(true);
            _carpetWorker.CharacterController.StopMoving();
        }

        public override void OnStateExit()
        {
            _carpetWorker.BagObject.SetActive(false);
        }
    }
}
