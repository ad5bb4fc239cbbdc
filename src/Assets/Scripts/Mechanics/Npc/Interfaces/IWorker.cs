/*
 * Defines the two sides of worker tasks: IWorker holds home and idle points, a resource bag, a
 * speed mode and a set of targets, while IWorkerTarget gives the road point and offset to reach
 * and exposes OnWorkerArrived and CancelInteraction for workers to call.
 */
using System.Collections.Generic;

namespace game
{
    public enum WorkerSpeedMode
    {
        RUN,
        WALK
    }

    public interface IWorker
    {
        WorkerConfig Config { get; }
        Point HomePoint { get; set; }
        Point StayIdlePoint { get; set; }
        E_PEOPLE_TYPE WorkerType { get; set; }
        /// <summary>
        /// Named in lower case like Unity's Component.transform, so a MonoBehaviour implementer
        /// satisfies it with its inherited property.
        /// </summary>
        UnityEngine.Transform transform { get; }
        ResourceList Bag { get; set; }

        bool IsFree();
        void SetSpeedMode(WorkerSpeedMode mode);
        void ToDefaultState();
        void AddTarget(IWorkerTarget target);
        void RemoveTarget(IWorkerTarget target);
        void StopWorking();

        IWorkerTarget CurrentTarget { get; }
        CharacterStateMachine StateMachine { get; }
        CharacterController CharacterController { get; }

        UnityEngine.GameObject GetGameObject();
    }

    public interface IWorkerTarget
    {
        Point RoadPoint { get; }
        UnityEngine.Vector3 OffsetPoint { get; }

        void CancelInteraction();
        void OnWorkerArrived(IWorker worker);

        E_PEOPLE_TYPE RequiredWorkerType { get; }
        /// <summary>
        /// Lower-case name matches Component.gameObject, so a MonoBehaviour implementer needs no
        /// extra code for it.
        /// </summary>
        UnityEngine.GameObject gameObject { get; }
        /// <summary>
        /// Holds VoidDelegate callbacks, the parameterless void delegate declared alongside
        /// IPlayerProfile.
        /// </summary>
        List<VoidDelegate> CancelInteractionDelegates { get; }
    }
}
