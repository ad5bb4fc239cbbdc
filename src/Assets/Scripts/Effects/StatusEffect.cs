/*
 * Base class for timed effects on a character. Apply runs a coroutine on the character that calls
 * ApplyEffect, counts frame time up to the duration, and then calls ClearEffect and sets IsOver.
 * Subclasses put their visuals and stat changes in ApplyEffect and undo them in an overridden
 * ClearEffect that calls the base version.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public abstract class StatusEffect
    {
        /// <summary>
        /// Set only when the timer runs out; clearing the effect directly stops the coroutine
        /// before this is set.
        /// </summary>
        public bool IsOver = false;
        
        protected readonly CharacterController CharacterController;
        
        private float _durationTime = 0.0f;
        private float _passedTime = 0.0f;
        private Coroutine _effectCoroutine;
        
        protected StatusEffect(CharacterController characterController, float duration)
        {
            CharacterController = characterController;
            _durationTime = duration;
        }

        public void Apply()
        {
            // Reapplying restarts the coroutine, which runs ApplyEffect again. Apply does not
            // reset the elapsed time.
            if (_effectCoroutine != null)
            {
                CharacterController.StopCoroutine(_effectCoroutine);
            }
            _effectCoroutine = CharacterController.StartCoroutine(EffectCoroutine());
        }

        protected abstract void ApplyEffect();

        private IEnumerator EffectCoroutine()
        {
            ApplyEffect();
            // Uses scaled frame time: a 3-second effect ends after about 3 s of game time.
            while (_passedTime < _durationTime)
            {
                _passedTime += Time.deltaTime;
                yield return null;
            }

            ClearEffect();
            IsOver = true;
        }

        /// <summary>
        /// Merges a new effect of the same kind by taking its duration and restarting the count. An
        /// effect 2 s into a 3 s run that gets a 5 s effect runs 5 more seconds.
        /// </summary>
        public void SumEffect(StatusEffect effect)
        {
            _durationTime = effect._durationTime;
            _passedTime = 0.0f;
        }

        public virtual void ClearEffect()
        {
            CharacterController.StopCoroutine(_effectCoroutine);
        }
    }
}
