/*
 * Boar chooses objects tagged "Field" to go after and reserves each in a static table shared by
 * all boars, so a field one boar holds is skipped by the others. SetFieldTarget takes the nearest
 * free field, ReleaseFieldTarget frees one only if this boar holds it, and OnDestroy drops this
 * boar's reservation. Its empty Update means the base threat-zone scaring never runs for boars.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;

namespace game
{
    public class Boar : CEnemy
    {
        private static readonly Dictionary<InteractableObject, Boar> FieldTargetToEnemyDict = new Dictionary<InteractableObject, Boar>();

        public override void GoToMainState()
        {
            CharacterController.StateMachine.SetState(new BoarBehaviorState(this));
        }

        public InteractableObject SetFieldTarget()
        {
            var targets = GameObject.FindGameObjectsWithTag("Field")
                .Select(f => f.GetComponent<InteractableObject>());

            var waypoints = CWaypoints.Instance;
            // Fields are ranked by the number of waypoints on the path from the boar's current
            // road point, nearest first.
            var ordered = targets
                .OrderBy(field => waypoints
                    .GetPath(this.CharacterController.CurrentRoadPoint, field.RoadPoint).Count);

            InteractableObject target = null;

            foreach (var field in ordered)
            {
                // A field qualifies only if no boar holds it, the road to it has no dangerous
                // point, and its current state name is "collect"; if none qualifies, null is
                // returned and nothing is reserved.
                if (!FieldTargetToEnemyDict.ContainsKey(field)  && CWaypoints.Instance.GetRoadDangerousPoint(this.CharacterController.CurrentRoadPoint, field.RoadPoint, true) == null && field.CurrentStateData.StateName == "collect")
                {
                    target = field;
                    break;
                }
            }
            
            if (target != null)
            {
                FieldTargetToEnemyDict[target] = this;
            }

            return target;
        }

        public void ReleaseFieldTarget(InteractableObject target)
        {
            if (target == null)
            {
                return;
            }
            
            // The ownership check stops one boar from freeing a field that another boar reserved.
            if (FieldTargetToEnemyDict.ContainsKey(target) && FieldTargetToEnemyDict[target] == this)
            {
                FieldTargetToEnemyDict.Remove(target);
            }
        }

        protected override void Update()
        {
            
        }

        private void OnDestroy()
        {
            if (FieldTargetToEnemyDict.ContainsValue(this))
            {
                var key = FieldTargetToEnemyDict.FirstOrDefault(pair => pair.Value == this).Key;
                FieldTargetToEnemyDict.Remove(key);
            }
        }
    }
}
