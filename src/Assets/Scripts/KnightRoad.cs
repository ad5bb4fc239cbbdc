/*
 * A knight who walks a road toward an endpoint and can be stopped by a worker. It can come back up
 * to _caravansCount more times. Start snaps the start and end points to road waypoints and hooks
 * the knight into its interactable. Interaction is allowed only while the knight is moving and a
 * free worker of the required type exists. Interaction halts him, cancelling resumes the walk, and
 * a worker's arrival makes him face that worker and attack. Each time he reaches
 * InvisibleDisabledState, he is teleported to the start, reset and kept idle. Update then restarts
 * the walk after _caravanTimeout seconds.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game {
    public class KnightRoad : CharacterController {
        [SerializeField]
        private float _caravanTimeout;
        [SerializeField]
        private int _caravansCount;
        [SerializeField]
        private Transform _caravanEndpoint;

        public Point CaravanEndpoint { get; private set; }
        public Point CaravanStartPoint { get; private set; }

        private InteractableObject _interactableObject;
        /// <summary>
        /// This counts up only while _isTimeoutActive is true. It is reset to zero when the timeout
        /// ends.
        /// </summary>
        private float _timePassed;
        private bool _isTimeoutActive;

        private void Start() {
            CaravanEndpoint = CWaypoints.Instance.GetNearPoint(_caravanEndpoint.position);
            CaravanStartPoint = CWaypoints.Instance.GetNearPoint(transform.position);
            _interactableObject = GetComponent<InteractableObject>();
            _interactableObject.InteractionAllowedChecks.Add(() => {
                // The free-worker lookup runs on every check, not once. The check needs both
                // conditions: the knight must be in MoveToPointState and a free worker must exist.
                var freeWorker = CLevelController.Instance.GetUnitController().GetFreeWorkerByType(_interactableObject.RequiredWorkerType);

                return StateMachine.CurrentState.GetType() == typeof(MoveToPointState) && freeWorker != null;
            });
            _interactableObject.HandleInteractionDelegates.Add(() => { StateMachine.SetState(new EmptyState()); });
            _interactableObject.CancelInteractionDelegates.Add(() => { StateMachine.SetState(new MoveToPointState(this, CaravanEndpoint, 0f, true)); });
            _interactableObject.WorkerArrivedDelegates.Add(w => {
                SetDirection(w.transform.position, false);
                PlayAnimation("attack");
            });

            // The first walk starts before the OnStateChanged listener is added, so this initial
            // change is not seen by the respawn logic.
            StateMachine.SetState(new MoveToPointState(this, CaravanEndpoint, 0f, true));

            StateMachine.OnStateChanged.AddListener(() => {
                // The listener also fires for the EmptyState it sets itself. The type check
                // ignores that change, so the count goes down only once per disappearance.
                if (StateMachine.CurrentState.GetType() == typeof(InvisibleDisabledState) && _caravansCount > 0) {
                    SetCurrentPosition(CaravanStartPoint.Position);
                    _interactableObject.ResetMe();
                    StateMachine.SetState(new EmptyState());
                    _isTimeoutActive = true;
                    _caravansCount--;
                }
            });
        }

        private void Update() {
            if (_isTimeoutActive) {
                _timePassed += Time.deltaTime;
            }

            // When the timeout is reached, the flag and the timer are cleared before the new walk
            // begins, so the timeout can start again cleanly after the next disappearance.
            if (_isTimeoutActive && _timePassed >= _caravanTimeout) {
                _isTimeoutActive = false;
                _timePassed = 0;
                StateMachine.SetState(new MoveToPointState(this, CaravanEndpoint, 0f, true));
            }
        }

        public void KnightDefeat() {
            StartCoroutine(DefeatCoroutine());
        }

        private IEnumerator DefeatCoroutine() {
            // Timeline: about 1 s for the die animation, then a 1 s fade of every child renderer
            // to zero alpha, then the state change to hidden.
            PlayAnimation("die");
            yield return new WaitForSeconds(1);
            GetComponentsInChildren<MeshRenderer>().ToList()
                .ForEach(r => r.material.DOFade(0, 1));
            yield return new WaitForSeconds(1);

            StateMachine.SetState(new InvisibleDisabledState(this));

            // Alpha is set straight back to 1 with zero duration, so the knight is visible again
            // when he respawns.
            GetComponentsInChildren<MeshRenderer>().ToList()
                .ForEach(r => r.material.DOFade(1, 0));
        }
    }
}
