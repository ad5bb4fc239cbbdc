/*
 * A building where a stationed worker activates a child militia unit that attacks enemies inside a
 * radius. Clicking the tent either registers it as a worker target or, when a worker is already
 * stationed, sends the militia to the tent. An arriving unit that is not of the worker type
 * releases the stationed worker and hides the militia. While the militia is active and has no
 * target, Update periodically scans for an enemy to assign. The border sprite is scaled to the
 * radius and shown on hover only while a worker is stationed.
 */
using Common.Managers;
using DG.Tweening;
using UnityEngine;

namespace game
{
    public class MilitaryTent : Interactable.WorkerController
    {
        public float AttackRadius;
        public SpriteRenderer BorderRenderer;
        public GameObject TentHotspotGameObject;

        private IWorker _militia;
        private IWorker _worker;
        private float _timePassed;

        private float _checkTimeout = 0.2f;
        private Point _militiaInitialPos;
        private CUnitController _uc;
        private BuildingIcon _buildingIcon;
        private Interactable.IMouseEvents _tentHotspot;

        private void OnValidate()
        {
            // Skipped when there is no border renderer or sprite to measure.
            if (BorderRenderer?.sprite == null) return;

            // Scales the border so its world size equals the attack diameter. With radius 3 and a
            // sprite 2 units wide, the x scale is 2*3/2 = 3.
            BorderRenderer.transform.localScale = new Vector3(2f * AttackRadius / BorderRenderer.sprite.bounds.size.x,
                2f * AttackRadius / BorderRenderer.sprite.bounds.size.y, 1f);
        }

        protected override void CancelInteraction()
        {
            IsWorkTarget = false;
            Self.GetGameWorkersInterface().RemoveWorkerTarget(Self);
        }

        /// <summary>
        /// Called when a unit reaches the tent. A worker-type unit takes the post; any other unit
        /// ends it.
        /// </summary>
        protected override void OnWorkerArrived(IWorker worker)
        {
            IsWorkTarget = false;
            if (worker.WorkerType == E_PEOPLE_TYPE.E_WORKER)
            {
                //switch workers and states
                _worker = worker;
                _worker.StateMachine.SetState(new BuildingWorkingState(worker));
                _buildingIcon.Lighten();

                _militia.GetGameObject().SetActive(true);
                // The militia has just been reactivated, and it is reset to its default state at
                // the end of the frame.
                this.ExecAtTheEndOfFrame(() => { _militia.ToDefaultState(); });
                return;
            }

            //change working worker to default state
            _worker.ToDefaultState();
            _worker = null;
            _buildingIcon.Darken();
            _militia.StopWorking();
            _militia.GetGameObject().SetActive(false);
        }

        protected override bool IsInteractionAllowed()
        {
            // Interaction is refused while a request is pending, when no worker can come, or while
            // an active militia is moving to work.
            return !IsWorkTarget && WorkerCanCame() &&
                   (!_militia.GetGameObject().activeSelf ||
                    _militia.StateMachine.CurrentState.GetType() != typeof(MovingToWorkState));
        }

        protected override bool IsBubbleAllowed()
        {
            return !IsWorkTarget;
        }

        protected override void InitListeners()
        {
            _uc = CLevelController.Instance.GetUnitController();
            _buildingIcon = GetComponentInChildren<BuildingIcon>();
            _militia = GetComponentInChildren<IWorker>(true);
            _militiaInitialPos = CWaypoints.Instance.GetNearPoint(_militia.transform.position);
            BorderRenderer.transform.localScale = new Vector3(2f * AttackRadius / BorderRenderer.sprite.bounds.size.x,
                2f * AttackRadius / BorderRenderer.sprite.bounds.size.y, 1f);
            // The border stays hidden until the hotspot is hovered while a worker is stationed.
            BorderRenderer.enabled = false;
            _tentHotspot = TentHotspotGameObject.GetComponent<Interactable.IMouseEvents>();
            _tentHotspot.OnMouseEnterInteraction.AddListener(() =>
            {
                if (_worker != null)
                {
                    BorderRenderer.enabled = true;
                }
            });
            _tentHotspot.OnMouseExitInteraction.AddListener(() => { BorderRenderer.enabled = false; });
            // With a worker stationed, the militia is sent to the tent, and its arrival ends the
            // post. Otherwise the tent is registered as a worker target only if no request is
            // already pending.
            Self.HandleInteractionDelegates.Add(() =>
            {
                if (_worker != null)
                {
                    _militia.AddTarget(Self);
                }
                else if (!IsWorkTarget)
                {
                    Self.GetGameWorkersInterface().AddWorkerTarget(Self);
                }

                IsWorkTarget = true;
            });
            // A right click cancels only a pending worker request, never an active post.
            Self.MouseEvents.OnMouseRightDownInteraction.AddListener(() =>
            {
                if (IsWorkTarget && _worker == null)
                {
                    CancelInteraction();
                    IsWorkTarget = false;
                }
            });

            InitCheckMarker();
            Self.CollectBubbleInfoDelegates.Add(AddBubbleInfo);
        }

        public void UpdateAttackRadius(float radius)
        {
            AttackRadius = radius;
            // Uses the same scaling as OnValidate, so the border matches a radius changed at
            // runtime.
            BorderRenderer.transform.localScale = new Vector3(2f * AttackRadius / BorderRenderer.sprite.bounds.size.x,
                2f * AttackRadius / BorderRenderer.sprite.bounds.size.y, 1f);
        }

        private void Update()
        {
            // Scanning runs only while the militia is visible and has no current target.
            if (!_militia.GetGameObject().activeSelf || _militia.CurrentTarget != null) return;

            _timePassed += Time.deltaTime;
            // Throttles scans to one per _checkTimeout seconds, 0.2 by default, instead of every
            // frame.
            if (_timePassed < _checkTimeout) return;

            _timePassed = 0;
            // Takes the first enemy in the zone that can be targeted and is not immune, and
            // assigns it only if it also implements IWorkerTarget.
            if (_uc.GetEnemiesInAZone(BorderRenderer.transform.position, AttackRadius)
                .Find(e => e.CanBeTarget() && !e.Config.IsImmuneToDamage) is IWorkerTarget target)
            {
                _militia.AddTarget(target);
            }
        }

        protected override void AddBubbleInfo(BubbleInfo info)
        {
            // The bubble title key shows whether clicking would stop the stationed worker or
            // request one.
            info.Title = _worker != null ? "stop_working" : "add_worker";
        }
    }
}
