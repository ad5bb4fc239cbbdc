/*
 * Tutorial trigger that fires when the assigned workplace raises its work-stopped event.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class BuildingWorkFinishedEventTrigger : GameEventTrigger
    {
        public BuildingWorkerController BuildingWorkerController;
        
        public override void Init()
        {
            BuildingWorkerController.OnBuildingWorkStopped.AddListener(Trigger);
        }
    }
}
