/*
 * Drives an Animator from the object's state machine. Each new state sets StateIndex and rewinds
 * the progress layer. A started transition lowers the Idle layer's weight and hooks that
 * transition's progress, pause, sync and finish events. Finishing all states sets StateIndex to
 * -1. With ForceSetNormalizedTime on, the progress layer's current state is scrubbed to transition
 * progress instead of playing freely. Awake reads InteractableObject's StatesApi and MouseEvents,
 * so that link must be set.
 */
using UnityEngine;

namespace Interactable
{
	public class InteractableObjectAnimator : MonoBehaviour
	{
		private static readonly int StateIndexParameter = Animator.StringToHash("StateIndex");

		private static readonly int ClickTrigger = Animator.StringToHash("ClickTrigger");

		private static readonly int IsPausedParameter = Animator.StringToHash("IsPaused");

		private static readonly int WorkerAnimationSyncTrigger = Animator.StringToHash("WorkerAnimationSyncTrigger");

		private static readonly int CurrentProgressParameter = Animator.StringToHash("CurrentProgress");

		public Animator Animator;

		public InteractableObject InteractableObject;

		/// <summary>
		/// Idle layer weight while a transition runs; each new state puts it back to 1.
		/// </summary>
		[Range(0f, 1f)]
		public float IdleWeightDuringProgress = 1f;

		public bool ForceSetNormalizedTime = true;

		private int _progressLayerIndex;

		private int _idleLayerIndex;

		private void Awake()
		{
			InteractableObject.StatesApi.OnStateTransitionStarted.AddListener(OnStateTransitionStarted);
			InteractableObject.StatesApi.OnNewCurrentState.AddListener(OnNewCurrentState);
			InteractableObject.StatesApi.OnAllStatesFinished.AddListener(OnAllStatesFinished);
			InteractableObject.MouseEvents.OnMouseLeftDownInteraction.AddListener(() => Animator.SetTrigger(ClickTrigger));
			_progressLayerIndex = Animator.GetLayerIndex("Progress");
			_idleLayerIndex = Animator.GetLayerIndex("Idle");
		}

		private void OnNewCurrentState(StateInfo stateInfo)
		{
			Animator.SetLayerWeight(_idleLayerIndex, 1f);
			Animator.SetInteger(StateIndexParameter, stateInfo.StateIndex);
			Animator.SetFloat(CurrentProgressParameter, 0f);
			if (ForceSetNormalizedTime)
			{
				// State hash 0 tells Play to keep the layer's current state and only set its time,
				// here back to the start.
				Animator.Play(0, _progressLayerIndex, 0f);
			}
		}

		private void OnStateTransitionStarted(StateTransition transition)
		{
			Animator.SetLayerWeight(_idleLayerIndex, IdleWeightDuringProgress);
			// Hooks the transition passed in as it starts, so each state's transition is followed
			// on its own.
			transition.OnTransitionProgress.AddListener(OnTransitionProgress);
			transition.OnTransitionPaused.AddListener(OnTransitionPaused);
			transition.OnAnimationSync.AddListener(OnAnimationSync);
			transition.OnTransitionFinished.AddListener(OnTransitionFinished);
		}

		private void OnTransitionFinished(StateTransition transition)
		{
			Animator.SetFloat(CurrentProgressParameter, 1f);
			// Pins progress to 1 and advances the Animator a full second at once so the final pose
			// shows immediately.
			Animator.Update(1f);
		}

		private void OnAnimationSync()
		{
			Animator.SetTrigger(WorkerAnimationSyncTrigger);
		}

		private void OnTransitionPaused(StateTransition transition)
		{
			Animator.SetBool(IsPausedParameter, true);
		}

		private void OnTransitionProgress(StateTransition transition)
		{
			// Any progress report clears the paused flag.
			Animator.SetBool(IsPausedParameter, false);
			Animator.SetFloat(CurrentProgressParameter, transition.Progress);
			if (ForceSetNormalizedTime)
			{
				// Clamped just below 1 so the scrubbed pose stays inside the clip's first cycle;
				// e.g. 1.0 becomes 0.9999999.
				float progress = Mathf.Clamp(transition.Progress, 0f, 0.9999999f);
				Animator.Play(0, _progressLayerIndex, progress);
			}
		}

		private void OnAllStatesFinished()
		{
			Animator.SetInteger(StateIndexParameter, -1);
			Animator.SetFloat(CurrentProgressParameter, 0f);
		}
	}
}
