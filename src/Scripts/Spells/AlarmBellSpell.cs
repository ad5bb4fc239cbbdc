/*
 * Sends every scarable worker of the worker type toward the waypoint nearest the bell by putting
 * each one into an alarm state aimed at that point.
 */
using UnityEngine;
namespace game
{
    public class AlarmBellSpell : MonoBehaviour
    {
        public void Cast()
        {
            Point targetPoint = CWaypoints.Instance.GetNearPoint(transform.position);

            CLevelController.Instance
                .GetUnitController()
                .GetWorkers(E_PEOPLE_TYPE.E_WORKER)
                .FindAll(w => w is IScare scare && scare.CanBeScared)
                .ForEach(w => w.StateMachine.SetState(new AlarmBellState(w, targetPoint)));
        }
    }
}
