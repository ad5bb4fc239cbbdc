/*
 * Each frame, counts the listed characters whose current state type name equals StateClassName and
 * sets the counter to the number still missing. Completes when none are missing and stops polling
 * after that.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace game
{
    public class CSubObjectiveCharacterStates : CSubObjective
    {
        [Header("Target NPCs")] public List<CharacterController> Characters;
        public string StateClassName;

        public override int InEditorCounter => Characters.Count;

        public override void Init(CObjective cObjective)
        {
            base.Init(cObjective);
            Counter = Characters.Count;
        }

        private void Update()
        {
            if (IsCompleted) return;
            
            int charsInTargetStateCount = Characters.Count(npc =>
                npc.StateMachine.CurrentState.GetType().ToString() == StateClassName);
            SetCounter(Characters.Count - charsInTargetStateCount);

            if (Counter == 0)
                Complete();
        }
    }
}
