/*
 * Drives one bat target in a UI shooting minigame. After a start pause the bat dives from the
 * start anchor to the end anchor over max_fly_timer seconds, grabs the bag and climbs back
 * carrying it. If it reaches the top with the bag, its task is complete and it is hidden;
 * otherwise it waits pause_timer and dives again. The controller passes each bullet's bounds to
 * SearchCollision. Hitting the carried bag drops it back to the ground, while hitting a silver or
 * bronze collider kills the bat, which later dives again. _moveCoroutine holds the running flight
 * so that hits and new moves can stop it.
 */
using CardGame;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class Bat : MonoBehaviour
    {
        public GameObject body;
        public GameObject ground_bag;
        public GameObject fly_bag;
        public GameObject shadow;
        public RectTransform start_bat_position;
        public RectTransform end_bat_position;
        public List<Collider2D> silver_collider;
        public List<Collider2D> bronze_collider;
        public Collider2D bag_collider;

        /// <summary>
        /// The timers here are in seconds; max_fly_timer is the length of one dive or one climb.
        /// </summary>
        public float max_fly_timer = 9;
        public float start_pause_timer = 2;
        public float pause_timer = 5;
        public float bagfall_timer = 0.7f;
        public float death_timer = 2f;

        /// <summary>
        /// Counts kills; the controller sums this across bats when the round ends.
        /// </summary>
        public int down_bat_count;

        public static readonly int die = Animator.StringToHash("die");
        public static readonly int grab = Animator.StringToHash("grab");

        private Animator _bodyAnimator;
        /// <summary>
        /// Set false at the start of each dive, and set true during death and while waiting after a
        /// bag-less return; SearchCollision ignores bullets while it is true.
        /// </summary>
        private bool _isUntouchable = true;
        private BAT_MOVE_TYPE _moveType;
        private Vector2 _groundBagPos;
        private bool _taskComplete;
        private Coroutine _moveCoroutine;
        private ShootingGameController _controller;

        private AudioSource _audioSource;

        private void Start()
        {           
            _bodyAnimator = body.GetComponent<Animator>();            
            // Cached once so every Bagfall puts the bag back on the same ground spot.
            _groundBagPos = ground_bag.GetComponent<RectTransform>().anchoredPosition;

            // start_pause_timer is read here in Start, after the controller's Awake has randomised
            // it.
            StartCoroutine(CommonIncludes.DoAfterSeconds(start_pause_timer, () =>
            {
                StartMove(BAT_MOVE_TYPE.MOVE_DOWN);
            })
            );

            _audioSource = gameObject.GetComponent<AudioSource>();
        }
        public void Config(ShootingGameController controller)
        {
            _controller = controller;
        }

        private void StartMove(BAT_MOVE_TYPE type)
        {
            _moveType = type;
            if (_moveCoroutine != null)
            {
                StopCoroutine(_moveCoroutine);
            }
            var moveVector = (start_bat_position.anchoredPosition
                                - end_bat_position.anchoredPosition).y / max_fly_timer;
            if (type == BAT_MOVE_TYPE.MOVE_UP)
            {
                moveVector = -moveVector;
            }

            if (_moveType == BAT_MOVE_TYPE.MOVE_DOWN)
            {
                _bodyAnimator.Play("Move");
                start_pause_timer =-1;
                // Restores the body scale, which Death shrinks to zero.
                body.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                fly_bag.SetActive(false);
                _isUntouchable = false;
                _moveCoroutine = StartCoroutine(Move());
            }
            else
            {
                // Climbing with the bag visible in flight and the ground bag hidden shows the bag
                // as taken from the ground.
                fly_bag.SetActive(true);
                ground_bag.SetActive(false);
                _moveCoroutine = StartCoroutine(Move());
            }
        }                      

        /// <summary>
        /// A change is rejected when it would take the flight time below 3 seconds, so repeated
        /// −0.5 steps stop at 3. Move reads the field every frame, so a change also alters a flight
        /// already under way.
        /// </summary>
        public void UpdateFlyTimer(float incTime)
        {
            if (max_fly_timer + incTime < 3) return;
            max_fly_timer += incTime;
        }

        /// <summary>
        /// Elapsed time is divided by max_fly_timer each frame; Lerp clamps at 1, so the last frame
        /// lands exactly on the end anchor. The shadow shrinks only while climbing with the bag.
        /// </summary>
        private IEnumerator Move() //time count in seconds
        {
            var elapsedTime = 0f;
            var from = _moveType == BAT_MOVE_TYPE.MOVE_DOWN ? start_bat_position.anchoredPosition : end_bat_position.anchoredPosition;
            var to = _moveType == BAT_MOVE_TYPE.MOVE_DOWN ? end_bat_position.anchoredPosition : start_bat_position.anchoredPosition;
            var bodyRect = body.GetComponent<RectTransform>();
            var scaleShadow = _moveType == BAT_MOVE_TYPE.MOVE_UP;
            var fromScale = new Vector3(1, 1, 1);
            var toScale = new Vector3(0, 0, 0);
            var shadowRect = shadow.GetComponent<RectTransform>();
            while (elapsedTime < max_fly_timer)
            {
                elapsedTime += Time.deltaTime;
                bodyRect.anchoredPosition = Vector2.Lerp(from, to, elapsedTime / max_fly_timer);
                if (scaleShadow && fly_bag.activeSelf)
                {
                    shadowRect.localScale = Vector3.Lerp(fromScale, toScale, elapsedTime / max_fly_timer);
                }
                yield return new WaitForEndOfFrame();
            }
            // Runs only when the flight finishes uninterrupted; a kill stops this coroutine before
            // it gets here.
            EndMove();
        }
        /// <summary>
        /// Animates the bag from its spot under the flying bat to the cached ground position over
        /// bagfall_timer, while the shadow grows from its current scale back to full size.
        /// </summary>
        private IEnumerator Bagfall()
        {
            var shadowRect = shadow.GetComponent<RectTransform>();            
            var bagRect = ground_bag.GetComponent<RectTransform>();
            ground_bag.SetActive(true);
            var fromScale = shadowRect.localScale;
            var toScale = new Vector3(1, 1, 1);
            // The start point is the fly bag's anchored position offset by the body's anchored
            // position.
            var fromPos = fly_bag.GetComponent<RectTransform>().anchoredPosition + body.GetComponent<RectTransform>().anchoredPosition;           
            var toPos = _groundBagPos;
            var elapsedTime = 0f;
            while (elapsedTime < bagfall_timer)
            {
                elapsedTime += Time.deltaTime;
                bagRect.anchoredPosition = Vector2.Lerp(fromPos, toPos, elapsedTime / bagfall_timer);
                shadowRect.localScale = Vector3.Lerp(fromScale, toScale, elapsedTime / bagfall_timer);
                yield return new WaitForEndOfFrame();
            }
        }
        /// <summary>
        /// Plays the hit sound, makes the bat untouchable, then drifts it to a random point within
        /// 200 units horizontally and 100 vertically while shrinking it, and schedules a new dive
        /// after pause_timer.
        /// </summary>
        private IEnumerator Death()
        {
            _audioSource.Play();

            _isUntouchable = true;
            var elapsedTime = 0f;
            var fromScale = new Vector3(1, 1, 1);
            var toScale = new Vector3(0, 0, 0);
            var bodyRect = body.GetComponent<RectTransform>();
            var fromPos = bodyRect.anchoredPosition;
            var toPos = new Vector2(UnityEngine.Random.Range(fromPos.x - 200,fromPos.x + 200), UnityEngine.Random.Range(fromPos.y - 100,fromPos.y + 100));
            _bodyAnimator.SetTrigger(die);
            while (elapsedTime < death_timer)
            {
                var lerpValue = elapsedTime / death_timer;
                elapsedTime += Time.deltaTime;
                bodyRect.anchoredPosition = Vector2.Lerp(fromPos, toPos, lerpValue);
               bodyRect.localScale = Vector3.Lerp(fromScale, toScale, lerpValue);
                yield return new WaitForEndOfFrame();
            }
            StartCoroutine(CommonIncludes.DoAfterSeconds(pause_timer, () =>
            {
                StartMove(BAT_MOVE_TYPE.MOVE_DOWN);
            })
            );
        }


        /// <summary>
        /// A finished dive always turns into a climb; a finished climb with the bag completes the
        /// task; a finished climb without the bag waits and dives again.
        /// </summary>
        private void EndMove()
        {
            _moveCoroutine = null;
            if (_moveType == BAT_MOVE_TYPE.MOVE_DOWN)
            {
                _bodyAnimator.SetTrigger(grab);
                StartMove(BAT_MOVE_TYPE.MOVE_UP);
            }
            else if (fly_bag.activeSelf)
            {
                _taskComplete = true;
                body.SetActive(false);
            }
            else
            {
                _isUntouchable = true;
                StartCoroutine(CommonIncludes.DoAfterSeconds(pause_timer, () =>
                {
                    StartMove(BAT_MOVE_TYPE.MOVE_DOWN);
                })
                );
            }
        }

        /// <summary>
        /// The bag is tested first, and a bag hit does not kill the bat, so it climbs on without
        /// the bag and dives again. Silver colliders are tested before bronze, and the first hit
        /// ends the test, so one bullet scores at most once per bat.
        /// </summary>
        public bool SearchCollision(Bounds bullet)
        {                        
            if (_taskComplete || _isUntouchable)
                return false;
            if (fly_bag.activeSelf)
            {
                var bagBounds = bag_collider.bounds;
                if (bagBounds.Intersects(bullet))
                {
                    fly_bag.SetActive(false);
                    StartCoroutine(Bagfall());
                    AddPoints(500);
                    return true;
                }                
            }
            foreach (var col in silver_collider)
            {
                if (IsIntersects(col, bullet, 300))
                {
                    down_bat_count++;
                    return true;
                }
            }

            foreach (var col in bronze_collider)
            {
                if (IsIntersects(col, bullet, 150))
                {                    
                    down_bat_count++;
                    return true;
                }
            }

            return false;
        }

        private bool IsIntersects(Collider2D col, Bounds bullet, int addPoints)
        {
            if (!col.bounds.Intersects(bullet)) return false;
            // Stopping the flight leaves Death as the only coroutine moving the body.
            if (_moveCoroutine != null)
            {
                StopCoroutine(_moveCoroutine);
            }
            // A bat killed while carrying the bag also drops it, but only the collider's points
            // are awarded.
            if (fly_bag.activeSelf)
            {
                fly_bag.SetActive(false);
                StartCoroutine(Bagfall());
            }
            AddPoints(addPoints);
            StartCoroutine(Death());
            return true;
        }

        public bool IsComplete()
        {
            return _taskComplete;
        }
        void AddPoints(int count)
        {
            // Without a Config call there is no controller, so hits score nothing.
            if (_controller)
                _controller.AddScore(count, body.transform.position);
        }
    }
    /// <summary>
    /// MOVE_DOWN is 0, so it is also the default value of the _moveType field.
    /// </summary>
    public enum BAT_MOVE_TYPE
    {
        MOVE_UP = 1,
        MOVE_DOWN = 0
    }
}
