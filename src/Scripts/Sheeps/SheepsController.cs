/*
 * Collects all paddocks under this object once in Awake, inactive ones included. It then either
 * picks the free paddock a sheep should go to or highlights every free one. A paddock is a
 * candidate only if it is active, neither occupied nor reserved, and the road check from the
 * sheep's current point finds no dangerous point.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;
namespace game
{
    public class SheepsController : MonoBehaviour
    {
        private List<SheepPaddock> _paddocks = new List<SheepPaddock>();


        private void Awake()
        {
            _paddocks.AddRange(GetComponentsInChildren<SheepPaddock>(true));
        }

        public SheepPaddock GetFreePaddock(Sheep sheep)
        {
            // ToList makes a copy; FindAll then keeps the paddocks whose route from the sheep
            // reports no dangerous point.
            List<SheepPaddock> allActivePaddocks = _paddocks.ToList().FindAll(
                p => p.gameObject.activeSelf
                     && !p.IsOccupied
                     && !p.WouldBeOccupied
                     && CWaypoints.Instance.GetRoadDangerousPoint(sheep.CurrentRoadPoint, p.Position, false) == null);

            if (allActivePaddocks.Count == 0)
            {
                return null;
            }

            // Runs only when a candidate exists and before the ordering below, so the Weight
            // values read there are those present after marking from the sheep's point.
            CWaypoints.Instance.MarkAllReachablePointFrom(sheep.CurrentRoadPoint);

            // Lowest Weight wins; ties keep the list order because OrderBy is stable.
            return allActivePaddocks.OrderBy(p => p.Position.Weight).First();
        }

        public void HighlightPaddocks()
        {
            foreach (SheepPaddock sp in _paddocks)
            {
                if (sp.IsOccupied || sp.WouldBeOccupied) continue;
                if (sp.gameObject.activeSelf)
                {
                    sp.GetComponentInChildren<HitImage>().OnClickAnimation(false);
                }
                else
                {
                    // For an inactive paddock, the highlight goes to the hit image under its
                    // parent interactable object.
                    sp.GetComponentInParent<InteractableObject>().GetComponentInChildren<HitImage>().OnClickAnimation(false);
                }
            }
        }
    }
}
