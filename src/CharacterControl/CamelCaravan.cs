/*
 * Sends a caravan along the waypoint graph from its spawn point to an endpoint. At the endpoint it
 * turns invisible, and while respawns remain it reappears at the start after a timeout and sets
 * off again. The InteractableObject hooks pause the caravan in EmptyState when interaction is
 * handled and resume the trip on cancel. Interaction is offered only while the caravan is moving
 * and a free worker of the required type exists. Update runs the respawn timer that the
 * state-change listener arms.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class CamelCaravan : CharacterController
    {
        [SerializeField]
        private float _caravanTimeout;

        [SerializeField]
        private int _caravansCount;

        [SerializeField]
        private Transform _caravanEndpoint;

        private InteractableObject _interactableObject;

        private float _timePassed;
        private bool _isTimeoutActive;

        public Point CaravanEndpoint { get; private set; }

        public Point CaravanStartPoint { get; private set; }

        void Start()
        {
            // Both points are snapped to the nearest waypoint, so paths start and end on the
            // graph.
            CaravanEndpoint = Waypoints.GetNearPoint(_caravanEndpoint.position);
            CaravanStartPoint = Waypoints.GetNearPoint(transform.position);

            _interactableObject = GetComponent<InteractableObject>();
            _interactableObject.InteractionAllowedChecks.Add(() =>
            {
                bool workerReady = CLevelController.Instance.GetUnitController().GetFreeWorkerByType(_interactableObject.RequiredWorkerType) != null;
                return StateMachine.CurrentState.GetType() == typeof(MoveToPointState) && workerReady;
            });
            _interactableObject.HandleInteractionDelegates.Add(() => { StateMachine.SetState(new EmptyState()); });
            _interactableObject.CancelInteractionDelegates.Add(() => { StateMachine.SetState(new MoveToPointState(this, CaravanEndpoint, 0f, true)); });

            // MoveToPointState with invisibleOnArrive set ends the trip in InvisibleDisabledState,
            // which the listener below reacts to.
            StateMachine.SetState(new MoveToPointState(this, CaravanEndpoint, 0f, true));
            StateMachine.OnStateChanged.AddListener(() =>
            {
                // Each arrival with a positive count respawns the caravan, so a count of 2 gives
                // three trips in all; after that the caravan stays hidden.
                if (StateMachine.CurrentState.GetType() == typeof(InvisibleDisabledState) &&
                    _caravansCount > 0)
                {
                    SetCurrentPosition(CaravanStartPoint.Position);
                    _interactableObject.ResetMe();
                    // Leaving InvisibleDisabledState makes the caravan visible and re-enables this
                    // component, which lets Update run the timer armed on the next line.
                    StateMachine.SetState(new EmptyState());
                    _isTimeoutActive = true;

                    _caravansCount--;
                }
            });
        }

        public void SetCaravanRobbedState()
        {
            GameController.Instance.GetAwardsController().AddAwardCollectableProgress(AwardCollectableType.ROB_X_CARAVANS, 1);
            StateMachine.SetState(new CamelCaravanRobbedState(this));
        }

        void Update()
        {
            if (_isTimeoutActive)
            {
                _timePassed += Time.deltaTime;
            }

            // The timer is added to before this check in the same frame, so with a timeout of 3
            // the trip restarts on the first frame at or past 3 seconds.
            if (_isTimeoutActive && _timePassed >= _caravanTimeout)
            {
                _isTimeoutActive = false;
                _timePassed = 0;

                StateMachine.SetState(new MoveToPointState(this, CaravanEndpoint, 0f, true));
            }
        }
    }
}
