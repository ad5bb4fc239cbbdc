using System.Collections;

namespace game
{
    public class SheepMoveToPaddockState : BaseState
    {
        /// <summary>
        /// Responsible for moving sheep to its paddock.
        /// Ignores all enemies and event,
        /// as soon as the sheep reach its paddock, it locks into paddock state
        /// </summary>
        private readonly Sheep _sheep;
        private readonly SheepPaddock _sheepPaddock;

        public SheepMoveToPaddockState(Sheep sheep, SheepPaddock sheepPaddock)
        {
            _sheep = sheep;
            _sheepPaddock = sheepPaddock;
        }

        public override IEnumerator Tick()
        {
            // Clicks are blocked for the whole walk and restored on arrival.
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = true;

            // Wait while worker loses interest
            yield return new UnityEngine.WaitForSeconds(1f);
            yield return _sheep.MoveToPoint(_sheepPaddock.Position, true, null);
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = false;
            _sheep.StateMachine.SetState(new SheepPaddockState(_sheep, _sheepPaddock));
        }

        public override void OnStateExit()
        {
            // Cleared on exit whether the sheep arrived or was interrupted, so the reservation
            // never outlives the walk.
            _sheepPaddock.WouldBeOccupied = false;
        }

        public override void OnStateEnter()
        {
            // Reserves the paddock for the whole walk, so GetFreePaddock can skip it for other
            // sheep.
            _sheepPaddock.WouldBeOccupied = true;
        }
    }
}
