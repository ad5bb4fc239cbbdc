/*
 * Runs one BaseState at a time for a character. It calls the exit and enter hooks, runs the
 * state's Tick as a coroutine and announces each switch through OnStateChanged.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class CharacterStateMachine : MonoBehaviour
    {
        [HideInInspector]
        public UnityEvent OnStateChanged = new UnityEvent();

        private Coroutine _currentStateCoroutine;

        public BaseState CurrentState { get; private set; }

        public void SetState(BaseState state)
        {
            // A coroutine cannot be started on an inactive GameObject, so such requests are
            // dropped with a warning.
            if (state == null || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning(name + ": CharacterStateMachine::SetState - null state received or gameObject inactive.");
                return;
            }

            if (Application.isEditor)
            {
                Debug.Log($"{name}: Switching state from {CurrentState?.GetType()} to {state.GetType()}. (Frame: {Time.frameCount})");
            }

            CurrentState?.OnStateExit();

            if (_currentStateCoroutine != null)
            {
                StopCoroutine(_currentStateCoroutine);
                _currentStateCoroutine = null;
            }

            CurrentState = state;
            CurrentState.OnStateEnter();
            // If OnStateEnter switched state again, the nested call has already started its own
            // tick and fired the event, so this call does neither.
            if (CurrentState == state)
            {
                _currentStateCoroutine = StartCoroutine(StateTick());
                OnStateChanged.Invoke();
            }
        }

        /// <summary>
        /// Tick starts only on the next frame, so a listener that sets another state during
        /// OnStateChanged stops this coroutine before the replaced state's Tick ever runs.
        /// </summary>
        private IEnumerator StateTick()
        {
            yield return null; //because of broken OnStateChanged
            yield return CurrentState.Tick();
        }
    }
}
