/*
 * Moves a bear along its patrol waypoints once, with interaction off and a danger weight of 0.
 * After the last waypoint, the bear stops, interaction is turned back on, its stun zone is
 * activated and the danger weight goes to 1. The bear roars whenever the stun zone raises its
 * start-animation event. OnStateEnter adds that roar listener and OnStateExit removes it, so the
 * two must stay paired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
    public class BearBehaviorState : BaseState
    {
        private readonly Bear _bear;
        private readonly List<Point> _path;
        private int _currentPathIndex;
        private PoisonCloudSpell _poisonCloud;
        private InteractableObject _bearIo;
        private  StunZoneSpell _stunZone;
        
        public BearBehaviorState(Bear bear)
        {
            _bear = bear;
            _path = _bear.PatrolWaypoints;
            _bearIo = _bear.GetComponent<InteractableObject>();
            // The true argument also finds the stun zone while it is inactive, which it is until
            // the patrol ends.
            _stunZone = _bear.GetComponentInChildren<StunZoneSpell>(true);
        }

        public override IEnumerator Tick()
        {
            _bearIo.DisableInteracation();
            _bearIo.DangerWeight = 0;
            _currentPathIndex = 0;

            // Each waypoint is awaited in turn; an empty path skips straight to the stop-and-arm
            // step.
            while (_currentPathIndex < _path.Count)
            {
                yield return _bear.CharacterController.MoveToPoint(_path[_currentPathIndex], false);
                _currentPathIndex++;
            }

            _bear.CharacterController.StopMoving();
            _bearIo.EnableInteracation();
            _stunZone.gameObject.SetActive(true);
            _bearIo.DangerWeight = 1;
        }

        private void OnStunActivation()
        {
            _bear.CharacterController.PlayAnimation("roar");
        }

        public override void OnStateEnter()
        {
            _stunZone.StartAnimationEvent.AddListener(OnStunActivation);
        }
        /// <summary>
        /// Resets and hides the stun zone, so the next time this state runs the bear again starts
        /// unarmed.
        /// </summary>
        public override void OnStateExit()
        {
            _stunZone.Reset();
            _stunZone.gameObject.SetActive(false);
            _stunZone.StartAnimationEvent.RemoveListener(OnStunActivation);
        }


    }
}
