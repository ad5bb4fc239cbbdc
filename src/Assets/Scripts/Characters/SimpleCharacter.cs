/*
 * Gives a plain character that idles in an empty state, faces one of two mirrored start rotations,
 * and can be sent to walk or fly to a given transform.
 */
using UnityEngine;

namespace game
{
    public class SimpleCharacter : CharacterController
    {
        public bool InvertStartRotation;
        
        private void Start()
        {
            StateMachine.SetState(new EmptyState());
            // The inverted rotation negates the y and z angles of the normal one.
            StartRotation = InvertStartRotation ? 
                Quaternion.Euler(0.0f, -90.0f, 35.7f) :
                Quaternion.Euler(0.0f, 90.0f, -35.7f);
        }

        public void MoveToPoint(Transform p)
        {
            // Walking targets are snapped to the nearest waypoint, while flying uses the exact
            // position.
            var point = CWaypoints.Instance.GetNearPoint(p.position);
            StateMachine.SetState(new MoveToPointState(this, point));
        }

        public void FlyToPoint(Transform p)
        {
            StateMachine.SetState(new FlyToPointState(this, p.position));
        }
    }
}
