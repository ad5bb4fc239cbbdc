/*
 * Makes a scene object clickable and workable. Pointer events come from the IMouseEvents component
 * on the same object, and a left click runs HandleInteraction. That method fires the success or
 * failure delegate lists depending on whether InteractionAllowedChecks all pass. Other components
 * add behaviour by appending to the public delegate lists. Hovering shows a bubble filled by
 * CollectBubbleInfoDelegates and a hit circle that is re-evaluated on resource or road-danger
 * changes until the pointer leaves. The object also registers on its nearest waypoint with a
 * danger weight, kept in step with enable, disable and weight changes; MouseEvents is only
 * assigned in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using game;

namespace Interactable
{
	public class InteractableObject : MonoBehaviour, IWorkerTarget
	{
		public delegate bool BoolDelegate();

		public delegate void BubbleInfoDelegate(BubbleInfo info);

		public delegate void WorkerDelegate(IWorker worker);

		/// <summary>
		/// Gates a click: HandleInteraction and the green hit circle both need every entry to
		/// return true, and an empty list counts as allowed because All is true on no elements.
		/// </summary>
		public readonly List<BoolDelegate> InteractionAllowedChecks = new List<BoolDelegate>();

		/// <summary>
		/// Every entry must return true for hovering to show the bubble; an empty list means the
		/// bubble is always shown.
		/// </summary>
		public readonly List<BoolDelegate> BubbleAllowedChecks = new List<BoolDelegate>();

		public readonly List<VoidDelegate> HandleInteractionDelegates = new List<VoidDelegate>();

		public readonly List<VoidDelegate> FailedInteractionDelegates = new List<VoidDelegate>();

		public readonly List<WorkerDelegate> WorkerArrivedDelegates = new List<WorkerDelegate>();

		public readonly List<BubbleInfoDelegate> CollectBubbleInfoDelegates = new List<BubbleInfoDelegate>();

		[HideInInspector]
		public UnityEvent OnResetObject = new UnityEvent();

		[HideInInspector]
		public HitImage MainImage;

		[SerializeField]
		private string _tag;

		[SerializeField]
		private string _nameTitle;

		[SerializeField]
		private Transform _offsetTransform;

		[SerializeField]
		private Transform _lookDirectionTransform;

		[SerializeField]
		private Transform _bubbleTransform;

		/// <summary>
		/// When set, finishing all states strips the click listeners instead of turning the
		/// collider off, so hovering still shows the tooltip; ResetMe puts the clicks back.
		/// </summary>
		[SerializeField]
		private bool _keepTooltipAfterStatesFinished;

		/// <summary>
		/// A non-zero weight registers this object on its road point; read through DangerWeight it
		/// counts as 0 while no state is current.
		/// </summary>
		[SerializeField]
		private int _dangerWeight = 1;

		public bool ZControl = true;

		private IWorkerController _workerController;

		private StateController _stateController;

		private CLevelController _levelController;

		private Transform _offsetPoint;

		private HitCircle _hitCircle;

		/// <summary>
		/// Looked up anew on every read from the offset transform, or this transform when none is
		/// set, so moving the object can change which point it resolves to.
		/// </summary>
		public Point RoadPoint => CWaypoints.Instance.GetNearPoint(_offsetTransform == null ? transform.position : _offsetTransform.position);

		public Vector3 OffsetPoint
		{
			get
			{
				if (_offsetTransform == null)
				{
					return transform.position;
				}
				return _offsetTransform.position;
			}
		}

		/// <summary>
		/// A position rather than a direction vector, falling back to this object's own position.
		/// </summary>
		public Vector3 LookDirection
		{
			get
			{
				if (_lookDirectionTransform == null)
				{
					return transform.position;
				}
				return _lookDirectionTransform.position;
			}
		}

		public E_PEOPLE_TYPE RequiredWorkerType
		{
			get
			{
				// Yields E_TIME when there is no current state, no list or an empty list;
				// otherwise the first listed worker decides.
				return CurrentStateData?.RequiredWorkers.FirstOrDefault()?.WorkerType ?? E_PEOPLE_TYPE.E_TIME;
			}
		}

		public StateData CurrentStateData => _stateController?.CurrentStateData;

		public StateController StatesApi
		{
			get
			{
				// Lazily fetched so callers can reach the StateController before Awake has cached
				// it; Unity's bool test also treats a destroyed component as missing.
				if (!_stateController)
				{
					return _stateController = GetComponent<StateController>();
				}
				return _stateController;
			}
		}

		public IMouseEvents MouseEvents { get; private set; }

		public string Tag => _tag;

		public List<VoidDelegate> CancelInteractionDelegates { get; } = new List<VoidDelegate>();

		public int DangerWeight
		{
			get
			{
				if (CurrentStateData == null)
				{
					return 0;
				}
				return _dangerWeight;
			}
			// Setting re-syncs the waypoint registration: 0 removes this object, any other value
			// adds it, and the level controller recomputes danger either way.
			set
			{
				_dangerWeight = value;
				if (_dangerWeight == 0)
				{
					RoadPoint.RemoveObject(this);
				}
				else
				{
					RoadPoint.AddObject(this);
				}
				CLevelController.Instance.ChangeDanger();
			}
		}

		GameObject IWorkerTarget.gameObject => base.gameObject;

		public void HandleInteraction()
		{
			// All stops at the first false check, so later checks are not called; e.g. checks
			// returning true then false run only the failed delegates.
			if (InteractionAllowedChecks.All(check => check()))
			{
				HandleInteractionDelegates.ForEach(d => d());
			}
			else
			{
				FailedInteractionDelegates.ForEach(d => d());
			}
		}

		public void DisableInteracation()
		{
			MouseEvents.IsInteractionDisabled = true;
		}

		public void EnableInteracation()
		{
			// Only re-enables while a state is current, so an object whose states have all
			// finished stays unclickable.
			if (CurrentStateData != null)
			{
				MouseEvents.IsInteractionDisabled = false;
			}
		}

		public void ResetMe()
		{
			// Checked before StatesApi.ResetMe, since that call may give the object a current
			// state again and the finished case could no longer be recognised.
			if (_keepTooltipAfterStatesFinished && CurrentStateData == null)
			{
				// the clicks taken away when the states finished: its own and its workplace's calling off
				MouseEvents.OnMouseLeftDownInteraction.AddListener(OnMouseLeftDownHandler);
				MouseEvents.OnMouseRightDownInteraction.AddListener(CancelInteraction);
			}
			StatesApi.ResetMe();
			OnResetObject.Invoke();
			MouseEvents.IsInteractionDisabled = false;
		}

		public void ActivateManualTimeState()
		{
			// Needs a current state; only time-driven states start the worker controller.
			if (CurrentStateData.IsTimeState())
			{
				_workerController.StartWorking();
			}
		}

		public CUnitController GetGameWorkersInterface()
		{
			return CLevelController.Instance.GetUnitController();
		}

		public IPlayerResourcesInterface GetPlayerResourcesInterface()
		{
			return CLevelController.Instance;
		}

		public void StartAlarm()
		{
			MainImage.Highlight(Color.white);
			MainImage.JumpEffect();
		}

		public void CancelInteraction()
		{
			// Runs over a copy so a delegate can add or remove cancel delegates without disturbing
			// the loop.
			new List<VoidDelegate>(CancelInteractionDelegates).ForEach(d => d());
		}

		public void OnWorkerArrived(IWorker worker)
		{
			WorkerArrivedDelegates.ForEach(d => d(worker));
		}

		private void ShowBubble()
		{
			BubbleInfo info = new BubbleInfo();
			// One fresh BubbleInfo passes through every collector in list order, so a later
			// collector can overwrite fields an earlier one wrote.
			CollectBubbleInfoDelegates.ForEach(exec => exec(info));
			_levelController.Bubble.ShowBubble(info);
		}

		private void Awake()
		{
			_levelController = CLevelController.Instance;
			MainImage = GetComponentInChildren<HitImage>();
			_stateController = GetComponent<StateController>();
			_workerController = GetComponent<IWorkerController>();
			MouseEvents = GetComponent<IMouseEvents>();
			_hitCircle = GetComponentInChildren<HitCircle>();
			// OnEnable runs right after Awake and skips re-adding because it checks Objects first.
			if (_dangerWeight != 0)
			{
				RoadPoint.AddObject(this);
			}
			// Default cancel pauses the current state's transition and does nothing when no state
			// is current.
			CancelInteractionDelegates.Add(() => CurrentStateData?.Transition.Pause());
			StatesApi.OnAllStatesFinished.AddListener(OnAllStatesFinished);
			CollectBubbleInfoDelegates.Add(AddBubbleInfo);
			MouseEvents.OnMouseEnterInteraction.AddListener(OnMouseEnterHandler);
			MouseEvents.OnMouseExitInteraction.AddListener(OnMouseExitHandler);
			MouseEvents.OnMouseLeftDownInteraction.AddListener(OnMouseLeftDownHandler);
		}

		private void OnMouseLeftDownHandler()
		{
			_levelController.Bubble.HideBubble();
			HandleInteraction();
		}

		private void OnAllStatesFinished()
		{
			// Either turns interaction off, or for tooltip-keeping objects removes every click
			// listener, including the animator's click trigger, so hover still works.
			if (!_keepTooltipAfterStatesFinished)
			{
				MouseEvents.IsInteractionDisabled = true;
				return;
			}
			MouseEvents.OnMouseLeftDownInteraction.RemoveAllListeners();
			MouseEvents.OnMouseRightDownInteraction.RemoveAllListeners();
		}

		private void AddBubbleInfo(BubbleInfo info)
		{
			// Title falls back to the serialized name unless the state has a non-empty
			// TitleOverride; resource and worker fields stay unset with no current state.
			info.Title = _nameTitle;
			info.Position = _bubbleTransform == null ? MainImage.transform.position : _bubbleTransform.position;
			if (CurrentStateData != null)
			{
				info.NeedRes = CurrentStateData.Price.Resources;
				info.IncomeRes = CurrentStateData.Income.Resources;
				info.RequiredRes = CurrentStateData.RequiredResSprites;
				info.Heroes = CurrentStateData.RequiredWorkers.Select(rw => rw.WorkerType).ToList();
				if (!string.IsNullOrEmpty(CurrentStateData.TitleOverride))
				{
					info.Title = CurrentStateData.TitleOverride;
				}
			}
		}

		private void OnMouseEnterHandler()
		{
			if (BubbleAllowedChecks.All(check => check()))
			{
				ShowBubble();
			}
			// Listeners are added on enter and removed on exit, so the circle tracks resource and
			// danger changes only while hovered.
			if (CurrentStateData != null)
			{
				ShowHitCircle();
				_levelController.OnResourceCountChange.AddListener(ShowHitCircle);
				_levelController.OnRoadDangerChange.AddListener(ShowHitCircle);
			}
		}

		private void OnMouseExitHandler()
		{
			_levelController.Bubble.HideBubble();
			_levelController.OnResourceCountChange.RemoveListener(ShowHitCircle);
			_levelController.OnRoadDangerChange.RemoveListener(ShowHitCircle);
			if (_hitCircle != null)
			{
				_hitCircle.Hide();
			}
		}

		private bool IsHitCircleGreen()
		{
			// Green means the same checks HandleInteraction uses would pass right now; never green
			// without a current state.
			if (CurrentStateData != null)
			{
				return InteractionAllowedChecks.All(check => check());
			}
			return false;
		}

		private void ShowHitCircle()
		{
			if (_hitCircle != null)
			{
				_hitCircle.Show(IsHitCircleGreen());
			}
		}

		private void OnEnable()
		{
			// Goes through the DangerWeight setter so level danger is recomputed too; the Contains
			// test avoids registering twice after Awake.
			if (_dangerWeight != 0 && !RoadPoint.Objects.Contains(this))
			{
				DangerWeight = _dangerWeight;
			}
		}

		private void OnDisable()
		{
			// Removes even a weight-0 object, which is harmless, and triggers a danger recount.
			RoadPoint.RemoveObject(this);
			CLevelController.Instance.ChangeDanger();
		}

		private void OnDrawGizmosSelected()
		{
			// Editor marker showing which waypoint the object resolves to, skipped when no
			// CWaypoints instance exists.
			if (CWaypoints.Instance != null && RoadPoint != null)
			{
				float r = 0.15f;
				Gizmos.color = Color.blue;
				Gizmos.DrawSphere(RoadPoint.Position, r);
			}
		}
	}
}
