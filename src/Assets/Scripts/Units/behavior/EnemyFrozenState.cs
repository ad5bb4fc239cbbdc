/*
 * Freezes an enemy in an ice block for a set time, then thaws it. On entering, the enemy's
 * animator and mouse interaction are turned off and it is removed from the active enemies;
 * OnStateExit undoes all three. Tick shows the ice block, counts the freeze time down by each
 * frame's delta, then plays "hide" and waits for it to finish, up to 3 seconds. At the end it
 * hides the ice block and sends the enemy back to its main state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class EnemyFrozenState : BaseState
    {
        private IEnemy _enemy;
        private float _freezeTime;

        public EnemyFrozenState(IEnemy enemy, float freezeTime)
        {
            _enemy = enemy;
            _freezeTime = freezeTime;
        }

        public override IEnumerator Tick()
        {
            var iceblock = _enemy.CharacterController.transform.Find("iceblock");
            iceblock.gameObject.SetActive(true);
            iceblock.GetComponentInChildren<Animator>().Play("show");
            // The time counts down once per frame. For example, a freeze time of 2 at 60 frames
            // per second lasts about 120 frames; a value of 0 or less skips the wait.
            while (_freezeTime > 0)
            {
                _freezeTime -= Time.deltaTime;
                yield return null;
            }

            var iceblockAnimator = iceblock.GetComponentInChildren<Animator>();
            iceblockAnimator.Play("hide");
            // Waiting one frame lets the "hide" clip start before its normalized time is read.
            yield return null;

            float maxTime = 3;
            float passedTime = 0;

            // The 3-second cap ends the wait even if the hide clip never reaches its end.
            while (iceblockAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f &&
                   passedTime <= maxTime)
            {
                passedTime += Time.deltaTime;
                yield return null;
            }

            iceblock.gameObject.SetActive(false);
            _enemy.GoToMainState();
        }

        public override void OnStateEnter()
        {
            // The enemy's own animator is turned off, so it freezes in its current pose while the
            // ice block animates.
            _enemy.CharacterController.Animator.enabled = false;
            _enemy.MouseEvents.IsInteractionDisabled = true;
            CLevelController.Instance.GetUnitController().RemoveActiveEnemy(_enemy);
        }

        public override void OnStateExit()
        {
            _enemy.CharacterController.Animator.enabled = true;
            _enemy.MouseEvents.IsInteractionDisabled = false;
            CLevelController.Instance.GetUnitController().AddActiveEnemy(_enemy);
        }
    }
}
