/*
 * Dragon whose starting behaviour depends on Type. Flying dragons cross the screen in
 * DragonFlyState, caged ones sleep in EmptyState, idle ones wait in EmptyState, and ATTACKING sets
 * no state here. WakeUp plays a wake animation and, two seconds later, sends the dragon flying
 * from where it is.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class Dragon : CharacterController
    {
        public DragonBehaviorType Type;
        public GameObject BoxesHolder;

        void Start()
        {
            if (Type == DragonBehaviorType.FLYING)
            {
                StartRotation = Quaternion.Euler(0, -90, 35.7f);

                // Viewport coordinates 10% beyond the bottom-left and top-right screen corners, so
                // the flight starts and ends offscreen.
                Vector3 leftBoundary = Camera.main.ViewportToWorldPoint(new Vector3(-0.1f, -0.1f));
                Vector3 rightBoundary = Camera.main.ViewportToWorldPoint(new Vector3(1.1f, 1.1f));
                StateMachine.SetState(new DragonFlyState(this, leftBoundary, rightBoundary));
            }
            else if (Type == DragonBehaviorType.CAGED)
            {
                StateMachine.SetState(new EmptyState());
                PlayAnimation("sleep");
            }
            else if (Type == DragonBehaviorType.IDLE)
            {
                StateMachine.SetState(new EmptyState());
            }
        }

        public void WakeUp()
        {
            StartCoroutine(WakeUpCoroutine());
        }

        public void FlyState()
        {
            StartRotation = Quaternion.Euler(0, -90, 35.7f);

            Vector3 fromPos = transform.position; // get current dragon position
            // Only the end point is offscreen; the flight starts from the dragon's current
            // position.
            Vector3 rightBoundary = Camera.main.ViewportToWorldPoint(new Vector3(1.1f, 1.1f));

            StateMachine.SetState(new DragonFlyState(this, fromPos, rightBoundary));
        }

        IEnumerator WakeUpCoroutine()
        {
            Animator.SetTrigger("WakeUp");
            // The 2 second wait is fixed and is not tied to the wake animation's length.
            yield return new WaitForSeconds(2f);
            FlyState();
        }

        public enum DragonBehaviorType
        {
            FLYING, CAGED, IDLE, ATTACKING
        }
    }
}
