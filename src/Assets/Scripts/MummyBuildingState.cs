/*
 * The mummy takes over a building. On entry, the mummy is hidden and made unclickable, and the
 * building is blocked. A sibling interactable, found by the name IntercatableObjectName under the
 * building's parent, is shown, reset and started in manual time mode. When that interactable
 * finishes all its states, the mummy dies. On exit, everything is undone in reverse.
 */
using Interactable;
using UnityEngine.Events;

namespace game {
    public class MummyBuildingState : BaseState {
        private readonly Mummy _mummy;

        private YankeeBuilding _targetBuilding;
        private InteractableObject _buildingCapturedInterface;

        public MummyBuildingState(Mummy mummy, YankeeBuilding building) {
            _mummy = mummy;
            _targetBuilding = building;
        }

        public override void OnStateEnter() {
            _mummy.CharacterController.IsVisible = false;
            _mummy.MouseEvents.IsInteractionDisabled = true;
            _mummy.CancelInteraction();

            _targetBuilding.BlockBuilding();

            // The captured-building object must be a child of the building's parent with exactly
            // that name.
            _buildingCapturedInterface = _targetBuilding.transform.parent.Find(_mummy.IntercatableObjectName).GetComponent<InteractableObject>();
            _buildingCapturedInterface.gameObject.SetActive(true);
            _buildingCapturedInterface.ResetMe();

            // The listener is removed again in OnStateExit. Because the same object is reused
            // through ResetMe, a handler left behind would also fire on a later capture.
            _buildingCapturedInterface.StatesApi.OnAllStatesFinished.AddListener(OnAllStatesFinished);

            // This starts the timed states that the player works through to free the building.
            _buildingCapturedInterface.ActivateManualTimeState();
        }

        public override void OnStateExit() {
            _buildingCapturedInterface.StatesApi.OnAllStatesFinished.RemoveListener(OnAllStatesFinished);

            _mummy.CharacterController.IsVisible = true;
            _targetBuilding.FreeBuilding();

            _buildingCapturedInterface.gameObject.SetActive(false);

            _mummy.MouseEvents.IsInteractionDisabled = false;
        }

        /// <summary>
        /// Changing to EnemyDieState runs OnStateExit, which already deactivates the object.
        /// Deactivating it here again has no further effect.
        /// </summary>
        private void OnAllStatesFinished() {
            _mummy.StateMachine.SetState(new EnemyDieState(_mummy));
            _buildingCapturedInterface.gameObject.SetActive(false);
        }
    }
}
