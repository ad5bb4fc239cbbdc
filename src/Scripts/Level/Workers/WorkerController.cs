/*
 * Links an interactable object to the workers who serve it. Awake adds this component's checks and
 * handlers to the object's delegate lists, so the object asks here whether a click or bubble is
 * allowed and reports clicks, worker arrivals and cancels back here. A click registers the object
 * as a worker target. On arrival the worker enters a working state and WorkInProgress advances the
 * current state's transition every frame. Workers, WorkCoroutine and _workingTransition are the
 * shared state that StartWorking, CancelInteraction and the coroutine read and reset.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;

namespace Interactable
{
  // The workplace of an interactable object. By default a click pays the state's price and asks the unit controller
  // for a free worker of the required type; the worker walks there and works while the state's transition runs,
  // then the income is earned (carried home in the worker's bag unless it comes at once) and the next state begins.
  public class WorkerController : MonoBehaviour, IWorkerController
  {
    /// <summary>
    /// The workers on the current job. A non-empty list refuses new clicks, and for a non-time
    /// state an empty list ends the coroutine without income.
    /// </summary>
    protected readonly List<IWorker> Workers = new List<IWorker>();
    protected Coroutine WorkCoroutine;

    private GameObject _checkMarker;
    private bool _isWorkTarget;
    /// <summary>
    /// The transition the running coroutine advances. StartWorking compares it with the current
    /// state's transition to detect a state change, and a finishing coroutine clears it only if it
    /// still holds that coroutine's own transition.
    /// </summary>
    private StateTransition _workingTransition;

    protected InteractableObject Self { get; private set; }

    protected virtual bool IsWorkTarget
    {
      get => _isWorkTarget;
      set
      {
        // Every write also shows or hides the check marker, so the marker always follows whether a
        // worker has been asked for; a missing marker is skipped.
        _isWorkTarget = value;
        if (_checkMarker != null)
          _checkMarker.SetActive(value);
      }
    }

    private void Awake()
    {
      Self = GetComponent<InteractableObject>();
      Self.InteractionAllowedChecks.Add(IsInteractionAllowed);
      Self.BubbleAllowedChecks.Add(IsBubbleAllowed);
      Self.WorkerArrivedDelegates.Add(OnWorkerArrived);
      Self.CancelInteractionDelegates.Add(CancelInteraction);
      Self.CollectBubbleInfoDelegates.Add(AddBubbleInfo);
      InitListeners();
    }

    public virtual void StartWorking()
    {
      // A new coroutine starts when none runs or the object has moved to a state with another
      // transition; otherwise the running one keeps going.
      if (WorkCoroutine == null || _workingTransition != Self.CurrentStateData.Transition)
        WorkCoroutine = StartCoroutine(WorkInProgress());
    }

    protected virtual void InitListeners()
    {
      Self.HandleInteractionDelegates.Add(OnHandleInteraction);
      Self.MouseEvents.OnMouseRightDownInteraction.AddListener(Self.CancelInteraction);
      InitCheckMarker();
    }

    protected void InitCheckMarker()
    {
      // A child named CheckMarker is used first; else a copy of the level's default mark is made
      // as a child; with neither, the object has no marker.
      _checkMarker = transform.Find("CheckMarker")?.gameObject;
      if (_checkMarker == null && CLevelController.Instance.DefaultCheckMark != null)
        _checkMarker = Instantiate(CLevelController.Instance.DefaultCheckMark, transform);
      if (_checkMarker != null)
        _checkMarker.SetActive(IsWorkTarget);
    }

    // a worker of the required type is there and the road to the object is free
    protected bool WorkerCanCame()
    {
      var type = Self.RequiredWorkerType;
      var units = Self.GetGameWorkersInterface();
      return units.GetWorkers().Any(w => CommonIncludes.IsPeopleTypesEqual(type, w.WorkerType)) &&
             units.IsPointReachable(Self.RoadPoint);
    }

    protected virtual bool IsInteractionAllowed()
    {
      var state = Self.CurrentStateData;
      // A click is refused while a worker is already on the way or at work, for time states, which
      // run without a worker, and when no worker of the right type exists or the road point cannot
      // be reached.
      if (state == null || IsWorkTarget || Workers.Count > 0 || state.IsTimeState() || !WorkerCanCame())
        return false;
      var resources = Self.GetPlayerResourcesInterface();
      // A price already paid counts as enough: CancelInteraction does not reset PricePayed, so a
      // cancelled job is not charged again on the next click.
      return (state.PricePayed || resources.EnoughResources(state.Price.Resources)) &&
             state.RequiredResSprites.All(sprite => resources.Resources.ContainsKey(sprite));
    }

    protected virtual bool IsBubbleAllowed()
    {
      return Self.CurrentStateData != null && !IsWorkTarget;
    }

    private void OnHandleInteraction()
    {
      var state = Self.CurrentStateData;
      // The price is paid once per state, however often the job is cancelled and clicked again.
      if (!state.PricePayed)
      {
        Self.GetPlayerResourcesInterface().PayPrice(state.Price.Resources);
        state.PricePayed = true;
      }
      IsWorkTarget = true;
      Self.GetGameWorkersInterface().AddWorkerTarget(Self);
    }

    protected virtual void OnWorkerArrived(IWorker worker)
    {
      IsWorkTarget = false;
      Workers.Add(worker);
      worker.StateMachine.SetState(new WorkingState(worker, Self));
      // The job starts only when a worker arrives, so progress never runs while the worker is
      // still walking.
      WorkCoroutine = StartCoroutine(WorkInProgress());
    }

    protected virtual void CancelInteraction()
    {
      IsWorkTarget = false;
      Self.GetGameWorkersInterface().RemoveWorkerTarget(Self);
      if (WorkCoroutine != null)
        StopCoroutine(WorkCoroutine);
      // Clearing the coroutine, the transition and Workers lets the next click start cleanly. The
      // transition's progress so far is left untouched.
      WorkCoroutine = null;
      _workingTransition = null;
      Workers.Clear();
    }

    protected virtual void AddBubbleInfo(BubbleInfo info)
    {
    }

    // the state's transition runs while its workers (or, for a time state, the time) work on it
    protected IEnumerator WorkInProgress()
    {
      var state = Self.CurrentStateData;
      var transition = _workingTransition = state.Transition;
      while (!transition.Finished)
      {
        // The yield comes first, so progress starts on the next frame and a cancel that empties
        // Workers is seen before any time is added.
        yield return null;
        // A non-time state needs a worker the whole time. If all workers have left, the job ends
        // here with no income and no StopWorking calls. A time state keeps running with no worker.
        if (Workers.Count == 0 && !state.IsTimeState())
          yield break;
        transition.AddProgress(Time.deltaTime);
      }

      var resources = Self.GetPlayerResourcesInterface();
      var income = resources.ApplyAllResourceBonuses(state.Income.Resources);
      // The income goes into the bag of the first worker only when it is not added immediately.
      // With no worker, as in a time state, it is added at once at the object's position.
      var carrier = state.Income.AddImmediately ? null : Workers.FirstOrDefault();
      if (!income.IsEmpty())
      {
        if (carrier != null)
          carrier.Bag = income;
        else
          resources.AddResources(income, transform.position);
      }

      // Workers is copied and emptied before StopWorking is called, so this controller already
      // counts as free when the workers react.
      var workers = Workers.ToList();
      Workers.Clear();
      // A newer coroutine started by StartWorking for the next state may already own these fields.
      // They are cleared only when this coroutine's transition is still the one recorded.
      if (_workingTransition == transition)
      {
        WorkCoroutine = null;
        _workingTransition = null;
      }
      workers.ForEach(w => w.StopWorking());
    }
  }
}
