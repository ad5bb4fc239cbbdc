/*
 * The Kirenean doe scares workers who come close and reacts to its interactable finishing.
 * KireneanDoePointConfig holds the serialized scene references for each point. While the doe is in
 * KireneanDoeMainState, every frame it calls ScareMe on each IScare worker inside the threat
 * sphere. When all states of its interactable finish, it moves to KireneanDoeCapturedState.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game {
    /// <summary>
    /// One entry per point: the field, the object that blocks it, the wait transform and the spawn
    /// transform.
    /// </summary>
    [System.Serializable]
    public class KireneanDoePointConfig {
        public InteractableObject TargetField;
        public InteractableObject TargetBlockingObject;
        public Transform TargetWaitPosition;
        public Transform TargetSpawnPosition;
    }

    public class KireneanDoe : CharacterController {
        public List<KireneanDoePointConfig> PointsConfig = new List<KireneanDoePointConfig>();
        public SphereCollider ThreatZoneCollider;

        [HideInInspector]
        public InteractableObject InteractableObject;
        [HideInInspector]
        public int CurrentPointIndex;

        private CUnitController _uc;

        private void Start() {
            InteractableObject = GetComponent<InteractableObject>();
            StateMachine.SetState(new KireneanDoeMainState(this));

            InteractableObject.StatesApi.OnAllStatesFinished.AddListener(() => { StateMachine.SetState(new KireneanDoeCapturedState(this)); });
        }

        private void Update() {
            // Scaring is active only in the main state. An exact type match is required, so a
            // subclass of KireneanDoeMainState would not count.
            if (StateMachine.CurrentState.GetType() != typeof(KireneanDoeMainState)) {
                return;
            }

            // The sphere's local center is turned into world space. The radius is passed as it is,
            // without the transform's scale.
            var workersInArea = UnitController.GetWorkersInZoneWithInterface<IScare>(
                ThreatZoneCollider.transform.TransformPoint(ThreatZoneCollider.center),
                ThreatZoneCollider.radius);
            workersInArea.ForEach(worker => {
                worker.ScareMe();
            });
        }
    }
}
