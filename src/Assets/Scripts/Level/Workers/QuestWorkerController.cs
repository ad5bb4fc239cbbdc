/*
 * Runs a quest-style interactable where workers stand at a row of workplaces and push the current
 * state's transition forward. A handled interaction marks a free workplace WAITING and registers
 * this object as a worker target. When a worker arrives, the WAITING slot becomes OCCUPIED and the
 * worker is placed at its offset point. Update advances progress in one of three ways: by time
 * alone for time states, by worker count with UseWorkTime, or by one resource payment per occupied
 * slot each second. It frees every slot once the transition finishes, and workplaces are rebuilt
 * on every new current state.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
  public class QuestWorkerController : WorkerController
  {
    public WorkplaceIcon WorkplaceIconPrefab;
    public Transform CheckmarkersTransform;
    public Transform WorkplacesTransform;
    public int ResourcesPerSecond = 1;

    [Header("Use state work time instead of resource cost. (Free interaction)")]
    public bool UseWorkTime;

    public UnityEvent OnWorkStarted = new UnityEvent();
    public UnityEvent OnWorkStopped = new UnityEvent();

    private readonly List<Workplace> _workplaces = new List<Workplace>();
    private const float WorkStepTime = 1f;
    private float _timePassed;
    private float _workplacesYPos;

    /// <summary>
    /// Returns the cost of one worker's step: ResourcesPerSecond units of the first resource in the
    /// current state's price. For example, a price of 30 wood with ResourcesPerSecond 2 gives 2
    /// wood. First() throws if the price lists no resources.
    /// </summary>
    public ResourceList GetSingleWorkerCost()
    {
      var res = Self.CurrentStateData.Price.Resources.First();
      var cost = new ResourceList();
      cost.AddResource(res.Key, ResourcesPerSecond);
      return cost;
    }

    public void SetResourcePerSecond(int value)
    {
      ResourcesPerSecond = value;
    }

    // the quest's own Update runs its time states
    public override void StartWorking()
    {
    }

    /// <summary>
    /// Always reads false, and assignments are ignored.
    /// </summary>
    protected override bool IsWorkTarget
    {
      get => false;
      set { }
    }

    /// <summary>
    /// Allows a new interaction only when all of these hold: a workplace is free, and the player
    /// can pay one worker step. The player must also hold every resource key in RequiredResSprites.
    /// There must be more workers of the first required worker type than workplaces already WAITING
    /// or OCCUPIED. Finally, WorkerCanCame must pass.
    /// </summary>
    protected override bool IsInteractionAllowed()
    {
      var type = Self.CurrentStateData.RequiredWorkers[0].WorkerType;
      var workersCount = Self.GetGameWorkersInterface().GetWorkers().Count(w => w.WorkerType == type);
      var workplacesCount = _workplaces.Count(w => w.CurrentState != Workplace.State.FREE);
      var enoughResources = Self.GetPlayerResourcesInterface().EnoughResources(GetSingleWorkerCost());

      // Only the presence of each key is checked here, not its amount.
      if (Self.CurrentStateData.RequiredResSprites.Count > 0)
      {
        foreach (var sprite in Self.CurrentStateData.RequiredResSprites)
        {
          if (!Self.GetPlayerResourcesInterface().Resources.ContainsKey(sprite))
          {
            enoughResources = false;
            break;
          }
        }
      }

      return _workplaces.Any(w => w.CurrentState == Workplace.State.FREE) &&
             enoughResources &&
             workplacesCount < workersCount &&
             WorkerCanCame();
    }

    protected override bool IsBubbleAllowed()
    {
      return true;
    }

    /// <summary>
    /// Puts the arrived worker into WorkingState, then gives it the first WAITING workplace.
    /// </summary>
    protected override void OnWorkerArrived(IWorker worker)
    {
      worker.StateMachine.SetState(new WorkingState(worker, Self));
      OccupyWorkplace(worker);
    }

    private void OccupyWorkplace(IWorker worker)
    {
      // Slots become WAITING in OnHandleInteraction, so each arrival is paired with an earlier
      // request in slot order.
      var workplace = _workplaces.Find(w => w.CurrentState == Workplace.State.WAITING);
      workplace.Worker = worker;
      workplace.CurrentState = Workplace.State.OCCUPIED;
      // Only x and y come from the offset point; z is left to SetZPos, and the worker is turned to
      // face this object.
      var newWorkerPos = worker.transform.position;
      newWorkerPos.x = workplace.OffsetPoint.position.x;
      newWorkerPos.y = workplace.OffsetPoint.position.y;
      worker.transform.position = newWorkerPos;
      worker.CharacterController.SetZPos();
      worker.CharacterController.SetDirection(this.transform.position, false);

      // OnWorkStarted fires only when the occupied count goes from 0 to 1, not when later workers
      // arrive.
      if (_workplaces.Count(w => w.CurrentState == Workplace.State.OCCUPIED) == 1)
      {
        OnWorkStarted.Invoke();
      }
    }

    /// <summary>
    /// Frees the last slot that is not FREE. It stops that slot's worker if one has arrived, since
    /// a WAITING slot has no worker yet, and it unregisters one worker target. It does nothing when
    /// every slot is free.
    /// </summary>
    protected override void CancelInteraction()
    {
      var workplace = _workplaces.FindLast(w => w.CurrentState != Workplace.State.FREE);
      if (workplace == null) return;

      if (workplace.Worker != null)
      {
        workplace.Worker.StopWorking();
        workplace.Worker = null;
      }

      Self.GetGameWorkersInterface().RemoveWorkerTarget(Self);
      workplace.CurrentState = Workplace.State.FREE;
      // OnWorkStopped fires when the last occupied slot is freed, and is skipped when StatesApi
      // has no current state data.
      if (_workplaces.Count(w => w.CurrentState == Workplace.State.OCCUPIED) == 0 &&
          Self.StatesApi.CurrentStateData != null)
      {
        OnWorkStopped.Invoke();
      }
    }

    /// <summary>
    /// Loops until no slot is OCCUPIED. Because CancelInteraction frees the last non-free slot,
    /// WAITING slots after the occupied ones are freed along the way.
    /// </summary>
    public void CancelAllInteractions()
    {
      while (_workplaces.Count(w => w.CurrentState == Workplace.State.OCCUPIED) != 0)
      {
        CancelInteraction();
      }
    }

    /// <summary>
    /// Added to HandleInteractionDelegates. It marks the first free slot WAITING and adds this
    /// object as a worker target, which CancelInteraction's RemoveWorkerTarget later undoes.
    /// </summary>
    private void OnHandleInteraction()
    {
      Self.GetGameWorkersInterface().AddWorkerTarget(Self);
      var workplace = _workplaces.Find(w => w.CurrentState == Workplace.State.FREE);
      workplace.CurrentState = Workplace.State.WAITING;
    }

    /// <summary>
    /// A right-click cancels one workplace. Workplaces are built now for the current state and
    /// rebuilt on each new current state. Icons are hidden when all states finish, and shown again
    /// on reset when there is more than one slot or the first worker type is mercenary.
    /// </summary>
    protected override void InitListeners()
    {
      Self.MouseEvents.OnMouseRightDownInteraction.AddListener(CancelInteraction);

      InitWorkplaces(null);

      Self.StatesApi.OnAllStatesFinished.AddListener(() => { _workplaces.ForEach(w => w.Hide()); });
      Self.OnResetObject.AddListener(() =>
      {
        if (_workplaces.Count > 1 || Self.CurrentStateData.RequiredWorkers[0].WorkerType ==
            E_PEOPLE_TYPE.E_MERCENARY)
        {
          _workplaces.ForEach(w => w.Show());
        }
      });
      Self.StatesApi.OnNewCurrentState.AddListener(InitWorkplaces);
      Self.HandleInteractionDelegates.Add(OnHandleInteraction);
    }

    /// <summary>
    /// Hides the red text and scales the remaining needed resources by the unfinished share of
    /// progress. For example, 20 needed at progress 0.25 shows round(20 × 0.75) = 15. When there
    /// are several states, it also adds a stage number.
    /// </summary>
    protected override void AddBubbleInfo(BubbleInfo bubbleInfo)
    {
      bubbleInfo.RedTextDisabled = true;

      if (Self.CurrentStateData.Transition.Progress > 0f && bubbleInfo.NeedRes.Count > 0)
      {
        // Works on a copy so the NeedRes list held by the bubble is replaced rather than edited.
        // The keys are listed first because values are written during the loop.
        var needRes = bubbleInfo.NeedRes.Copy();
        foreach (var sprite in needRes.Keys.ToList())
        {
          needRes[sprite] = Mathf.RoundToInt(needRes[sprite] * (1 - Self.CurrentStateData.Transition.Progress));
        }

        bubbleInfo.NeedRes = needRes;
      }

      if (Self.StatesApi.StatesCount > 1)
      {
        // The stage number is one-based, so state index 0 shows as stage 1.
        var idx = Self.CurrentStateData.Index + 1;
        bubbleInfo.AdditionalText = game.GameController.Instance.GetTextReplaceController()
          .GetTextWithParameter("stageX", idx);
      }
    }

    /// <summary>
    /// Destroys the old markers and icons and stops their workers, then creates one workplace per
    /// required worker of the current state.
    /// </summary>
    private void InitWorkplaces(StateInfo arg0)
    {
      var workerRequire = Self.CurrentStateData.RequiredWorkers.Count;

      _workplaces.ForEach(w =>
      {
        Destroy(w.CheckMarker);
        Destroy(w.Icon.gameObject);
        w.Worker?.StopWorking();
      });

      _workplaces.Clear();

      // Centres the icons. For 3 workers, sorting is -1 and the icons sit at x = -0.4, 0 and 0.4;
      // for 2 workers, sorting is -0.5 and they sit at -0.2 and 0.2.
      var sorting = -(workerRequire - 1) / 2f;

      for (var i = 0; i < workerRequire; i++)
      {
        var icon = Instantiate(WorkplaceIconPrefab, WorkplacesTransform ?? transform);
        icon.transform.localPosition = new Vector3((sorting + i) / 2.5f, 0f);

        var workplace = new Workplace()
        {
          Icon = icon
        };

        var checkMarker = Instantiate(CLevelController.Instance.DefaultCheckMark,
          CheckmarkersTransform ?? Self.transform);
        checkMarker.transform.localPosition = new Vector3(i * 0.3f, 0f);
        // Multiplies the x scale by the sign of the world x scale, so a marker under a mirrored
        // parent is flipped back the right way round.
        checkMarker.transform.localScale = Vector3.Scale(checkMarker.transform.localScale,
          new Vector3(Mathf.Sign(checkMarker.transform.lossyScale.x), 1f, 1f));
        checkMarker.SetActive(false);
        workplace.CheckMarker = checkMarker;

        // Offset points are child transforms named offset1, offset2 and so on, one per workplace;
        // Find gives null when such a child is absent.
        workplace.OffsetPoint = transform.Find($"offset{i + 1}");
        _workplaces.Add(workplace);
      }

      // A single non-mercenary workplace keeps its icon hidden.
      if (_workplaces.Count == 1 &&
          Self.CurrentStateData.RequiredWorkers[0].WorkerType != E_PEOPLE_TYPE.E_MERCENARY)
      {
        _workplaces[0].Hide();
      }
    }

    private void Update()
    {
      if (Self.CurrentStateData == null) return;
      // Time states advance on elapsed time alone, whether or not any worker is present.
      if (Self.CurrentStateData.IsTimeState())
      {
        Self.CurrentStateData.Transition.AddProgress(Time.deltaTime);
      }
      else
      {
        var occupiedCount = _workplaces.Count(w => w.CurrentState == Workplace.State.OCCUPIED);

        if (occupiedCount == 0) return;

        var transition = Self.CurrentStateData.Transition;

        // With UseWorkTime, progress grows by elapsed time times the worker count, so two workers
        // for 0.5 s add 1.0, and no resources are paid.
        if (UseWorkTime)
        {
          transition.AddProgress(occupiedCount * Time.deltaTime);
          if (transition.Finished)
          {
            // One CancelInteraction per non-free slot frees them all.
            _workplaces.FindAll(w => w.CurrentState != Workplace.State.FREE).ForEach(w => CancelInteraction());
          }
        }
        else
        {
          // Paid mode ticks once per WorkStepTime; any time beyond the step is dropped when the
          // timer resets to zero.
          _timePassed += Time.deltaTime;
          if (_timePassed >= WorkStepTime)
          {
            _timePassed = 0.0f;
            AddTransitionProgress(transition);
            if (transition.Finished)
            {
              _workplaces.FindAll(w => w.CurrentState != Workplace.State.FREE).ForEach(w => CancelInteraction());
              // Income is granted only in paid mode, and only when the state defines some.
              if (!transition.State.Income.Resources.IsEmpty())
              {
                Self.GetPlayerResourcesInterface().AddResources(transition.State.Income.Resources, transform.position);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Each occupied workplace pays one step in turn, and a mercenary step is scaled by
    /// FightingWeapon.BossDamageModifier. Each payment adds value / price amount as normalized
    /// progress, so a price of 30 with value 2 adds 2/30 per worker. The loop stops once the
    /// transition finishes. A failed payment cancels as many slots as were occupied.
    /// </summary>
    private void AddTransitionProgress(StateTransition transition)
    {
      var res = Self.CurrentStateData.Price.Resources.First();
      var cost = new ResourceList();

      var value = ResourcesPerSecond;
      if (Self.CurrentStateData.RequiredWorkers.Count > 0 &&
          Self.CurrentStateData.RequiredWorkers[0].WorkerType == E_PEOPLE_TYPE.E_MERCENARY)
      {
        value = Mathf.RoundToInt(value * FightingWeapon.BossDamageModifier);
      }

      cost.AddResource(res.Key, value);

      var occupiedWorkplaces = _workplaces.FindAll(w => w.CurrentState == Workplace.State.OCCUPIED);
      for (var i = 0; i < occupiedWorkplaces.Count; i++)
      {
        if (Self.GetPlayerResourcesInterface().PayPrice(cost))
        {
          transition.AddNormalizedProgress(value / (float)res.Value);
          CLevelController.Instance.ShowIncomeText(cost.Keys.First(), -cost.Values.First(), transform.position);
          if (transition.Finished) break;
        }
        else
        {
          occupiedWorkplaces.ForEach(w => CancelInteraction());
          break;
        }
      }
    }
  }
}
