/*
 * Trigger that fires once any worker of the chosen type is in a state whose type name equals
 * StateClassName. It records that worker's character object as the dynamic target. It checks every
 * frame after Init and also when CheckIfTriggered is called, and it stops searching after the
 * first match.
 */
using UnityEngine;

namespace game
{
    public class CharacterStateDynamicEventTrigger : GameEventTrigger
    {
        public E_PEOPLE_TYPE Type;
        /// <summary>
        /// Compared with GetType().ToString(), so this must be the namespace-qualified type name.
        /// </summary>
        public string StateClassName;

        private bool _isActive;
        private float _timePassed = 0;

        private CUnitController _uc;

        public override void Init()
        {
            _uc = CUnitController.Instance;
            _isActive = true;
        }

        private void Update()
        {
            if (IsTriggered || !_isActive)
            {
                return;
            }

            Check();
        }

        public override bool CheckIfTriggered()
        {
            if (IsTriggered)
            {
                return true;
            }

            // Checking here lets a caller see readiness in the same call, without waiting for
            // Update.
            Check();

            return base.CheckIfTriggered();
        }

        private void Check()
        {
            var worker = _uc.GetWorkers()
                .Find(w => w.WorkerType == Type
                           && w.StateMachine.CurrentState?.GetType().ToString() == StateClassName);

            if (worker != null)
            {
                AddDynamicObject(worker.CharacterController.gameObject);
                Trigger();
                _isActive = false;
            }
        }
    }
}
