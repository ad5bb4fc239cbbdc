/*
 * Base enemy component that wires mouse events to worker targeting, tracks HP with an optional bar
 * and drives behavior through the character's state machine. A left-click pays the configured
 * price and queues the enemy as a worker target, shown by CheckMarker being active; a right-click
 * refunds and unqueues it. When the worker arrives a fight starts, and DealDamage switches to
 * EnemyDieState at zero HP. DeathProcessor is the overridable death coroutine that either returns
 * the enemy to its spawn pool or sends it back. Update scares workers inside the threat zone, and
 * EnemyConfig holds the per-enemy settings and animation events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    [RequireComponent(typeof(CharacterController))]
    public class CEnemy : MonoBehaviour, IEnemy, IWorkerTarget
    {
        /// <summary>
        /// Assigned in the inspector; Awake already reads BaseHp from it.
        /// </summary>
        [SerializeField] private EnemyConfig _config;
        
        /// <summary>
        /// Hashed once and shared with subclasses, both to play the death state and to test whether
        /// the Animator has one.
        /// </summary>
        protected static readonly int DieAction = Animator.StringToHash("die");

        private float _currentHp;
        /// <summary>
        /// The marker's active flag doubles as the queued-as-target flag: IsWorkTarget reads it,
        /// and clicking, cancelling, fighting and worker arrival switch it.
        /// </summary>
        protected GameObject CheckMarker;

        protected CProgressBar HpBar;
        protected HitCircle HitCircle;
        protected CUnitController UnitController;
        
        public EnemyConfig Config => _config;
        public List<Point> PatrolWaypoints { get; set; }
        public EnemySpawnPoint SpawnPoint { get; private set; }
        public bool IsSummoned { get; set; }
        public int PatrolIndex { get; set; }
        public EnemyEvent OnDefeated { get; } = new EnemyEvent();

        public CharacterStateMachine StateMachine => CharacterController.StateMachine;
        public CharacterController CharacterController { get; private set; }
        
        /// <summary>
        /// Both read CharacterController, which is assigned in Awake, so they are only valid after
        /// Awake.
        /// </summary>
        public Point RoadPoint => CharacterController.CurrentRoadPoint;
        public Vector3 OffsetPoint => CharacterController.CurrentRoadPoint.Position;

        public E_PEOPLE_TYPE RequiredWorkerType => Config.CanBeTargetedBy;
        public bool IsWorkTarget => CheckMarker.activeSelf;
        public List<VoidDelegate> CancelInteractionDelegates { get; } = new List<VoidDelegate>();

        /// <summary>
        /// The setter pushes the fraction to the HP bar, for example 25 out of BaseHp 100 fills
        /// 0.25; the value is not clamped, so overkill gives a negative fraction.
        /// </summary>
        public float CurrentHp
        {
            get => _currentHp;
            protected set
            {
                _currentHp = value;
                HpBar?.FillPercentAmount(_currentHp / Config.BaseHp);
            }
        }

        /// <summary>
        /// Explicit implementation so the interface's gameObject resolves to this component's
        /// GameObject.
        /// </summary>
        UnityEngine.GameObject IWorkerTarget.gameObject => gameObject;

        public IMouseEvents MouseEvents { get; private set; }

        /// <summary>
        /// HP may drop below zero; the state-type check makes sure EnemyDieState is entered once,
        /// however many hits land after HP reaches zero.
        /// </summary>
        public void DealDamage(float damage)
        {
            CurrentHp -= damage;
            
            // The bar is hidden by InitHpBar and first appears here, on the first hit.
            HpBar?.gameObject.SetActive(true);

            if (CurrentHp <= 0 && CharacterController.StateMachine.CurrentState.GetType() != typeof(EnemyDieState))
            {
                HpBar?.gameObject.SetActive(false);
                CharacterController.StateMachine.SetState(new EnemyDieState(this));
            }
        }

        public virtual void GoToMainState()
        {
            CharacterController.StateMachine.SetState(new EnemyPatrolState(this));
        }

        /// <summary>
        /// Searches a sphere at the vision collider's world-space centre using its local radius;
        /// results that are not IWorker become null after the cast.
        /// </summary>
        public List<IWorker> GetVisibleWorkersWithInterface<T>()
        {
            var zone = Config.VisionZoneCollider;
            
            return UnitController
                .GetWorkersInZoneWithInterface<T>(zone.transform.TransformPoint(zone.center), zone.radius)
                .ConvertAll(w => w as IWorker);
        }

        public void FightWith(CharacterController characterController)
        {
            this.CharacterController.StateMachine.SetState(new EnemyFightState(this, characterController));
            // Clearing the marker makes IsWorkTarget false, so the fight can no longer be
            // cancelled or queued again.
            CheckMarker.SetActive(false);
        }

        public void Freeze(float freezeTime)
        {
            // Freezing is skipped while fighting and for enemies without a child named "iceblock",
            // so only enemies built with that child can be frozen.
            if (this.CharacterController.StateMachine.CurrentState.GetType() == typeof(EnemyFightState)
                || transform.Find("iceblock") == null)
            {
                return;
            }
            
            this.CharacterController.StateMachine.SetState(new EnemyFrozenState(this, freezeTime));
        }
        
        /// <summary>
        /// Prepares a pooled enemy for reuse: full HP, no OnDefeated listeners, the object active
        /// again, the marker cleared, speed and patrol index back to their start; subclasses extend
        /// it.
        /// </summary>
        public virtual void Reset()
        {
            CurrentHp = Config.BaseHp;
            OnDefeated.RemoveAllListeners();
            
            gameObject.SetActive(true);
            CheckMarker.SetActive(false);

            CharacterController.ResetSpeed();
            
            PatrolIndex = 0;
        }

        public void Spawn(EnemySpawnPoint spawn)
        {
            SpawnPoint = spawn;
            // The spawn point's path replaces any patrol waypoints built from a Graph in Awake.
            PatrolWaypoints = SpawnPoint.MovingGraphWaypoints;
            CharacterController.SetCurrentPosition(SpawnPoint.SpawnPoint);
            
            CharacterController.StateMachine.SetState(new EnemySpawnState(this));
        }

        public void MoveBackToSpawnPoint()
        {
            // Does nothing for enemies without a spawn point, while fighting, or while queued as a
            // worker target.
            if (SpawnPoint == null || CharacterController.StateMachine.CurrentState.GetType() == typeof(EnemyFightState) || IsWorkTarget)
            {
                return;
            }
            
            CharacterController.StateMachine.SetState(new EnemyMoveBackState(this));
        }
        
        /// <summary>
        /// Needs a component implementing IMouseEvents and a live CLevelController. The HP bar is
        /// found before CurrentHp is first set, so the setter can fill it; Init waits until Start.
        /// </summary>
        private void Awake()
        {
            CharacterController = GetComponent<CharacterController>();
            
            UnitController = CLevelController.Instance.GetUnitController();
            MouseEvents = GetComponent<IMouseEvents>();

            HitCircle = GetComponentInChildren<HitCircle>();
            
            MouseEvents.OnMouseLeftDownInteraction.AddListener(HandleInteraction);
            MouseEvents.OnMouseRightDownInteraction.AddListener(CancelInteraction);
            MouseEvents.OnMouseEnterInteraction.AddListener(OnMouseEnterHandler);
            MouseEvents.OnMouseExitInteraction.AddListener(OnMouseExitHandler);

            InitCheckMarker();
            InitHpBar();
            
            CurrentHp = Config.BaseHp;

            // An optional Graph replaces the patrol path: each local graph point is moved to world
            // space and snapped to the nearest waypoint.
            var graph = GetComponent<Graph>();

            if (graph != null)
            {
                PatrolWaypoints = new List<Point>();
                graph.Points.ForEach(point => PatrolWaypoints
                    .Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(point.Point))));
            }
        }

        private void Start()
        {
            Init();
        }

        /// <summary>
        /// Sound, removal from active enemies, the level event and the award come before the
        /// per-type ending. Skeletons wait 2 s, mummies and evil scrolls 1 s, and others with a
        /// "die" state wait for that animation's normalized time to reach 1; each of these then
        /// goes back to the spawn pool. Types without a "die" state switch to EnemyMoveBackState
        /// instead.
        /// </summary>
        public virtual IEnumerator DeathProcessor()
        {
            CharacterController.StopMoving();

            var gc = GameController.Instance;
            var lc = CLevelController.Instance;
            
            gc.GetSoundManager().PlayOneShotSound(Config.DefeatSound);
            lc.GetUnitController().RemoveActiveEnemy(this);
            
            lc.OnEnemyDefeated.Invoke(this);
            
            ApplyCollectableAward();

            Config.OnDeathAnimationStarted.Invoke();

            if (Config.Type == EnemyType.SKELETON)
            {
                yield return new WaitForSeconds(2f);
                SpawnPoint.PutEnemyBackToPool(this);
            }
            else if (Config.Type == EnemyType.MUMMY || Config.Type == EnemyType.EVIL_SCROLL)
            {
                yield return new WaitForSeconds(1f);
                SpawnPoint.PutEnemyBackToPool(this);
            }
            else if (this.CharacterController.Animator.HasState(0, DieAction))
            {
                this.CharacterController.Animator.Play(DieAction);

                // Waiting one frame lets the Animator enter the die state before normalizedTime is
                // read, so the loop does not measure the previous state.
                yield return null;

                while (this.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                {
                    yield return null;
                }
                
                SpawnPoint.PutEnemyBackToPool(this);
            }
            else
            {
                StateMachine.SetState(new EnemyMoveBackState(this));
            }
            
            Config.OnDeathAnimationFinished.Invoke();
        }

        /// <summary>
        /// Only the listed types advance a kill award, by one each; WOLF and APOLLO_WOLF share a
        /// counter, SPIRIT maps to KILL_X_GORGONS, and any other type adds nothing.
        /// </summary>
        private void ApplyCollectableAward()
        {
            var controller = GameController.Instance.GetAwardsController();
            switch (Config.Type)
            {
                case EnemyType.BOAR:
                    controller.AddAwardCollectableProgress(AwardCollectableType.KILL_X_BOARS, 1);
                    break;
                case EnemyType.SUCCUBUS:
                    controller.AddAwardCollectableProgress(AwardCollectableType.KILL_X_SUCCUBUS, 1);
                    break;
                case EnemyType.WOLF:
                case EnemyType.APOLLO_WOLF:
                    controller.AddAwardCollectableProgress(AwardCollectableType.KILL_X_WOLFS, 1);
                    break;
                case EnemyType.SPIRIT:
                    controller.AddAwardCollectableProgress(AwardCollectableType.KILL_X_GORGONS, 1);
                    break;
                case EnemyType.WEREWOLF:
                    controller.AddAwardCollectableProgress(AwardCollectableType.KILL_X_WEREWOLFS, 1);
                    break;
                case EnemyType.EVIL_SCROLL:
                    controller.AddAwardCollectableProgress(AwardCollectableType.KILL_X_SCROLLS, 1);
                    break;
                case EnemyType.FIRE_SPIRIT:
                    controller.AddAwardCollectableProgress(AwardCollectableType.KILL_X_FIRE_SPIRITS, 1);
                    break;
            }
        }

        /// <summary>
        /// Runs from Start, after every Awake; subclasses override it to do their own setup first.
        /// </summary>
        protected virtual void Init()
        {
            this.CharacterController.StateMachine.SetState(new EnemySpawnState(this));
        }

        /// <summary>
        /// Targetable only when the config names a worker type other than E_TIME and the enemy is
        /// not retreating, fighting or dying.
        /// </summary>
        public virtual bool CanBeTarget()
        {
            var currentStateType = CharacterController.StateMachine.CurrentState.GetType();

            return Config.CanBeTargetedBy != E_PEOPLE_TYPE.E_TIME
                   && currentStateType != typeof(EnemyMoveBackState)
                   && currentStateType != typeof(EnemyFightState)
                   && currentStateType != typeof(EnemyDieState);
        }

        public virtual void OnWorkerArrived(IWorker hero)
        {
            CheckMarker.SetActive(false);
            
            // Checked again on arrival because the enemy's state may have changed while the worker
            // walked over; if it fails, the worker goes back to its default state.
            if (CanBeTarget())
            {
                hero.StateMachine.SetState(new FightingState(hero, this));
            }
            else
            {
                Debug.LogError("FIGHT BUG OCCURENCE");
                hero.ToDefaultState();
            }
        }

        private void OnMouseExitHandler()
        {
            HitCircle.Hide();

            CLevelController.Instance.Bubble.HideBubble();
        }

        protected virtual void OnMouseEnterHandler()
        {
            // No hover feedback for untargetable or already queued enemies.
            if (!CanBeTarget() || CheckMarker.activeSelf)
            {
                return;
            }
            
            // && binds tighter than ||, so the bubble shows when there is a price, when the
            // targeting worker is not a hero, or when a required resource sprite is missing.
            if (!Config.SetTargetPrice.IsEmpty() ||
                Config.CanBeTargetedBy != E_PEOPLE_TYPE.E_HERO ||
                _config.SpecialRequirementsSprite != null &&!CLevelController.Instance.Resources.ContainsKey(_config.SpecialRequirementsSprite))
            {
                var info = new BubbleInfo(
                    "attack_enemy",
                    transform.position,
                    Config.SetTargetPrice,
                    null,
                    new List<E_PEOPLE_TYPE> {Config.CanBeTargetedBy},
                    null);
                
                info.FollowGameObject = gameObject;

                if (_config.SpecialRequirementsSprite != null)
                {
                    info.RequiredRes = new List<Sprite> {Config.SpecialRequirementsSprite};
                }

                CLevelController.Instance.Bubble.ShowBubble(info);
            }

            // The hit circle is shown whenever the early return was not taken, with or without a
            // bubble.
            HitCircle.Show(true);
        }

        protected virtual void HandleInteraction()
        {
            // Queueing needs a targetable enemy that is not already queued, a worker of the
            // required type, and any special resource.
            if (!CanBeTarget() || CheckMarker.activeSelf
                               || UnitController.GetWorkerByType(Config.CanBeTargetedBy) == null
            || _config.SpecialRequirementsSprite != null && !CLevelController.Instance.Resources.ContainsKey(_config.SpecialRequirementsSprite))
            {
                return;
            }

            if (!Config.SetTargetPrice.IsEmpty())
            {
                // The price is paid before queueing, so a failed payment leaves the enemy unqueued
                // and unmarked.
                if (!CLevelController.Instance.PayPrice(Config.SetTargetPrice))
                {
                    return;
                }
            }

            UnitController.AddWorkerTarget(this);
            CheckMarker.SetActive(true);
        }

        public void CancelInteraction()
        {
            // Undoes HandleInteraction; it is ignored mid-fight or when the enemy is not queued,
            // so a refund is never given twice for one payment.
            if (CharacterController.StateMachine.CurrentState.GetType() ==
                typeof(EnemyFightState) || !IsWorkTarget)
            {
                return;
            }

            if (!Config.SetTargetPrice.IsEmpty())
            {
                CLevelController.Instance.AddResources(Config.SetTargetPrice);
            }

            CheckMarker.SetActive(false);
            UnitController.RemoveWorkerTarget(this);

            // Runs from a copy so a listener can add or remove delegates without breaking the
            // iteration.
            var delegates = new List<VoidDelegate>(CancelInteractionDelegates);

            delegates.ForEach(d => d());
        }
        
        protected virtual void Update()
        {
            var zone = Config.ThreatZoneCollider;

            var currentStateType = CharacterController.StateMachine.CurrentState.GetType();
            
            // Only visible enemies with a threat zone act, and not while fighting, spawning, dying
            // or frozen.
            if (!CharacterController.IsVisible || zone == null || currentStateType == typeof(EnemyFightState)
                                    || currentStateType == typeof(EnemySpawnState)
                                    || currentStateType == typeof(EnemyDieState)
                                    || currentStateType == typeof(EnemyFrozenState))
            {
                return;
            }

            if (CharacterController.StateMachine.CurrentState.GetType() == typeof(EnemyAnimatedScareState))
            {
                ScareWorkers();
            }
            else
            {
                // Each scarable worker in the zone sets a new EnemyAnimatedScareState, so with
                // several workers the last one in the list is the one kept.
                UnitController
                    .GetWorkersInZoneWithInterface<IScare>(zone.transform.TransformPoint(zone.center), zone.radius)
                    .FindAll(w => w.CanBeScared)
                    .ForEach(worker =>
                    {
                        CharacterController.StateMachine.SetState(new EnemyAnimatedScareState(this, worker as IWorker));
                    });
            }
        }

        protected void ScareWorkers()
        {
            // Repeats the state checks because Goblin and GoblinThief call it from their own
            // Update without the base guard; unlike Update's search, it does not filter on
            // CanBeScared.
            if (Config.ThreatZoneCollider != null
                                    && CharacterController.StateMachine.CurrentState.GetType() != typeof(EnemyFightState)
                                    && CharacterController.StateMachine.CurrentState.GetType() != typeof(EnemySpawnState)
                                    && CharacterController.StateMachine.CurrentState.GetType() != typeof(EnemyDieState)
                                    && CharacterController.StateMachine.CurrentState.GetType() != typeof(EnemyFrozenState))
            {
                var zone = Config.ThreatZoneCollider;

                UnitController
                    .GetWorkersInZoneWithInterface<IScare>(zone.transform.TransformPoint(zone.center), zone.radius)
                    .ForEach(worker => worker.ScareMe());
            }
        }

        private void InitHpBar()
        {
            // The bar is optional; when present, it starts full and hidden until DealDamage shows
            // it.
            HpBar = GetComponentInChildren<CProgressBar>();

            if (HpBar != null)
            {
                HpBar.FillPercentAmount(1);
                HpBar.gameObject.SetActive(false);
            }
        }

        private void InitCheckMarker()
        {
            // Uses a child named "CheckMarker" if there is one; otherwise it creates the level's
            // default mark one unit toward negative z.
            CheckMarker = transform.Find("CheckMarker")?.gameObject;
            
            if (CheckMarker == null)
            {
                CheckMarker = Instantiate(CLevelController.Instance.DefaultCheckMark, transform);
                CheckMarker.transform.position = transform.position + Vector3.back;
            }

            var markerScale = CheckMarker.transform.localScale;
            // Multiplies the local x scale by the sign of the world x scale, so under a mirrored
            // parent (negative x) the mark ends up facing the normal way.
            markerScale.Scale(new Vector3(Mathf.Sign(CheckMarker.transform.lossyScale.x), 1f, 1f));
            CheckMarker.transform.localScale = markerScale;
            CheckMarker.SetActive(false);
        }
    }
    
    public class EnemyEvent: UnityEvent<IEnemy>
    { }
    
    /// <summary>
    /// Per-enemy inspector settings; the four UnityEvents are invoked around the spawn and death
    /// animations.
    /// </summary>
    [Serializable]
    public class EnemyConfig
    {
        public UnityEvent OnSpawnAnimationStarted = new UnityEvent();
        public UnityEvent OnSpawnAnimationFinished = new UnityEvent();
        public UnityEvent OnDeathAnimationStarted = new UnityEvent();
        public UnityEvent OnDeathAnimationFinished = new UnityEvent();

        public EnemyType Type;
        public bool IsImmuneToDamage;
        public E_PEOPLE_TYPE CanBeTargetedBy;
        public float BaseHp;
        public ResourceList SetTargetPrice;
        public SphereCollider ThreatZoneCollider;
        public SphereCollider VisionZoneCollider;
        public Sprite SpecialRequirementsSprite;
        public AudioClip SummonSound;
        public AudioClip DefeatSound;
    }
}
