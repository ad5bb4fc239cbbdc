/*
 * Brief flight toward home after a scare. Entry stops the worker, shows the scared effect and
 * animation, and marks it as recently scared. Tick follows the path home for about a second, then
 * hands over to the default state. Exit clears the effect and the animation flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class ScaredState : BaseState
    {
        private static readonly int IsScared = Animator.StringToHash("IsScared"); 
        
        /// <summary>
        /// Time budget in seconds for the flight.
        /// </summary>
        private const float ScaredTime = 1.0f;
        private float _timePassed;
        private readonly IWorker _worker;

        public ScaredState(IWorker worker)
        {
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            yield return null;
            var roadToHome = CWaypoints.Instance.GetPath(_worker.transform.position, _worker.HomePoint);
            var i = 0;
            // The deadline is checked only between waypoints, so the flight can run past one
            // second. For example, if each point takes 0.4 s, the loop stops after the third point
            // at 1.2 s, or earlier if the path has fewer points.
            var endTime = Time.timeSinceLevelLoad + ScaredTime;
            while (Time.timeSinceLevelLoad < endTime && i < roadToHome.Count)
            {
                yield return _worker.CharacterController.MoveToPoint(roadToHome[i]);
                i++;
            }

            _worker.CharacterController.StopMoving();
            _worker.ToDefaultState();
        }

        public override void OnStateEnter()
        {
            _worker.CharacterController.StopMoving();
            _worker.SetSpeedMode(WorkerSpeedMode.RUN);
            _worker.CharacterController.SetEffectByName((CharacterController.ParticleEffects.SCARED), true);
            _worker.CharacterController.Animator.SetBool(IsScared,true);
            ((IScare)_worker).WasScaredRecently = true;
            GameController.Instance.GetSoundManager().PlayOneShotSound("worker_scared");
        }

        public override void OnStateExit()
        {
            _worker.CharacterController.Animator.SetBool(IsScared,false);
            _worker.CharacterController.SetEffectByName((CharacterController.ParticleEffects.SCARED), false);
        }
    }
}
