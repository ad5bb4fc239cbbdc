/*
 * Moves an interactable object through its states, one timed piece of work at a time.
 * StateController numbers its StateData list and gives the current state a fresh StateTransition
 * on every entry, passing its own start and finish handlers. When that transition reaches 1, the
 * controller runs the state's EndInteraction and moves on. After the last state it raises
 * OnAllStatesFinished and has no current state. On entry, a state whose IsAutostart holds asks the
 * object's IWorkerController to start working.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
	[Serializable]
	public class StateInfoEvent : UnityEvent<StateInfo>
	{
	}

	[Serializable]
	public class StateTransitionEvent : UnityEvent<StateTransition>
	{
	}

	public class StateInfo
	{
		public StateData State { get; }

		public int StateIndex { get; }

		public StateInfo(StateData state, int stateIndex)
		{
			State = state;
			StateIndex = stateIndex;
		}
	}

	// The work that takes an object out of its current state: the progress runs from 0 to 1 over the state's
	// WorkTime, or in steps; it can be paused and goes on from where it stopped.
	public class StateTransition
	{
		public readonly StateTransitionEvent OnTransitionProgress = new StateTransitionEvent();

		public readonly StateTransitionEvent OnTransitionPaused = new StateTransitionEvent();

		public readonly StateTransitionEvent OnTransitionFinished = new StateTransitionEvent();

		public readonly UnityEvent OnAnimationSync = new UnityEvent();

		private readonly Action<StateTransition> _onStarted;

		private readonly Action<StateTransition> _onFinished;

		private bool _started;

		public StateData State { get; }

		public float Progress { get; private set; }

		public bool Finished => Progress >= 1f;

		public bool InProgress { get; private set; }

		public StateTransition(StateData state, Action<StateTransition> onStarted, Action<StateTransition> onFinished)
		{
			State = state;
			_onStarted = onStarted;
			_onFinished = onFinished;
		}

		// seconds of work
		public void AddProgress(float deltaTime)
		{
			// With WorkTime 4 and deltaTime 1, each call adds 0.25, finishing after four calls. A
			// WorkTime of zero or less finishes in one call.
			AddNormalizedProgress(State.WorkTime > 0f ? deltaTime / State.WorkTime : 1f);
		}

		// a share of the whole work
		public void AddNormalizedProgress(float normalizedDelta)
		{
			if (Finished)
			{
				return;
			}
			InProgress = true;
			// The start callback runs once per transition, at the first progress. It does not run
			// again after Pause or ResetProgress.
			if (!_started)
			{
				_started = true;
				_onStarted(this);
			}
			// Clamped, so Progress never exceeds 1.
			Progress = Mathf.Min(1f, Progress + normalizedDelta);
			OnTransitionProgress.Invoke(this);
			if (Finished)
			{
				InProgress = false;
				// Listeners on OnTransitionFinished run before _onFinished, which in the
				// controller moves to the next state.
				OnTransitionFinished.Invoke(this);
				_onFinished(this);
			}
		}

		public void Pause()
		{
			if (!InProgress)
			{
				return;
			}
			InProgress = false;
			OnTransitionPaused.Invoke(this);
		}

		public void ResetProgress()
		{
			// Only Progress is cleared; InProgress and the started flag stay as they were.
			Progress = 0f;
		}
	}

	// The states an interactable object goes through, one after another: each has its transition, and after the
	// last one the object has no current state.
	public class StateController : MonoBehaviour
	{
		[SerializeField]
		private List<StateData> _states = new List<StateData>();

		public StateInfoEvent OnNewCurrentState = new StateInfoEvent();

		public UnityEvent OnAllStatesFinished = new UnityEvent();

		public StateTransitionEvent OnStateTransitionStarted = new StateTransitionEvent();

		private int _currentIndex;

		public List<StateData> GetStates => _states;

		public int StatesCount => _states.Count;

		public StateData CurrentStateData => _currentIndex < _states.Count ? _states[_currentIndex] : null;

		private void Awake()
		{
			for (int i = 0; i < _states.Count; i++)
			{
				_states[i].Index = i;
			}
			// The first state is entered without raising OnNewCurrentState. With no states,
			// CurrentStateData is null from the start.
			Enter(0);
		}

		private void Start()
		{
			StartIfAutostart();
		}

		public StateData GetStateByName(string stateName)
		{
			return _states.Find(s => s.StateName == stateName);
		}

		public void SetStateByName(string stateName)
		{
			ForwardToState(stateName);
		}

		public void ForwardToState(string stateName)
		{
			ForwardToState(_states.FindIndex(s => s.StateName == stateName));
		}

		public void ForwardToState(int stateIndex)
		{
			// This also catches a name FindIndex did not find, which gives -1.
			if (stateIndex < 0 || stateIndex >= _states.Count)
			{
				Debug.LogError("StateController: no state " + stateIndex + " on " + name);
				return;
			}
			Enter(stateIndex);
			OnNewCurrentState.Invoke(new StateInfo(CurrentStateData, stateIndex));
			StartIfAutostart();
		}

		public void NextState()
		{
			if (_currentIndex + 1 >= _states.Count)
			{
				// The index goes past the end, so CurrentStateData becomes null and
				// AddCurrentTransitionProgress does nothing.
				_currentIndex = _states.Count;
				OnAllStatesFinished.Invoke();
				return;
			}
			ForwardToState(_currentIndex + 1);
		}

		public void ResetMe()
		{
			ForwardToState(0);
		}

		public void AddState(StateData state)
		{
			// The new state's index is the count before adding.
			state.Index = _states.Count;
			_states.Add(state);
		}

		public void ChangeStateDuration(string stateName, float delta)
		{
			GetStateByName(stateName).WorkTime += delta;
		}

		public void AddCurrentTransitionProgress(float progress)
		{
			CurrentStateData?.Transition.AddProgress(progress);
		}

		private void Enter(int index)
		{
			_currentIndex = index;
			var state = CurrentStateData;
			if (state == null)
			{
				return;
			}
			state.PricePayed = false;
			// Every entry, even re-entry to the same state, replaces the transition, so progress
			// starts again from 0.
			state.Transition = new StateTransition(state, OnTransitionStarted, OnTransitionFinished);
		}

		// a state that needs only time starts its work by itself
		private void StartIfAutostart()
		{
			if (CurrentStateData != null && CurrentStateData.IsAutostart())
			{
				GetComponent<IWorkerController>()?.StartWorking();
			}
		}

		private void OnTransitionStarted(StateTransition transition)
		{
			transition.State.Interaction.StartInteraction?.Invoke();
			OnStateTransitionStarted.Invoke(transition);
		}

		private void OnTransitionFinished(StateTransition transition)
		{
			transition.State.Interaction.EndInteraction?.Invoke();
			// A finished transition moves the controller on only if its state is still the current
			// one.
			if (transition.State == CurrentStateData)
			{
				NextState();
			}
		}
	}
}
