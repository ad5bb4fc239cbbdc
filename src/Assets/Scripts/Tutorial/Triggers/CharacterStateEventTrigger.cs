/*
 * Trigger that fires the first time the given state machine is in a state whose type name equals
 * StateClassName.
 */
using UnityEngine;

namespace game
{
    public class CharacterStateEventTrigger : GameEventTrigger
    {
        public CharacterStateMachine StateMachine;
        public string StateClassName;
        
        public override void Init()
        {
            StateMachine.OnStateChanged.AddListener(OnCharacterStateChanged);
            // Also checked once at Init, so a machine already in the target state fires without
            // waiting for a change. On a match the listener removes itself, so it fires only once.
            OnCharacterStateChanged();
        }

        private void OnCharacterStateChanged()
        {
            if (StateMachine.CurrentState != null && StateMachine.CurrentState.GetType().ToString() == StateClassName)
            {
                StateMachine.OnStateChanged.RemoveListener(OnCharacterStateChanged); 
                Trigger();
            }
        }
    }
}
