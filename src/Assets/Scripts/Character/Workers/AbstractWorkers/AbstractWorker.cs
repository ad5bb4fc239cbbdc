/*
 * Shared base for worker characters: it holds each worker's bag, target, home point and idle
 * point, and turns orders into states on the CharacterController's state machine. Awake caches the
 * CharacterController, and Start then runs Init, which resolves HomePoint and StayIdlePoint and
 * enters AwakeAnimationState. Subclasses override Init, IsFree, AddTarget and StopWorking, and
 * must supply ToDefaultState. AddTarget checks the route for danger before it chooses
 * MovingToWorkState or FollowEnemyState. RemoveTarget falls back to ToDefaultState only while the
 * worker is still heading to work.
 */
using UnityEngine;

namespace game
{
    [RequireComponent(typeof(CharacterController))]
    public abstract class AbstractWorker : MonoBehaviour, IWorker
    {
        /// <summary>
        /// Optional scene marker; when it is set, Init snaps its position to the nearest waypoint
        /// to get StayIdlePoint.
        /// </summary>
        [SerializeField] private Transform _stayIdleCustomPoint;

        private ResourceList _bag;
        private static readonly int BoolIsBag = Animator.StringToHash("IsBag");

        [SerializeField] private WorkerConfig _config;
        [SerializeField] private E_PEOPLE_TYPE _workerType;
        private CharacterController _characterController;

        /// <summary>
        /// Read by SetSpeedMode: RUN copies RunSpeed and WALK copies IdleMoveSpeed into the
        /// controller's Speed.
        /// </summary>
        public float RunSpeed = 4.0f;
        public float IdleMoveSpeed = 0.5f;

        public ResourceList Bag
        {
            get => _bag;
            // The setter drives the IsBag animator flag from whether the bag is null, so it needs
            // the controller cached in Awake; assigning before that throws a
            // NullReferenceException.
            set
            {
                _bag = value;
                _characterController.Animator.SetBool(BoolIsBag, _bag != null);
            }
        }

        public WorkerConfig Config => _config;

        public E_PEOPLE_TYPE WorkerType
        {
            get => _workerType;
            set => _workerType = value;
        }

        public CharacterController CharacterController => _characterController;

        public CharacterStateMachine StateMachine => _characterController.StateMachine;

        public IWorkerTarget CurrentTarget { get; set; }

        public Point HomePoint { get; set; }

        public Point StayIdlePoint { get; set; }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        /// <summary>
        /// Compares exact runtime types, so a state derived from HomeIdleState or IdleState does
        /// not count as free.
        /// </summary>
        public virtual bool IsFree()
        {
            return CharacterController.StateMachine.CurrentState.GetType() == typeof(HomeIdleState) ||
                   CharacterController.StateMachine.CurrentState.GetType() == typeof(IdleState);
        }

        public virtual void AddTarget(IWorkerTarget target)
        {
            // Assigned before the danger check, so the target is recorded even when the order is
            // refused below.
            CurrentTarget = target;

            // If any dangerous point lies between the worker's road point and the target's road
            // point, the order is refused by cancelling the interaction on the target.
            if (CharacterController.Waypoints.GetRoadDangerousPoint(CharacterController.CurrentRoadPoint,
                    CurrentTarget.RoadPoint) != null)
            {
                CurrentTarget.CancelInteraction();
                return;
            }

            // Interactables get a walk-to-work state; every other target is cast to IEnemy and
            // chased.
            if (CurrentTarget is Interactable.InteractableObject)
            {
                CharacterController.StateMachine.SetState(
                    new MovingToWorkState(this, CurrentTarget as Interactable.InteractableObject));
            }
            else
            {
                CharacterController.StateMachine.SetState(new FollowEnemyState(this, CurrentTarget as IEnemy));
            }
        }

        public void RemoveTarget(IWorkerTarget target)
        {
            // Ignores stale removals: only the current target can be cleared.
            if (CurrentTarget == null || CurrentTarget != target)
            {
                return;
            }

            CurrentTarget = null;
            // Only a worker still on its way (MovingToWorkState or FlyingToWork) is sent back; in
            // any other state just the reference is dropped.
            if (_characterController.StateMachine.CurrentState.GetType() == typeof(MovingToWorkState) ||
                _characterController.StateMachine.CurrentState.GetType() == typeof(FlyingToWork))
            {
                ToDefaultState();
            }
        }

        public virtual void StopWorking()
        {
            CurrentTarget = null;
            ToDefaultState();
        }

        public void SetSpeedMode(WorkerSpeedMode mode)
        {
            // Modes without a case leave the speed unchanged.
            switch (mode) 
            {
                case WorkerSpeedMode.RUN:
                    _characterController.Speed = RunSpeed;
                    break;
                case WorkerSpeedMode.WALK:
                    _characterController.Speed = IdleMoveSpeed;
                    break;
            }
        }
        
        public abstract void ToDefaultState();
        /// <summary>
        /// Runs from Start, after Awake has cached the controller that SetHomeAndIdlePoints reads.
        /// </summary>
        protected virtual void Init()
        {
            SetHomeAndIdlePoints();  
            CharacterController.StateMachine.SetState(new AwakeAnimationState(this));
        }

        private void Awake()
        {
            _characterController = GetComponent<CharacterController>();
        }

        private void Start()
        {
            Init();
        }
        
        private void SetHomeAndIdlePoints()
        {
            if (_stayIdleCustomPoint != null) StayIdlePoint = CWaypoints.Instance.GetNearPoint(_stayIdleCustomPoint.position);

            // Falls back to the current road point when no custom point is set or the lookup gave
            // null.
            if (StayIdlePoint == null)
            {
                StayIdlePoint = CharacterController.CurrentRoadPoint;
            }

            // The listed types treat their spawn road point as home, and every other type uses the
            // unit controller's door point; both branches keep a HomePoint that is already
            // assigned.
            switch (WorkerType)
            {
                case E_PEOPLE_TYPE.E_MERCENARY:
                case E_PEOPLE_TYPE.E_DOG:
                case E_PEOPLE_TYPE.E_MILITIA:
                case E_PEOPLE_TYPE.E_RAVEN:
                case E_PEOPLE_TYPE.E_MAGIC_BOOK:
                    if (HomePoint == null)
                    {
                        HomePoint = CharacterController.CurrentRoadPoint;
                    }
                    break;
                default:
                {
                    HomePoint ??= CLevelController.Instance.GetUnitController().DoorPoint;
                    break;
                }
            }
        }
    }
}
