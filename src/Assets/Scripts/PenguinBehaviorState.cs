/*
 * The penguin walks its patrol path once and then stands guard forever. Every SearchTimeout
 * seconds, it looks for the first worker within AttackRadius that can be scared. When it finds
 * one, it faces that worker and plays "throw". It scares the worker at AttackAnimationAttackMark
 * and waits for the clip to end before searching again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game {
    public class PenguinBehaviorState : BaseState {
        private readonly Penguin _penguin;
        private readonly List<Point> _path;
        private int _currentPathIndex;


        public PenguinBehaviorState(Penguin penguin) {
            _penguin = penguin;
            // This holds the penguin's list itself, so any change made to PatrolWaypoints later is
            // seen by the state.
            _path = _penguin.PatrolWaypoints;
        }

        public override IEnumerator Tick() {
            _currentPathIndex = 0;
            // With an empty path, the penguin goes straight to guarding.
            while (_currentPathIndex < _path.Count) {
                yield return _penguin.CharacterController.MoveToPoint(_path[_currentPathIndex]);
                _currentPathIndex++;
            }

            _penguin.CharacterController.StopMoving();

            var uc = CLevelController.Instance.GetUnitController();
            // A single WaitForSeconds is built once and yielded again on each empty search.
            var searchTimeout = new WaitForSeconds(_penguin.SearchTimeout);
            while (true) {
                var target = uc.GetWorkersInZoneWithInterface<IScare>(_penguin.transform.position, _penguin.AttackRadius).Find(w => w.CanBeScared);

                if (target == null) {
                    yield return searchTimeout;
                    continue;
                }

                _penguin.CharacterController.SetDirection(((IWorker) target).transform.position, false);
                _penguin.CharacterController.Animator.Play("throw");

                // One frame lets the Animator switch to "throw" before its normalized time is
                // read. Without it, the time of the previous clip would be read.
                yield return null;

                var normalizedTime = _penguin.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                // The mark is a fraction of the clip. For example, 0.5 applies the scare halfway
                // through the throw.
                while (normalizedTime < _penguin.AttackAnimationAttackMark) {
                    yield return null;
                    normalizedTime = _penguin.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                }

                target.ScareMe();
                normalizedTime = _penguin.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                // The next search does not start until the clip has reached its end
                // (normalizedTime of 1).
                while (normalizedTime < 1f) {
                    yield return null;
                    normalizedTime = _penguin.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                }

                _penguin.CharacterController.StopMoving();
            }

            // ReSharper disable once IteratorNeverReturns
        }

        public override void OnStateExit() {
            _penguin.CharacterController.StopMoving();
        }
    }
}
