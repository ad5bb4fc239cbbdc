/*
 * Gives each mummy a building to go to, and makes sure no two mummies hold the same one. All
 * mummies share one static map from building to the mummy that claimed it. SetBuildingTarget
 * checks buildings from nearest to farthest and claims the first one it can use. The claim is
 * freed by ReleaseBuildingTarget, or by OnDestroy when the mummy is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;

namespace game
{
    public class Mummy : CEnemy
    {
        /// <summary>
        /// Static, so every Mummy sees the same claims; a building appears at most once as a key,
        /// which is what keeps two mummies off the same building.
        /// </summary>
        private static readonly Dictionary<YankeeBuilding, CEnemy> BuildingTargetToEnemyDict = new Dictionary<YankeeBuilding, CEnemy>();
        public string IntercatableObjectName = "mummy_interface";
        public override void GoToMainState()
        {
            StateMachine.SetState(new MummyBehaviorState(this));
        }

        public YankeeBuilding SetBuildingTarget()
        {
            var waypoints = CWaypoints.Instance;
            var buildings = Object.FindObjectsOfType<YankeeBuilding>().ToList();
            // Sorts by the number of waypoints on the road path to each drop point. For example,
            // if building A needs 5 points and building B needs 3, B is checked first.
            var validBuildings = buildings.OrderBy(building =>
                    waypoints.GetPath(CharacterController.CurrentRoadPoint, building.ResourcesDropPoint.Point).Count)
                .ToList();

            YankeeBuilding currentBuilding = null;
            foreach (var building in validBuildings)
            {
                // Skips a building that is disabled, blocked, already claimed by any mummy, or has
                // a dangerous point on the road to its drop point.
                if (!building.enabled || building.IsBlocked || BuildingTargetToEnemyDict.ContainsKey(building) ||
                    CWaypoints.Instance.GetRoadDangerousPoint(CharacterController.CurrentRoadPoint,
                        building.ResourcesDropPoint.Point, true) != null) continue;
                currentBuilding = building;
                break;
            }

            // Returns null and claims nothing when every building was skipped.
            if (currentBuilding != null)
            {
                BuildingTargetToEnemyDict[currentBuilding] = this;
            }

            return currentBuilding;
        }

        public void ReleaseBuildingTarget(YankeeBuilding target)
        {
            if (target == null) return;
            // Only the owning mummy can free a claim, so releasing a building this mummy never
            // claimed leaves the other mummy's claim alone.
            if (BuildingTargetToEnemyDict.ContainsKey(target) && BuildingTargetToEnemyDict[target] == this)
            {
                BuildingTargetToEnemyDict.Remove(target);
            }
        }

        private void OnDestroy()
        {
            // Without this, a destroyed mummy would keep its building claimed and no other mummy
            // could take it.
            if (BuildingTargetToEnemyDict.ContainsValue(this))
            {
                var building = BuildingTargetToEnemyDict
                    .FirstOrDefault(pair => pair.Value == this).Key;
                BuildingTargetToEnemyDict.Remove(building);
            }
        }
    }
}
