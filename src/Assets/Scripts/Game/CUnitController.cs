/*
 * Acts as registry and dispatcher for workers, active enemies and pending worker targets. Workers
 * register and unregister; enemies are added and removed as they become active. Targets queued by
 * AddWorkerTarget are handed out in Update to the nearest free worker of a matching type, judged
 * by CWaypoints reachability weights. Awake derives the door point and the base resource drop
 * point, so it needs CWaypoints.Instance set first. Spatial queries and initial worker spawning
 * read the same lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PlayerLoop;

namespace game
{
    public class CUnitController : MonoBehaviour
    {
        public static CUnitController Instance { get; private set; }

        /// <summary>
        /// Fires on every successful registration and on every unregister call, even one for a
        /// worker that was not registered.
        /// </summary>
        public UnityEvent OnWorkersCountChange { get; } = new UnityEvent();

        [SerializeField]
        private GameObject _workerPrefab;

        /// <summary>
        /// A HashSet, so adding the same enemy twice keeps a single entry.
        /// </summary>
        private readonly HashSet<IEnemy> _enemies = new HashSet<IEnemy>();

        private readonly List<IWorker> _workers = new List<IWorker>();
        private readonly List<IWorkerTarget> _workerTargets = new List<IWorkerTarget>();

        private CWaypoints _waypoints;
        private ResourcesDropPoint _resourcesDropPoint;

        public Point DoorPoint { get; private set; }
        public Vector3 DoorPosition { get; private set; }

        public ResourcesDropPoint BaseResourceDropPoint => _resourcesDropPoint;

        public List<IWorker> GetWorkers(E_PEOPLE_TYPE type)
        {
            return _workers.FindAll(w => w.WorkerType == type);
        }

        public List<T> GetWorkersByInterface<T>()
        {
            return _workers.OfType<T>().ToList();
        }

        public List<IWorker> GetWorkers()
        {
            // Returns the live list, so changes made by callers alter the registry itself.
            return _workers;
        }

        public IWorker GetWorkerByType(E_PEOPLE_TYPE type)
        {
            return _workers.Find( w=> w.WorkerType == type );
        }

        public IWorker GetFreeWorkerByType(E_PEOPLE_TYPE type)
        {
            return _workers.Find( w => w.WorkerType == type && w.IsFree() );
        }

        public void AddActiveEnemy(IEnemy enemy)
        {
            _enemies.Add(enemy);
        }
        public void RemoveActiveEnemy(IEnemy enemy)
        {
            _enemies.Remove(enemy);
        }

        public List<IEnemy> GetEnemiesInAZone(Vector3 center, float radius)
        {
            return _enemies.ToList().FindAll(e =>
            {
                // Replaces z with y*PlaneAngle, the same depth rule Point uses, then compares
                // squared 3D distance with radius squared; e.g. radius 2 keeps enemies with
                // sqrMagnitude up to 4.
                center = new Vector3(center.x, center.y, center.y * CommonIncludes.PlaneAngle);
                return (e.CharacterController.transform.position - center).sqrMagnitude <= Mathf.Pow(radius, 2);
            });
        }
        public List<IEnemy> GetActiveEnemies()
        {
            return _enemies.ToList();
        }

        public ResourcesDropPoint GetResourceDropPoint(ResourceList resourceList)
        {
            // Only the first YankeeBuilding that accepts the resources is considered. It is used
            // if it has a drop point and the road from the door has no dangerous point; otherwise
            // the base drop point at the door is returned.
            var yankeeBuildings = FindObjectsOfType<YankeeBuilding>().ToList();
            var building = yankeeBuildings.Find(b => b.CanTakeResources(resourceList));
            if (building != null &&  building.ResourcesDropPoint != null && _waypoints.GetRoadDangerousPoint(DoorPoint, building.ResourcesDropPoint.Point ) == null)
            {
                return building.ResourcesDropPoint;
            }

            return _resourcesDropPoint;
        }


        public void RegisterWorker(IWorker worker)
        {
            // Duplicates are ignored and raise no event.
            if (_workers.Contains(worker))
                return;

            _workers.Add(worker);
            OnWorkersCountChange.Invoke();
        }

        public void UnregisterWorker(IWorker worker)
        {
            _workers.Remove(worker);
            OnWorkersCountChange.Invoke();
        }

        public void AddWorkerTarget(IWorkerTarget target)
        {
            _workerTargets.Add(target);
        }
        public void RemoveWorkerTarget(IWorkerTarget target)
        {
            // Removes every queued copy and also detaches the target from each worker; iterating a
            // copy keeps the loop valid if _workers changes during RemoveTarget.
            _workerTargets.RemoveAll(el => el == target);
            var workers = new List<IWorker>(_workers);
            workers.ForEach(worker => { worker.RemoveTarget(target);});
        }

        public bool IsPointReachable(Point to)
        {
            // GetRoadDangerousPoint returns the destination when no path exists, so both
            // unreachable points and blocked roads give false.
            return _waypoints.GetRoadDangerousPoint(DoorPoint, to) == null;
        }

        public List<IWorker> GetWorkersInZone(Vector3 center, float radius, E_PEOPLE_TYPE type = E_PEOPLE_TYPE.E_WORKER)
        {
            return _workers.FindAll(worker =>
            {
                // Counts only visible workers of the given type, within strictly less than radius,
                // measured in full 3D.
                if (!worker.CharacterController.IsVisible || worker.WorkerType != type)
                    return false;

                return (worker.transform.position - center).magnitude < radius;
            });
        }

        public List<IWorker> GetAllWorkersInZone(Vector3 center, float radius)
        {
            // Same distance test with no visibility or type filter.
            return _workers.FindAll(worker => (worker.transform.position - center).magnitude < radius);
        }

        public List<T> GetWorkersInZoneWithInterface<T>(Vector3 center, float radius)
        {
            return _workers.FindAll(worker =>
            {
                if (!(worker is T))
                    return false;

                // Keeps only workers that implement T, then casts them.
                return (worker.transform.position - center).magnitude < radius;
            }).ConvertAll(w => (T)w);
        }

        private void Awake()
        {
            Instance = this;
            _waypoints = CWaypoints.Instance;
            // Uses the child named "waypoint" as the door if present, otherwise this object's
            // position, then snaps it to the nearest graph point.
            DoorPosition = transform.Find( "waypoint" )?.position ?? transform.position;
            DoorPoint = _waypoints.GetNearPoint(DoorPosition);
            _resourcesDropPoint = new ResourcesDropPoint(DoorPoint);
             
        }

        private void Update()
        {
            // Each frame, every queued target is tried in order. A matched target is removed and i
            // is decremented so the next element is not skipped. Unmatched targets stay queued for
            // the next frame.
            for (var i = 0; i < _workerTargets.Count; i++)
            {
                var target = _workerTargets[i];

                var worker = GetFreeHero(target.RequiredWorkerType, target.RoadPoint);

                if (worker != null)
                {
                    _workerTargets.Remove(target);
                    i--;
                    worker.AddTarget(target);
                }
            }
        }

        private IWorker GetFreeHero(E_PEOPLE_TYPE type, Point targetPoint)
        {
            var freeWorkers = _workers.FindAll(worker =>
                worker.IsFree() && CommonIncludes.IsPeopleTypesEqual(type, worker.WorkerType));

            // A single candidate is returned directly without a reachability check.
            if (freeWorkers.Count == 1)
                return freeWorkers.ElementAtOrDefault(0);

            // Floods hop counts outward from the target, so each worker's road point Weight
            // becomes its hop distance to the target, or -1 when it is cut off.
            CWaypoints.Instance.MarkAllReachablePointFrom(targetPoint);

            IWorker target = null;
            var distance = int.MaxValue;

            foreach (var worker in freeWorkers)
            {
                // A worker off the road falls back to its home point. Weight -1 (unreachable) is
                // skipped, and ties keep the earlier worker; e.g. weights 3, -1, 2 pick the worker
                // at 2. With no candidates, the result is null.
                var wDist = worker.CharacterController.CurrentRoadPoint?.Weight ?? worker.HomePoint.Weight;
                if (wDist < 0 || wDist >= distance)
                    continue;

                distance = wDist;
                target = worker;
            }

            return target;
        }

        /// <summary>
        /// Spawns InitialWorkersCount workers on the free points nearest the door; it needs at
        /// least that many points reachable from the door.
        /// </summary>
        public void CreateInitialWorkers()
        {
            int workersCount = CLevelController.Instance.GetLevelConfig().InitialWorkersCount;
            
            var nearPoints = _waypoints.GetClosestFreePointsTo(DoorPoint,  workersCount);

            while (workersCount > 0)
            {
                workersCount--;
                // Fills points from the farthest chosen index down, e.g. a count of 3 places
                // workers at indices 2, 1, then 0.
                Instantiate(_workerPrefab).GetComponent<IWorker>().CharacterController.SetCurrentPosition(nearPoints[workersCount].Position);
            }
        }
    }
}
