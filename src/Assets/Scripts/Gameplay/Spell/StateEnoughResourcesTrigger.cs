/*
 * Fires TriggerOn when the watched object is in the target state and the level can afford that
 * state's price, and fires TriggerOff once either condition stops holding. It re-checks whenever
 * the resource count changes and whenever the object enters a new state. _currentState makes each
 * event fire only on a transition.
 */
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class StateEnoughResourcesTrigger : MonoBehaviour
    {
        public InteractableObject InteractableObject;
        public string TargetStateName;
        public UnityEvent TriggerOn;
        public UnityEvent TriggerOff;

        private CLevelController _levelController;
        private StateData _targetState;
        private bool _currentState;

        private void Start()
        {
            _levelController = CLevelController.Instance;
            _targetState = InteractableObject.StatesApi.GetStateByName(TargetStateName);
        
            if (_targetState == null)
            {
                Debug.LogError("Target state not found!");
                // Without a target state nothing is subscribed, so neither event can fire.
                enabled = false;
                return;
            }

            _levelController.OnResourceCountChange.AddListener(OnResourceCountChange);
            InteractableObject.StatesApi.OnNewCurrentState.AddListener(stateData =>
            {
                OnResourceCountChange();
            });
        }

        public void OnResourceCountChange()
        {
            // Off condition: the object is in another state or the price is unaffordable.
            // TriggerOff fires only if the last event was TriggerOn.
            if (InteractableObject.StatesApi.CurrentStateData != _targetState ||
                !_levelController.EnoughResources(_targetState.Price.Resources))
            {
                if (_currentState)
                {
                    _currentState = false;
                    TriggerOff.Invoke();
                }

                return;
            }

            if (!_currentState)
            {
                _currentState = true;
                TriggerOn.Invoke();
            }
        }
    }
}
