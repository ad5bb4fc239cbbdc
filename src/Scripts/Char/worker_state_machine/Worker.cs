/*
 * Worker character that can be scared or stunned: both actions first check CanBeScared, cancel any
 * current interaction and switch the state machine to a scared or stunned state. CanBeScared holds
 * only for E_WORKER workers that have no invisibility or shield effect and are not in one of the
 * listed states. StopWorking switches to carrying a pig when the target is a non-enchanted Pig.
 * Init makes visible workers play a happy animation when the level finishes.
 */
using System;
using Interactable;
using Object = UnityEngine.Object;

namespace game {
	public class Worker : AbstractWorker, IScare, IStun {
		public bool WasScaredRecently { get; set; }

		public override void ToDefaultState() {
			CharacterController.StateMachine.SetState(new IdleState(this));
		}

		public override void StopWorking() {
			// A Pig target that is not an enchanted worker is carried off instead of the normal
			// stop, and the target is released after the carry state is set.
			if (CurrentTarget?.gameObject.GetComponent<Pig>() && !CurrentTarget.gameObject.GetComponent<Pig>().IsEnchantedWorker) {
				CharacterController.StateMachine.SetState(new WorkerCarryPigState(this, CurrentTarget.gameObject.GetComponent<Pig>()));
				RemoveTarget(CurrentTarget);
			} else {
				base.StopWorking();
			}
		}

		public void StunMe(InteractableObject stunPrefab = null) {
			if (!CanBeScared) return;
			CurrentTarget?.CancelInteraction();
			if (stunPrefab == null) {
				// When no prefab is given, the level's default stun interactable is used.
				stunPrefab = CLevelController.Instance.StunInteractablePrefab;
			}
			CharacterController.StateMachine.SetState(new StunnedState(this, stunPrefab));
		}

		public bool CanBeStunned { get => CanBeScared; }

		public bool ScareMe() {
			if (!CanBeScared) {
				return false;
			}
			CurrentTarget?.CancelInteraction();
			CharacterController.StateMachine.SetState(new ScaredState(this));
			return true;
		}

		public bool CanBeScared {
			get {
				// The check compares exact runtime types, so subclasses of the listed states do
				// not block scaring.
				var currentStateType = CharacterController.StateMachine.CurrentState.GetType();
				return WorkerType == E_PEOPLE_TYPE.E_WORKER
				       && !CharacterController.HasActiveEffect(typeof(InvisibilityEffect))
				       && !CharacterController.HasActiveEffect(typeof(ShieldEffect))
				       && currentStateType != typeof(HomeIdleState)
				       && currentStateType != typeof(BlockedState)
				       && currentStateType != typeof(ScaredState)
				       && currentStateType != typeof(StunnedState)
				       && currentStateType != typeof(WorkerStonedState)
				       && currentStateType != typeof(WorkerTrappedState)
				       && currentStateType != typeof(WorkerCharmedState)
				       && currentStateType != typeof(WorkerAnimationWaitState)
				       && currentStateType != typeof(CapturedByGoblinState)
				       && currentStateType != typeof(WorkerFreedFromCaveState)
				       && currentStateType != typeof(WorkerCarryPigState)
				       && currentStateType != typeof(BuildingWorkingState)
				       && currentStateType != typeof(WorkerWerewolfState);
			}
		}


		protected override void Init() {
			base.Init();
			CLevelController.Instance.OnLevelFinished.AddListener(() => {
				if (CharacterController.IsVisible) {
					CharacterController.StateMachine.SetState(new HappyAnimationState(this));
				}
			});
		}
	}
}
