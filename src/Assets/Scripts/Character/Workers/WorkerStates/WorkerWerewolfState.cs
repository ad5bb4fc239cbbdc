/*
 * Curse state that hides the worker, stops its animator and spawns the werewolf curse interactable
 * at its stoned_pos child. Completing the interactable clears the WerewolfEffect and sends the
 * worker to AwakeAnimationState. Any weather other than MOON instead sends it to its default
 * state. Exit unsubscribes from weather changes, undoes the visibility and animator changes, and
 * cancels and destroys the interactable.
 */
using UnityEngine;

namespace game
{
    public class WorkerWerewolfState : BaseState
    {
        private readonly IWorker _worker;
        private Interactable.InteractableObject _removeCurseInteractable;
        private readonly Interactable.InteractableObject _cursedWorkerPrefab;

        public WorkerWerewolfState(IWorker worker)
        {
            _worker = worker;
            _cursedWorkerPrefab = CLevelController.Instance.WerewolfCursePrefab;
        }

        public override void OnStateExit()
        {
            CLevelController.Instance.WeatherController.OnWeatherChange.RemoveListener(OnWeatherChange);
            _worker.CharacterController.IsVisible = true;
            _worker.CharacterController.Animator.enabled = true;
            // Exit assumes OnStateEnter created the interactable.
            _removeCurseInteractable.CancelInteraction();
            Object.Destroy(_removeCurseInteractable.gameObject);
        }

        public override void OnStateEnter()
        {
            _worker.CharacterController.StopMoving();
            _worker.CharacterController.Animator.enabled = false;
            _worker.CharacterController.IsVisible = false;
            _removeCurseInteractable = Object.Instantiate(_cursedWorkerPrefab, _worker.transform);
            _removeCurseInteractable.transform.position = _worker.transform.Find("stoned_pos").position;
            _removeCurseInteractable.StatesApi.OnAllStatesFinished.AddListener(() =>
            {
                _worker.CharacterController.ClearEffectByType(typeof(WerewolfEffect));
                _worker.CharacterController.StateMachine.SetState(new AwakeAnimationState(_worker));
            });
            CLevelController.Instance.WeatherController.OnWeatherChange.AddListener(OnWeatherChange);
        }

        private void OnWeatherChange(WeatherTypes weather)
        {
            // Every change away from MOON ends the curse state; a change to MOON keeps it.
            if (weather != WeatherTypes.MOON)
            {
                _worker.ToDefaultState();
            }
        }
    }
}
