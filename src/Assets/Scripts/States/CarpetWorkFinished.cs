/*
 * Carpet worker state that stops the worker and shows a click-to-continue interactable. When that
 * interactable's current transition finishes, the worker switches to CarpetMovingBack.
 */
using UnityEngine;

namespace game
{
    public class CarpetWorkFinished : BaseState
    {
        private readonly CarpetWorker _carpetWorker;

        public CarpetWorkFinished(CarpetWorker carpetWorker)
        {
            _carpetWorker = carpetWorker;
        }

        public override void OnStateEnter()
        {
            _carpetWorker.CharacterController.StopMoving();
            _carpetWorker.WaitForClickInteractable.gameObject.SetActive(true);
            // The interactable is reset before the listener is attached to its current state's
            // transition.
            _carpetWorker.WaitForClickInteractable.ResetMe();
            _carpetWorker.WaitForClickInteractable.CurrentStateData.Transition.OnTransitionFinished.AddListener(t =>
            {
                _carpetWorker.CharacterController.StateMachine.SetState(new CarpetMovingBack(_carpetWorker));
            });
        }

        public override void OnStateExit()
        {
            // Only the interactable object is hidden on exit; the listener added on entry is not
            // removed.
            _carpetWorker.WaitForClickInteractable.gameObject.SetActive(false);
        }
    }
}
