using System.Collections;
using UnityEngine;

namespace game
{
    // The road on the map: its marks, the children of this object in the road's order, are shown up to a point.
    public class MapRoad : MonoBehaviour
    {
        public void ClearRoadPoints()
        {
            foreach (Transform mark in transform)
                mark.gameObject.SetActive(false);
        }

        public void ShowToPoint(Vector3 point)
        {
            int last = NearestMark(point);
            for (int i = 0; i <= last; i++)
                transform.GetChild(i).gameObject.SetActive(true);
        }

        // the marks between the two points show one after another over the duration
        public IEnumerator ShowFromPointToPoint(Vector3 from, Vector3 to, float duration)
        {
            int first = NearestMark(from) + 1;
            int last = NearestMark(to);
            if (last < first)
                yield break;
            float step = duration / (last - first + 1);
            for (int i = first; i <= last; i++)
            {
                yield return new WaitForSeconds(step);
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }

        private int NearestMark(Vector3 point)
        {
            int nearest = -1;
            float distance = float.MaxValue;
            for (int i = 0; i < transform.childCount; i++)
            {
                float d = ((Vector2)(transform.GetChild(i).position - point)).sqrMagnitude;
                if (d < distance)
                {
                    distance = d;
                    nearest = i;
                }
            }
            return nearest;
        }
    }
}
