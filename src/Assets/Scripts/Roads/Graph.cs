using System;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [Serializable]
    public class GraphPoint
    {
        public Vector3 Point;
        public string Property;
    }

    // The road of a level as drawn in the editor: points in the object's local space and the edges between them.
    public class Graph : MonoBehaviour
    {
        public List<GraphPoint> Points = new List<GraphPoint>();
        public List<Edge> Edges = new List<Edge>();
    }
}
