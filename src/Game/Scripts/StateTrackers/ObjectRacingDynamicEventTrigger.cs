/*
 * Fires for whichever of several objects starts first. Objects that have a
 * BuildingWorkerController count when building work starts. Other objects count when a transition
 * into StateName finishes. Each callback checks IsTriggered before AddDynamicObject, so later
 * objects do not overwrite the winner's dynamic object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Interactable;

namespace game
{
    public class ObjectRacingDynamicEventTrigger : GameEventTrigger
    {
        public List<InteractableObject> TargetObjects;
        public string StateName;

        public override void Init()
        {
            foreach (InteractableObject obj in TargetObjects)
            {
                BuildingWorkerController buildWorker = obj.GetComponent<BuildingWorkerController>();
                if (buildWorker != null)
                {
                    buildWorker.OnBuildingWorkStarted.AddListener(() => {
                        if(IsTriggered) {
                            return;
                        }
                        AddDynamicObject(obj.gameObject);
                        Trigger();
                    });
                } else
                {
                    // A new finish listener is added for each matching transition that starts, and
                    // the IsTriggered check keeps any of them from firing a second time.
                    obj.StatesApi.OnStateTransitionStarted.AddListener(transition => {
                        if (transition.State.StateName == StateName)
                        {
                            transition.OnTransitionFinished.AddListener(data => {
                                if (IsTriggered)
                                {
                                    return;
                                }
                                AddDynamicObject(obj.gameObject);
                                Trigger();
                            });
                        }
                    });
                }
            }
        }
    }
}
