/*
 * Runs a multi-life enemy that stays idle until the level starts and FirstDelay passes, then
 * enters ArgaveinBehavior. When its HP runs out while more than one life is left, DeathProcessor
 * restores full HP, hides one life marker, rushes to HomePoint at triple speed and waits
 * DefeatDelay before resuming. On its last life it runs the defeat sequence: sound, removal from
 * the active enemies, events and the die animation. It then fades its meshes out and parks itself
 * in an invisible disabled state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class Argavein : CEnemy
    {
        /// <summary>
        /// With Lives = 3, the first two deaths hide children 2 and 1 of LivesTransform and the
        /// last death hides LivesTransform itself, so it needs at least Lives children.
        /// </summary>
        public int Lives = 3;
        public float FirstDelay = 10f;
        public float AltarsCheckDelay = 10f;
        public float DefeatDelay = 10f;
        public Transform HomePointTransform;
        public List<InteractableObject> Altars;
        public Transform LivesTransform;
        
        public Point HomePoint { get; private set; }

        protected override void Init()
        {
            StateMachine.SetState(new EmptyState());
            // HomePoint is snapped to the nearest waypoint once at init, so moving
            // HomePointTransform afterwards does not change where it retreats.
            HomePoint = CWaypoints.Instance.GetNearPoint(HomePointTransform.position);

            // The first-delay timer starts on the level's start event, not at spawn; until then
            // the empty state keeps the enemy idle.
            CLevelController.Instance.OnLevelStarted.AddListener(() => StartCoroutine(FirstDelayCoroutine()));
        }

        private IEnumerator FirstDelayCoroutine()
        {
            yield return new WaitForSeconds(FirstDelay);
            
            GoToMainState();
        }

        public override void GoToMainState()
        {
            StateMachine.SetState(new ArgaveinBehavior(this));
        }

        public override IEnumerator DeathProcessor()
        {
            if (Lives > 1)
            {
                // Clearing the state and disabling interaction keep it from acting or being
                // clicked while it retreats.
                StateMachine.SetState(new EmptyState());
                GetComponent<InteractionController>().IsInteractionDisabled = true;
                
                Lives -= 1;
                CurrentHp = Config.BaseHp;
                LivesTransform.GetChild(Lives).gameObject.SetActive(false);
                
                // Speed is tripled only for the retreat and set back once MoveToPoint's enumerator
                // has finished.
                float baseSpeed = this.CharacterController.Speed;
                this.CharacterController.Speed = baseSpeed * 3;
                
                yield return this.CharacterController.MoveToPoint(HomePoint, true);
                
                this.CharacterController.Speed = baseSpeed;
                
                yield return new WaitForSeconds(DefeatDelay);
                
                GoToMainState();
                // Interaction comes back only after DefeatDelay and the switch back to the main
                // state.
                GetComponent<InteractionController>().IsInteractionDisabled = false;
            }
            else
            {
                LivesTransform.gameObject.SetActive(false);
                    
                this.CharacterController.StopMoving();

                var gc = GameController.Instance;
                var lc = CLevelController.Instance;
            
                gc.GetSoundManager().PlayOneShotSound(Config.DefeatSound);
                lc.GetUnitController().RemoveActiveEnemy(this);
            
                lc.OnEnemyDefeated.Invoke(this);
            
                Config.OnDeathAnimationStarted
                    .Invoke();
            
                this.CharacterController.Animator.Play(DieAction);
            
                yield return new WaitForSeconds(1f);
            
                // Fades meshes out over one second; after the disabled state is set, they snap
                // back to full opacity so the materials are opaque if shown again.
                GetComponentsInChildren<MeshRenderer>()
                    .ToList()
                    .ForEach(r => r.material.DOFade(0f, 1f));
            
                yield return new WaitForSeconds(1f);
            
                StateMachine.SetState(new InvisibleDisabledState(this.CharacterController));
            
                GetComponentsInChildren<MeshRenderer>()
                    .ToList()
                    .ForEach(r => r.material.DOFade(1f, 0f));
            
                Config.OnDeathAnimationFinished.Invoke();
            }
        }
    }
}
