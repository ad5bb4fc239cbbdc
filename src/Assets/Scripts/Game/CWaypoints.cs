/*
 * Builds and searches the waypoint graph used for movement. Awake turns the sibling Graph
 * component into world-space Points linked by undirected edges. ReadWay runs a weighted search
 * from the destination, writing Weight and SearchParent, and GetPath then follows the parent links
 * from the start. MarkAllReachablePointFrom overwrites the same Weight field with hop counts, so
 * callers must read weights right after the search that set them. Danger comes from interactable
 * objects with positive DangerWeight attached to points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Graph node holding its neighbours, the interactable objects standing on it and per-search
    /// scratch data.
    /// </summary>
    public class Point
    {
        public List<Point> Neighbours;
        public HashSet<Interactable.InteractableObject> Objects { get; private set; }
        public Vector3 Position;

        public int PointNumber;
        /// <summary>
        /// Scratch value overwritten by every search. After MarkAllReachablePointFrom it holds the
        /// hop count, or -1 when unreachable; after ReadWay it holds accumulated cost, or
        /// int.MaxValue if not reached.
        /// </summary>
        public int Weight; //для волнового алгоритма
        public Point SearchParent; //для волнового алгоритма

        /// <summary>
        /// Tag copied from the graph; "portal_point" blocks roads for enemies in
        /// GetRoadDangerousPointIndex.
        /// </summary>
        public string Property;

        /// <summary>
        /// Dangerous if any object has DangerWeight above 0. Danger sums all weights, so it can
        /// differ from what IsDangerous suggests when weights are mixed.
        /// </summary>
        public bool IsDangerous =>  Objects.ToList().Find( uObj=> uObj.DangerWeight > 0 )!= null;
        public int Danger => Objects.Sum( obj => obj.DangerWeight );

        public Point(Vector3 pos, int number, string prop)
        {
            // Depth is derived from height with the same PlaneAngle rule used in
            // GetEnemiesInAZone.
            pos.z = pos.y * CommonIncludes.PlaneAngle;
            Position = pos;
            PointNumber = number;
            Weight = 0;
            SearchParent = null;
            Neighbours = new List<Point>();
            Property = prop;
            Objects = new HashSet<Interactable.InteractableObject>();
        }
        public override string ToString()
        {
            return PointNumber.ToString();
        }
        /// <summary>
        /// Returns this for chaining; the HashSet ignores an object that is already present.
        /// </summary>
        public Point AddObject(Interactable.InteractableObject obj)
        {
            Objects.Add(obj);
            return this;
        }
        public Point RemoveObject(Interactable.InteractableObject obj)
        {
            Objects.Remove(obj);
            return this;
        }

        public void ShowStep(Vector2 to, int i)
        {

        }
    }

    public class CWaypoints : MonoBehaviour
    {
        /// <summary>
        /// Orders points by ascending Weight, for sorting search results and keeping ReadWay's
        /// queue ordered.
        /// </summary>
        private class PointComparer : IComparer<Point>
        {
            public int Compare(Point x, Point y)
            {
                return (x.Weight - y.Weight);
            }
        }

        /// <summary>
        /// Set for one second by ShowRoadDanger, so overlapping calls during that second exit at
        /// once.
        /// </summary>
        private bool _isRoadDangerShown;
        public static CWaypoints Instance { get; private set; }

        public List<Point> Points = new List<Point>(); //коллекция вейпоинтов

        private Graph _graph;

        public List<Point> GetClosestFreePointsTo(Point point, int count)
        {
            MarkAllReachablePointFrom(point);
            // Weight > 0 excludes the start (0) and unreachable points (-1). Dangerous points
            // reached directly still get a hop count, so they can be returned.
            var potentialPoints = Points.FindAll(p => p.Weight > 0);
            potentialPoints.Sort(new PointComparer( ));
            // Returns the count lowest hop counts; e.g. one neighbour at 1 and two points at 2
            // with count 3 returns all three.
            return potentialPoints.GetRange(0, count);
        }
        

        public List<Point> GetPath(Vector3 startOffset, Point to)
        {
            var startNear = GetNearPoint(startOffset);
            return GetPath(startNear, to);
        }

        public List<Point> GetPath(Vector3 startOffset, Vector3 endOffset)
        {
            var startNear = GetNearPoint(startOffset);
            var endNear = GetNearPoint(endOffset);

            return GetPath(startNear, endNear);
        }

        public List<Point> GetPath(Point from, Point to)
        {
            var passed = new List<Point>();
            // The destination is passed as ReadWay's origin, so every SearchParent link points one
            // step closer to it.
            ReadWay(to, from); //заполняем значения весов в точках, которые могут входить в путь
            //заполняем список точек на пути, начиная с назначения
            Point searchPoint = from;
            while (searchPoint != to)
            {
                // A broken chain means no path and gives an empty list; the length check stops a
                // looping chain.
                if (searchPoint == null || passed.Count > Points.Count)
                    return new List<Point>();

                passed.Add(searchPoint);
                searchPoint = searchPoint.SearchParent;
            }

            // The result runs from the start to the destination inclusive; from == to gives a
            // single-element list.
            passed.Add(to);
            return passed;
        }

        public Point GetRandomFreePoint(Point current, bool isEnemy = false)
        {
            var potential = new List<Point>(Points);
            potential.Remove( current );
            while ( potential.Count > 0 )
            {
                // Samples candidates randomly without replacement. Each accepted point is not
                // itself dangerous and has a clear road; the result is null when none qualify.
                // Every candidate costs a full path search.
                var point = potential[UnityEngine.Random.Range( 0, potential.Count )];
                if ( point.IsDangerous == false && GetRoadDangerousPoint(current, point, isEnemy) == null)
                {
                    return point;
                }
                potential.Remove(point);
            }
            return null;
        }

        public Point GetRoadDangerousPoint(Point from, Point to, bool isEnemy = false)
        {
            var path = GetPath(from, to);
            // Returns the destination itself when no path exists, null when the road is clear, and
            // otherwise the first dangerous intermediate point.
            if (path.Count == 0)
                return to;

            var index = GetRoadDangerousPointIndex(path, isEnemy);
            if (index < 0)
                return null;

            return path[index];
        }

        public Point GetNearPoint(Vector3 vec)
        {
            if (Points.Count == 0)
                return null;

            Point selectedPoint = null;

            var dist = float.MaxValue;
            foreach (var point in Points)
            {
                // The cast to Vector2 makes the nearest search ignore z. Ties keep the earlier
                // point because the comparison is strict.
                var d = (Vector2)(point.Position - vec);
                var distance = d.SqrMagnitude();
                if (dist > distance)
                {
                    selectedPoint = point;
                    dist = distance;
                }
            }

            return selectedPoint;
        }

        /// <summary>
        /// Breadth-first hop count from startPoint. A dangerous point receives a weight when
        /// reached but does not pass it on, so anything only reachable through it ends as -1.
        /// Example: chain A-B-C with B dangerous gives A=0, B=1, C=-1.
        /// </summary>
        public void MarkAllReachablePointFrom(Point startPoint)
        {
            if (startPoint == null)
                return;

            // The list is used as a FIFO queue, removing from the front.
            var queue = new List<Point>( Points.Count );
            Points.ForEach( point => point.Weight = Int32.MaxValue );
            startPoint.Weight = 0;

            // enqueue all children
            foreach (var pt in startPoint.Neighbours)
            {
                // The start's neighbours get weight 1 even if the start point is dangerous.
                pt.Weight = 1;
                queue.Add( pt );
            }

            // while queue not empty
            while ( queue.Count > 0 )
            {
                // dequeue first element of queue
                Point currentPoint = queue[0];
                queue.RemoveAt(0);

                if (!currentPoint.IsDangerous)
                {
                    // enqueue all children, whose weight > current point's weight by more than one
                    foreach ( var nextPoint in currentPoint.Neighbours.Where(point => point.Weight > currentPoint.Weight + 1 ) )
                    {
                        nextPoint.Weight = currentPoint.Weight + 1;
                        queue.Add(nextPoint);
                    }   
                }
            }
            // Points never reached keep MaxValue and are turned into -1, the marker callers test
            // for.
            Points.ForEach(point => point.Weight = point.Weight == Int32.MaxValue ? -1 : point.Weight );
        }

        void Awake()
        {
            // A second instance logs an error and keeps Instance unchanged; its own Points stay
            // unbuilt.
            if (Instance != null)
            {
                Debug.LogError("Cwaypoints Instance was already created!");
                return;
            }

            Instance = this;
            _graph = GetComponent<Graph>();

            if (!_graph)
            {
                Debug.LogError("Cwaypoints missing Graph Component!");
                return;
            }
            InitWaypointsList();
        }

        void InitWaypointsList()
        {
            Points.Clear();

            //заполняем список координат точек
            for (int i = 0; i < _graph.Points.Count; i++)
            {
                // Graph points are local to the graph's transform and converted to world space.
                var coord = _graph.transform.TransformPoint(_graph.Points[i].Point);

                // The list index becomes PointNumber, so Points[i] matches graph index i, which
                // CalcNeighbours relies on for edge endpoints.
                var point = new Point(coord, i, _graph.Points[i].Property);
                Points.Add(point);
            }

            CalcNeighbours();
        }


        void CalcNeighbours()
        {
            //заполняем для вейпоинта списки смежных
            for (int i = 0; i < _graph.Edges.Count; i++)
            {
                int firstIndex = _graph.Edges[i].Start;
                int secondIndex = _graph.Edges[i].End;

                // Each edge links both ways; a repeated edge adds repeated neighbour entries.
                Points[firstIndex].Neighbours.Add(Points[secondIndex]);
                Points[secondIndex].Neighbours.Add(Points[firstIndex]);
            }
        }

        int GetRoadDangerousPointIndex(List<Point> road, bool isEnemy)
        {
            // Only intermediate points count, compared by reference with the first and last;
            // returns -1 when none qualify.
            return road.FindIndex(
                point => point != road[0]
                            && point != road[road.Count - 1]
                            && (point.IsDangerous || (isEnemy && point.Property == "portal_point")));
        }
        Point AddLeaf(Point a, Vector3 newPointPlace)
        {
            // Appends a new point numbered Points.Count, linked both ways to a.
            Point b = new Point(newPointPlace, Points.Count, "");
            Points.Add(b);
            b.Neighbours.Add(a);
            a.Neighbours.Add(b);
            return b;
        }

        /// <summary>
        /// Weighted search from `from`, with the list kept sorted by Weight as a priority queue. It
        /// stops as soon as `to` turns up among the neighbours of the point being expanded.
        /// </summary>
        void ReadWay(Point from, Point to)
        {
            var queue = new List<Point>();
            foreach (var pt in Points)
            {
                pt.Weight = int.MaxValue;
                pt.SearchParent = null;
            }

            from.Weight = 0;
            queue.Add(from);

            while (queue.Count > 0)
            {
                Point u = queue[0];
                queue.RemoveAt(0);
                foreach (Point v in u.Neighbours)
                {
                    // Entering v costs 1000 per unit of Danger plus 1, e.g. from weight 5 into a
                    // point with Danger 2 gives 5 + 2001 = 2006, so paths prefer long safe
                    // detours.
                    int isDanger = 1000*v.Danger + 1;
                    if (v.Weight > u.Weight + isDanger)
                    {
                        v.Weight = u.Weight + isDanger;
                        v.SearchParent = u;
                        AddToList(queue, v);
                    }
                    if (v == to)
                        return;
                }
            }
        }

        void AddToList(List<Point> l, Point item)
        {
            // A negative BinarySearch result is the bitwise complement of the insertion point that
            // keeps the list sorted by Weight.
            var index = l.BinarySearch(item, new PointComparer());
            // A point whose weight improved may already be queued, so its earlier entry is removed
            // before it is reinserted.
            l.Remove(item);

            if (index < 0) //если конкретного элемента нет в списке
            {
                l.Insert(~index, item); //~index дает позицию, где оно должно быть
                return;
            }

            l.Insert(index, item);
        }

        /// <summary>
        /// Holds the flag for one second; calls made while it is set end immediately.
        /// </summary>
        IEnumerator ShowRoadDanger(List<Point> road)
        {
            if (_isRoadDangerShown)
                yield break;

            _isRoadDangerShown = true;
            yield return new WaitForSeconds(1.0f);
            _isRoadDangerShown = false;
        }
    }
}
