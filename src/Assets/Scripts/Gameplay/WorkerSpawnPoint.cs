/*
 * Spawns a copy of a character prefab and puts it on the closest free waypoint to the waypoint
 * nearest this object, which is found once in Awake.
 */
using UnityEngine;

namespace game
{
    public class WorkerSpawnPoint : MonoBehaviour
    {
        [SerializeField] private GameObject _characterToSpawn;
    
        private Point _spawnPoint;

        private void Awake()
        {
            _spawnPoint = CWaypoints.Instance.GetNearPoint(transform.position);
        }

        public void Spawn()
        {
            var go = Instantiate(_characterToSpawn, transform.position, Quaternion.identity);
            var worker = go.GetComponent<IWorker>();
            var point = CWaypoints.Instance.GetClosestFreePointsTo(_spawnPoint, 1)[0];

            // Workers of the main type keep their own home and idle points; every other type is
            // bound to this spawn point.
            if (worker.WorkerType != E_PEOPLE_TYPE.E_MAIN)
            {
                worker.HomePoint = _spawnPoint;
                worker.StayIdlePoint = point;
            }

            worker.CharacterController.SetCurrentPosition(point.Position);
        }
    }
}
