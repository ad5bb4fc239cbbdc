/*
 * Makes Argavein break altars until none it can reach is left, then return home and check again.
 * Tick waits one frame at a time, then looks for an altar that has state data, is not in the
 * repair state, and can be reached with no dangerous point on the road. For each such altar,
 * DestroyAltar walks there, plays the attack, and puts the altar into the repair state partway
 * through the swing. When no altar qualifies, Argavein walks to HomePoint, waits AltarsCheckDelay,
 * and starts a fresh copy of this state to begin the cycle again.
 */
using Interactable;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class ArgaveinBehavior : BaseState
    {
        private const string AltarRepairState = "repair";
        private readonly Argavein _argavein;
        private InteractableObject _target;
        private int _patrolIndex = 0;

        public ArgaveinBehavior(Argavein argavein)
        {
            _argavein = argavein;
        }

        public override IEnumerator Tick()
        {
            while (true)
            {
                // Waiting one frame before each search gives the last altar's state change time to
                // take effect before the next check.
                yield return null;
                // An altar already in the repair state counts as broken, which is why the loop
                // moves on to the next altar.
                var aliveAltar = _argavein.Altars.Find(t=>t.CurrentStateData != null && t.CurrentStateData.StateName != AltarRepairState && CWaypoints.Instance.GetRoadDangerousPoint(_argavein.CharacterController.CurrentRoadPoint, t.RoadPoint, false) == null);
                if (aliveAltar == null)
                {
                    break;
                }

                yield return DestroyAltar(aliveAltar);
            }

            yield return _argavein.CharacterController.MoveToPoint(_argavein.HomePoint, true);
            yield return new WaitForSeconds(_argavein.AltarsCheckDelay);

            // Starting a new state rather than looping restarts the search from scratch after the
            // delay.
            _argavein.StateMachine.SetState(new ArgaveinBehavior(_argavein));
        }

        private IEnumerator DestroyAltar(InteractableObject altar)
        {
            yield return _argavein.CharacterController.MoveToPoint(altar.RoadPoint, true);

            var animator = _argavein.CharacterController.Animator;
            animator.Play("attack");
            // Waiting one frame lets the animator switch to the attack, so the normalized time
            // read next belongs to that clip.
            yield return null;

            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.7f)
            {
                yield return null;
            }

            // The hit lands at 70 percent of the clip: any interaction is cancelled, the altar is
            // set to the repair state, and its indicator shows it is broken.
            altar.CancelInteraction();
            altar.StatesApi.SetStateByName(AltarRepairState);
            altar.GetComponentInChildren<AltarIndicator>().Break();

            // Also stops waiting if the animator has moved off the attack clip, so the wait cannot
            // hang on another animation.
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f &&
                   animator.GetCurrentAnimatorStateInfo(0).IsName("attack"))
            {
                yield return null;
            }

            _argavein.CharacterController.StopMoving();

        }
    }
}
