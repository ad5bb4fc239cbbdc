/*
 * Keeps a list of positions on a scene object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class PointsList : MonoBehaviour
    {
        public List<Vector3> Points = new List<Vector3>();
    }
}
