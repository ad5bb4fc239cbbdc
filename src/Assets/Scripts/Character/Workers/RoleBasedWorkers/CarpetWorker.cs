/*
 * Carpet worker that waits in EmptyState, flies straight to any assigned target with FlyingToWork,
 * and returns through CarpetMovingBack when work stops. Its Init replaces the base one, so it
 * skips SetHomeAndIdlePoints and AwakeAnimationState; instead it takes the nearest waypoint as
 * home and finds the CarpetWorkplaceController among its parents.
 */
using UnityEngine;

namespace game
{
    public class CarpetWorker : AbstractWorker
    {
        public Interactable.InteractableObject WaitForClickInteractable;
        public GameObject BagObject;

        public Interactable.CarpetWorkplaceController WorkplaceController { get; private set; }

        public override bool IsFree()
        {
            return CharacterController.StateMachine.CurrentState.GetType() == typeof(EmptyState);
        }

        public override void ToDefaultState()
        {
            CharacterController.StateMachine.SetState(new EmptyState());
        }

        public override void AddTarget(IWorkerTarget target)
        {
            CurrentTarget = target;
            // Unlike the base version, there is no danger check on the route.
            CharacterController.StateMachine.SetState(new FlyingToWork(this, target));
        }

        public override void StopWorking()
        {
            // RemoveTarget may already switch to EmptyState if the carpet was in FlyingToWork; the
            // next line then overrides that with CarpetMovingBack.
            RemoveTarget(CurrentTarget);
            CharacterController.StateMachine.SetState(new CarpetMovingBack(this));
        }

        protected override void Init()
        {
            HomePoint = CWaypoints.Instance.GetNearPoint(transform.position);
            WorkplaceController = GetComponentInParent<Interactable.CarpetWorkplaceController>();
            ToDefaultState();
        }
    }
}
