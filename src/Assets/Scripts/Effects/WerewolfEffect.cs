/*
 * A timed status effect that, while active, listens for weather changes and starts a curse watcher
 * under moonlight. The watcher turns the worker into a werewolf once it can be scared. Clearing
 * the effect removes the listener and stops any running watcher.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class WerewolfEffect : StatusEffect
    {
        private Coroutine _curseCoroutine;
        private Worker _worker;
        
        public WerewolfEffect(CharacterController characterController, float duration) : base(characterController, duration)
        {
            // The Worker component on the same object; the curse reads and changes its state.
            _worker = CharacterController.GetComponent<Worker>();
        }

        protected override void ApplyEffect()
        {
            CharacterController.SetEffectByName(CharacterController.ParticleEffects.WEREWOLF, true);
            // Only weather changes made while the effect is active can start the curse.
            CLevelController.Instance.WeatherController.OnWeatherChange.AddListener(OnWeatherChange);
        }

        public override void ClearEffect()
        {
            base.ClearEffect();
            CharacterController.SetEffectByName(CharacterController.ParticleEffects.WEREWOLF, false);
            CLevelController.Instance.WeatherController.OnWeatherChange.RemoveListener(OnWeatherChange);
            if (_curseCoroutine != null)
            {
                CharacterController.StopCoroutine(_curseCoroutine);
                _curseCoroutine = null;
            }
        }

        private void OnWeatherChange(WeatherTypes weather)
        {
            // Any running watcher is stopped first, so changing away from moonlight ends it and a
            // repeated moon change restarts it.
            if (_curseCoroutine != null)
            {
                CharacterController.StopCoroutine(_curseCoroutine);
                _curseCoroutine = null;
            }

            if (weather == WeatherTypes.MOON)
            {
                _curseCoroutine = CharacterController.StartCoroutine(CurseCoroutine());
            }
        }

        /// <summary>
        /// Polls every frame. The worker must be scareable at one check and again 0.5 s later
        /// before the curse happens; if it is not scareable at the second check, polling resumes.
        /// </summary>
        private IEnumerator CurseCoroutine()
        {
            while (true)
            {
                yield return null;
                if (_worker.CanBeScared)
                {
                    yield return new WaitForSeconds(0.5f); 
                    if (_worker.CanBeScared)
                    {
                        break;
                    }
                }
            }
            // Cancels the worker's current job before switching it to the werewolf state.
            _worker.CurrentTarget?.CancelInteraction();
            _worker.StateMachine.SetState(new WorkerWerewolfState(_worker));
        }
    }
}
