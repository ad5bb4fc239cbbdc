/*
 * FireSpirit chooses targets by an inspector tag and reserves each in a static table shared by all
 * fire spirits, so a target one spirit holds is passed over by the others. SetTarget takes the
 * nearest unclaimed candidate, ReleaseTarget frees it only if this spirit holds it, and OnDestroy
 * removes this spirit's reservation.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;

namespace game
{
    public class FireSpirit : CEnemy
    {
        [SerializeField]private string _targetTag;

        private static readonly Dictionary<InteractableObject, CEnemy> BuildingTargetToEnemyDict = new Dictionary<InteractableObject, CEnemy>();

        public override void GoToMainState()
        {
            this.StateMachine.SetState(new FireSpiritBehaviorState(this));
        }

        private void OnDestroy()
        {
            if (BuildingTargetToEnemyDict.ContainsValue(this))
            {
                var key = BuildingTargetToEnemyDict.FirstOrDefault(pair => pair.Value == this).Key;
                BuildingTargetToEnemyDict.Remove(key);
            }
        }

        public InteractableObject SetTarget()
        {
            var waypoints = CWaypoints.Instance;
            // Candidates come from the level's tag query and are sorted by the number of waypoints
            // on the path from the current road point, nearest first.
            var targets = CLevelController.Instance.QueryInteractableObjectsByTag(_targetTag, true)
                .OrderBy(t => waypoints.GetPath(this.CharacterController.CurrentRoadPoint, t.RoadPoint).Count).ToList();
            
            InteractableObject target = null;

            foreach (var building in targets)
            {
                // Only candidates whose own GameObject is inactive qualify, so an active one is
                // skipped even if unclaimed; when none is left, null is returned.
                if (!building.gameObject.activeSelf
                    && !BuildingTargetToEnemyDict.ContainsKey(building))
                {
                    target = building;
                    break;
                }
            }
            
            if (target != null)
            {
                BuildingTargetToEnemyDict[target] = this;
            }

            return target;
        }
        public void ReleaseTarget(InteractableObject target)
        {
            if (target == null)
            {
                return;
            }
            
            if (BuildingTargetToEnemyDict.ContainsKey(target) && BuildingTargetToEnemyDict[target] == this)
            {
                BuildingTargetToEnemyDict.Remove(target);
            }
        }
    }
}
