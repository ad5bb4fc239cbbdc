/*
 * Runs a bonfire that a worker can be assigned to by left-click. While a worker is present, it
 * charges the current state's price on a timer and kills spirit enemies inside AttackRadius.
 * Left-click posts the bonfire as a worker target. OnWorkerArrived then stores the worker and puts
 * it in WorkingState, which starts Update's paying and attacking. A failed payment, a second
 * left-click or a right-click while waiting all go through CancelInteraction, which releases
 * everything. The state follows from _worker and IsWorkTarget: idle is both clear, waiting is
 * IsWorkTarget true with _worker null, and working is _worker set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class BonfireWorkerController : Interactable.WorkerController
    {
        /// <summary>
        /// World-unit radius shared by the border sprite (sized to twice this, the diameter) and
        /// the enemy search in Update.
        /// </summary>
        public float AttackRadius;
        public SpriteRenderer BorderRenderer;
        public MouseEvents BonfireHotzone;
        public HitCircle HitCircle;
        /// <summary>
        /// Seconds between payments; a payment happens only once the accumulated time strictly
        /// exceeds this value.
        /// </summary>
        public float PayTimeout;

        public UnityEvent OnWorkStarted = new UnityEvent();
        public UnityEvent OnWorkStopped = new UnityEvent();

        /// <summary>
        /// Worker currently at the bonfire; null means nobody has arrived yet, and Update does
        /// nothing while it is null.
        /// </summary>
        private IWorker _worker;
        /// <summary>
        /// Time accumulated since the last payment; reset on payment and on cancel, so a new worker
        /// starts a fresh interval.
        /// </summary>
        private float _timePassed;

        private CUnitController _uc;
        private BuildingIcon _buildingIcon;
        private CLevelController _levelController;

        private Animator _fireAnimator;
        /// <summary>
        /// Resets both the waiting and working phases and withdraws the target from the workers
        /// interface, so no worker is dispatched here afterwards.
        /// </summary>
        protected override void CancelInteraction()
        {
            IsWorkTarget = false;
            _worker?.StopWorking();
            _worker = null;
            _timePassed = 0;
            _buildingIcon.Darken();

            Self.GetGameWorkersInterface().RemoveWorkerTarget(Self);
            OnWorkStopped.Invoke();
        }
        /// <summary>
        /// The pending request is fulfilled, so IsWorkTarget is cleared; storing the worker is what
        /// switches Update into its paying loop.
        /// </summary>
        protected override void OnWorkerArrived(IWorker worker)
        {
            _worker = worker;
            _worker.StateMachine.SetState(new WorkingState(worker, Self));
            _buildingIcon.Lighten();
            IsWorkTarget = false;
            OnWorkStarted.Invoke();
        }
        protected override bool IsInteractionAllowed()
        {
            // True only when idle: not waiting for a worker, not worked, and the base
            // WorkerCanCame check passes.
            return !IsWorkTarget && WorkerCanCame() && _worker == null;
        }
        
        protected override bool IsBubbleAllowed()
        {
            // The info bubble is suppressed while a worker is on its way.
            return !IsWorkTarget;
        }

        /// <summary>
        /// Wires hover and click handlers. The hover handlers read _levelController, which Start
        /// assigns.
        /// </summary>
        protected override void InitListeners()
        {
            _uc = CLevelController.Instance.GetUnitController();
            _buildingIcon = GetComponentInChildren<BuildingIcon>();

            // Sizes the border to the attack diameter, e.g. radius 3 gives a 6x6 sprite; it stays
            // hidden until the pointer enters the hotzone.
            BorderRenderer.size = new Vector2(AttackRadius * 2, AttackRadius * 2);
            BorderRenderer.enabled = false;
            BonfireHotzone.OnMouseEnterInteraction.AddListener(() =>
            {
                BorderRenderer.enabled = true;
                HitCircle.Show(true);

                // While a worker is present, the border and hit circle still show, but the cost
                // bubble does not.
                if (_worker != null)
                    return;

                var info = new BubbleInfo
                {
                    Title = "bonfire",
                    Position = BonfireHotzone.transform.position,
                    NeedRes = Self.CurrentStateData.Price.Resources,
                    PostfixText = GameController.Instance.GetTextReplaceController().GetTextByKey("Per_second")
                };
                _levelController.Bubble.ShowBubble(info);
            });
            BonfireHotzone.OnMouseExitInteraction.AddListener(() =>
            {
                HitCircle.Hide();
                BorderRenderer.enabled = false;
                _levelController.Bubble.HideBubble();
            });
            Self.MouseEvents.OnMouseLeftDownInteraction.AddListener(() =>
            {
                // Left-click: a present worker is dismissed; an idle bonfire requests a worker; if
                // neither is possible and no request is pending, an alarm plays. A click while a
                // request is pending does nothing.
                if (_worker != null)
                {
                    CancelInteraction();
                }
                else if (IsInteractionAllowed())
                {
                    Self.GetGameWorkersInterface().AddWorkerTarget(Self);
                    IsWorkTarget = true;
                }
                else if (IsWorkTarget == false)
                {
                    Self.StartAlarm();
                }
            });

            Self.MouseEvents.OnMouseRightDownInteraction.AddListener(() =>
            {
                // Right-click only cancels a pending request; it does not touch a worker already
                // working here.
                if (IsWorkTarget)
                    CancelInteraction();
            });

            InitCheckMarker();
        }

        protected override void AddBubbleInfo(BubbleInfo info)
        {
            // Clears the cost and picks the title from whether a worker is currently present.
            info.NeedRes = new ResourceList();
            info.Title = _worker != null ? "stop_working" : "add_worker";
        }

        private void Start()
        {
            _levelController = CLevelController.Instance;
            // The fire animator is looked up by name on a sibling under the parent transform.
            _fireAnimator = transform.parent.Find("fire_halo").GetComponent<Animator>();
            
            _levelController.WeatherController.OnWeatherChange.AddListener(OnWeatherChange);
        }

        private void OnWeatherChange(WeatherTypes weather)
        {
            var isNight = weather == WeatherTypes.NIGHT;
            // The Night float is 1 only for NIGHT and 0 for every other weather type.
            _fireAnimator.SetFloat("Night", isNight ? 1 : 0);
        }


        private void Update()
        {
            if (_worker == null)
                return;

            _timePassed += Time.deltaTime;
            // With PayTimeout 1, a payment fires on the first frame where accumulated time passes
            // 1 second; any leftover fraction is dropped by the reset to 0.
            if (_timePassed > PayTimeout)
            {
                _timePassed = 0;
                var resourceList = Self.StatesApi.CurrentStateData.Price.Resources;

                // If the player cannot pay, the worker is released and this frame skips the
                // attack.
                if (Self.GetPlayerResourcesInterface().PayPrice(resourceList) == false)
                {
                    CancelInteraction();
                    return;
                }
                // Only the first resource entry of the price is shown, negated, as floating income
                // text.
                CLevelController.Instance.ShowIncomeText(resourceList.Keys.First(), -resourceList.Values.First(), transform.position);
            }

            // Finds the first SPIRIT among enemies within AttackRadius of the border's position;
            // List.Find returns null when none match.
            var target = _uc.GetEnemiesInAZone( BorderRenderer.transform.position, AttackRadius )
                .Find(e => e.Config.Type == EnemyType.SPIRIT);
            if (target != null)
            {
                // Hits at most one spirit per frame, for 1000 damage.
                target.DealDamage(1000.0f);
            }
        }

    }
}
