/*
 * Tutorial trigger that fires when the assigned workplace raises its work-started event.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class BuildingWorkEventTrigger : GameEventTrigger
    {
        public BuildingWorkerController BuildingWorkerController;
        
        public override void Init()
        {
            BuildingWorkerController.OnBuildingWorkStarted.AddListener(Trigger);
        }
    }
}
