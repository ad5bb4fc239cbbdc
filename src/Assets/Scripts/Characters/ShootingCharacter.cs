/*
 * Runs a stationary shooter that repeatedly looks for a scareable worker inside its attack radius
 * and scares it, either at once or by flying a bullet object to it. Start sizes the radar sprite
 * to the radius, hides the bullet, and launches AttackCoroutine, which drives the search, aim,
 * animation and shot cycle. The cycle and BulletFlyCoroutine share _bulletFlyCoroutine: it is
 * non-null while a bullet is in the air, and no new shot is taken until it clears. Mouse enter and
 * exit on the linked interactable show and hide the radar circle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class ShootingCharacter : CharacterController
    {
        /// <summary>
        /// Interactable whose worker-arrival and mouse events this character listens to; Start
        /// assumes it is assigned.
        /// </summary>
        public Interactable.InteractableObject InteractableObject;

        /// <summary>
        /// Seconds to wait between searches when there is no target or a bullet is still flying.
        /// </summary>
        public float SearchTimeout = 0.1f;
        public float AttackRadius = 2.5f;
        public GameObject Bullet = null;
        /// <summary>
        /// Normalized animation time (0 to 1) at which the shot happens; 0.5 fires halfway through
        /// the attack clip.
        /// </summary>
        public float AttackAnimationAttackMark = 0.5f;
        public float BulletSpeed = 10.0f;
        public string AttackAnimationName = "attack";

        private CUnitController _uc;
        private Coroutine _attackCoroutine;
        private Coroutine _bulletFlyCoroutine;
        private SpriteRenderer _radarImage;
        /// <summary>
        /// Bullet's local position at Start, restored after every flight so each shot leaves from
        /// the same spot.
        /// </summary>
        private Vector3 _bulletInitialPos;

        private void Start()
        {
            // Called first so _radarImage exists before AttackCoroutine and MouseExit use it.
            OnValidate();
            _uc = CLevelController.Instance.GetUnitController();
            if (Bullet != null) {
                Bullet.SetActive(false);
                _bulletInitialPos = Bullet.transform.localPosition;
            }
            // Turn toward any worker that arrives at the linked interactable.
            _attackCoroutine = StartCoroutine(AttackCoroutine());
            InteractableObject.WorkerArrivedDelegates.Add(w =>
            {
                SetDirection(w.transform.position);
            });
            // Radar starts hidden until the pointer enters the interactable.
            MouseExit();
            InteractableObject.MouseEvents.OnMouseEnterInteraction.AddListener(MouseEnter);
            InteractableObject.MouseEvents.OnMouseExitInteraction.AddListener(MouseExit);
            StartRotation = Quaternion.Euler(0.0f, 90.0f, -35.7f);
        }

        /// <summary>
        /// Stops the search and shot loop; a bullet already in flight still finishes.
        /// </summary>
        public void StopAttackCoroutine()
        {
            if (_attackCoroutine != null) {
                StopCoroutine(_attackCoroutine);
            }
        }

        private IEnumerator AttackCoroutine()
        {
            WaitForSeconds searchTimeout = new WaitForSeconds(SearchTimeout);
            while (true) {
                // Searches from the radar image's position, not the character's, and takes the
                // first worker in the zone that can currently be scared.
                IScare target = _uc.GetWorkersInZoneWithInterface<IScare>(_radarImage.transform.position, AttackRadius)
                                        .Find(w => w.CanBeScared);
                // Skips the turn while a bullet is still flying, so only one bullet is ever out at
                // a time.
                if (target == null || _bulletFlyCoroutine != null) {
                    yield return searchTimeout;
                    continue;
                }
                SetDirection(((IWorker)target).transform.position);
                Animator.Play(AttackAnimationName);
                // Waits one frame so the animator reports the newly played state before its
                // normalized time is read.
                yield return null;
                while (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < AttackAnimationAttackMark) {
                    yield return null;
                }
                // With a bullet the loop does not wait for the clip to end; the next search simply
                // waits until the flight clears _bulletFlyCoroutine.
                if (Bullet != null) {
                    _bulletFlyCoroutine = StartCoroutine(BulletFlyCoroutine(target));
                } else {
                    target.ScareMe();
                    
                    // Without a bullet the clip is played to the end before searching again.
                    while (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) {
                        yield return null;
                    }
                }
                StopMoving();
            }
        }

        /// <summary>
        /// Moves the bullet from its current spot toward the target and scares the target on
        /// arrival. The flight time is fixed at launch from the starting distance: 5 units at
        /// BulletSpeed 10 gives 0.5 s. Each frame lerps toward the target's current position, so
        /// the bullet follows a moving target within that time.
        /// </summary>
        private IEnumerator BulletFlyCoroutine(IScare target)
        {
            Bullet.SetActive(true);
            Vector3 targetPosition = ((IWorker)target).CharacterController.transform.position;
            
            float timePassed = 0.0f;
            Vector3 bulletPos = Bullet.transform.position;
            float flyTime = Vector3.Distance(bulletPos, targetPosition) / BulletSpeed;
            while (timePassed < flyTime) {
                Bullet.transform.position = Vector3.Lerp(bulletPos, ((IWorker)target).CharacterController.transform.position, timePassed / flyTime);
                timePassed += Time.deltaTime;
                yield return null;
            }

            // Hides the bullet and puts it back at its start spot before scaring the target and
            // allowing the next shot.
            Bullet.SetActive(false);
            Bullet.transform.localPosition = _bulletInitialPos;
            target.ScareMe();
            _bulletFlyCoroutine = null;
        }

        /// <summary>
        /// Finds the child named radar_image and scales it so its sprite spans the attack circle's
        /// diameter. For a 2-unit-wide sprite and AttackRadius 2.5, the x scale is 2 × 2.5 / 2 =
        /// 2.5, or 5 units across. It runs from Start as well as on editor validation.
        /// </summary>
        private void OnValidate()
        {
            var tr = transform;
            _radarImage = tr.Find("radar_image").GetComponent<SpriteRenderer>();
            // Without a sprite there are no bounds to divide by, so scaling is skipped.
            if (_radarImage.sprite == null)
            {
                return;
            }
            _radarImage.transform.localScale = new Vector3(
                2.0f * AttackRadius / _radarImage.sprite.bounds.size.x,
                2.0f * AttackRadius / _radarImage.sprite.bounds.size.y, 1.0f);
        }

        private void MouseEnter()
        {
            _radarImage.gameObject.SetActive(true);
        }

        private void MouseExit()
        {
            _radarImage.gameObject.SetActive(false);
        }
    }
}
