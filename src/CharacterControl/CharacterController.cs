/*
 * Base MonoBehaviour for characters that walk the shared CWaypoints graph. States run by the
 * CharacterStateMachine drive it through movement coroutines such as MoveToPoint, FollowTarget and
 * FlyToPoint. Most of these fill the shared _road list and hand it to MoveTo, which lerps along it
 * waypoint by waypoint and keeps CurrentRoadPoint updated. Effective speed combines the base speed
 * with percentage buffs and debuffs, status effects are kept one per exact type, and visibility
 * and particle children are toggled together. Awake must run before any of this because it
 * resolves the model child, the Animator and the waypoint graph.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Extensions;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace game
{
    /// <summary>
    /// Basic implementation of a moving character that follows a waypoint path.
    /// </summary>
    [RequireComponent(typeof(CharacterStateMachine))]
    public class CharacterController : MonoBehaviour
    {
        /// <summary>
        /// When true, Awake derives z from y through SetZPos.
        /// </summary>
        public bool SetZOnAwake = true;

        /// <summary>
        /// Child object names looked up with Transform.Find, which searches only direct children;
        /// an effect whose child is missing is ignored.
        /// </summary>
        private static readonly IReadOnlyDictionary<ParticleEffects, string> EffectToGameObjectName =
            new Dictionary<ParticleEffects, string>
            {
                { ParticleEffects.INVISIBLE, "invisible_particle" },
                { ParticleEffects.SHIELD, "shield" },
                {
                    ParticleEffects.SCARED, "scary_particle"
                },
                {
                    ParticleEffects.IN_LOVE, "inlove_particle"
                },
                {
                    ParticleEffects.SLOW, "slow_particle"
                },
                {
                    ParticleEffects.FAST, "fast_particle"
                },
                {
                    ParticleEffects.TELEPORT, "teleport_particle"
                },
                {
                    ParticleEffects.WEREWOLF, "werewolf_particle"
                },
            };

        [HideInInspector]
        public SphereCollider Collider;

        [SerializeField]
        private float _speed = 4;

        /// <summary>
        /// Base speed captured in Awake before any bonus is applied, and restored by ResetSpeed.
        /// </summary>
        private float _initialSpeed;
        private float _speedPercentBuff;
        private float _speedPercentDebuff;

        protected CUnitController UnitController;
        private Transform _modelTransform;
        private List<Point> _road = new List<Point>();
        private int _currentRoadIndex;
        private AnimationHelper _animationHelper;

        protected Quaternion StartRotation;

        private bool _isVisible = true;

        private static readonly int FloatSpeed = Animator.StringToHash("Speed");
        private static readonly int StartMoving = Animator.StringToHash("StartMoving");
        private static readonly int Idle = Animator.StringToHash("idle");
        private static readonly int ResetTrigger = Animator.StringToHash("Reset");
        private static readonly int StartFlyState = Animator.StringToHash("start_fly");
        private static readonly int StopFlyState = Animator.StringToHash("stop_fly");

        /// <summary>
        /// Last requested on/off state of each particle effect. It is kept while hidden, so
        /// SetVisible(true) can bring the active ones back.
        /// </summary>
        private readonly Dictionary<ParticleEffects, bool> _particleEffectsStatuses =
            new Dictionary<ParticleEffects, bool>
            {
                { ParticleEffects.INVISIBLE, false },
                { ParticleEffects.SHIELD, false },
                { ParticleEffects.SCARED, false },
                { ParticleEffects.IN_LOVE, false },
                { ParticleEffects.SLOW, false },
                { ParticleEffects.FAST, false },
                { ParticleEffects.TELEPORT, false },
                { ParticleEffects.WEREWOLF, false },
            };

        private readonly List<Renderer> _allRenderers = new List<Renderer>();
        private readonly List<StatusEffect> _effects = new List<StatusEffect>();

        public CharacterStateMachine StateMachine { get; private set; }
        public Point CurrentRoadPoint { get; private set; }

        public float SpeedPercentBuff
        {
            get { return _speedPercentBuff; }
            set
            {
                _speedPercentBuff = value;
                // Reassigning the base value only refreshes the animator's Speed parameter with
                // the new percentage.
                Speed = _speed;
            }
        }

        public float SpeedPercentDebuff
        {
            get { return _speedPercentDebuff; }
            set
            {
                _speedPercentDebuff = value;
                Speed = _speed;
            }
        }

        public float Speed
        {
            // Base speed scaled by the net percentage: with base 4, buff 50 and debuff 25 it
            // returns 4 * 1.25 = 5. The setter replaces the base value, not the effective one, and
            // pushes the effective speed to the animator.
            get { return _speed * (1 + (SpeedPercentBuff - SpeedPercentDebuff) / 100); }
            set
            {
                _speed = value;
                Animator.SetFloat(FloatSpeed, Speed);
            }
        }

        public Animator Animator { get; private set; }

        public UnityEvent AnimationSyncEvent { get; private set; }

        public CWaypoints Waypoints { get; private set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                SetVisible(_isVisible);
            }
        }

        public enum ParticleEffects
        {
            INVISIBLE,
            SHIELD,
            SCARED,
            IN_LOVE,
            SLOW,
            FAST,
            TELEPORT,
            WEREWOLF
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of effectType does not count.
        /// </summary>
        public bool HasActiveEffect(Type effectType)
        {
            return _effects.Find(e => e.GetType() == effectType && !e.IsOver) != null;
        }

        /// <summary>
        /// At most one effect per exact type is stored. A still-running effect of the same type
        /// absorbs the new one through SumEffect, and the new object is neither stored nor applied.
        /// A finished one is replaced, and the new effect is applied.
        /// </summary>
        public void ApplyEffect(StatusEffect effect)
        {
            var currentEffect = _effects.Find(e => e.GetType() == effect.GetType());
            if (currentEffect != null && !currentEffect.IsOver)
            {
                currentEffect.SumEffect(effect);
            }
            else
            {
                if (currentEffect != null)
                {
                    _effects.Remove(currentEffect);
                }

                _effects.Add(effect);
                effect.Apply();
            }
        }

        public void ClearEffectByType(Type effectType)
        {
            var effect = _effects.Find(e => e.GetType() == effectType);
            if (effect != null)
            {
                // The effect is removed from the list before ClearEffect is called on it.
                _effects.Remove(effect);
                effect.ClearEffect();
            }
        }

        /// <summary>
        /// Only layer 0 is checked. An unknown name logs a warning and falls back to the idle state
        /// instead of calling Play with a missing state.
        /// </summary>
        public void PlayAnimation(string animationName)
        {
            if (!Animator.HasState(0, Animator.StringToHash(animationName)))
            {
                Debug.LogWarning("Animation " + animationName + " does not exists for worker " +
                                 gameObject.name);
                Animator.Play(Idle);
                return;
            }

            Animator.Play(animationName);
        }

        /// <summary>
        /// The parameter shadows the component's own transform; only its position is used, snapped
        /// to the nearest waypoint as the destination.
        /// </summary>
        public void SetMoveToPointState(Transform transform)
        {
            var endpoint = Waypoints.GetNearPoint(transform.position);
            StateMachine.SetState(new MoveToPointState(this, endpoint));
        }

        public void SetZPos()
        {
            var pos = transform.position;
            // Depth follows vertical position: z becomes y times CommonIncludes.PlaneAngle,
            // replacing whatever z the position had.
            pos.z = pos.y * CommonIncludes.PlaneAngle;
            transform.position = pos;
        }

        public void SetCurrentPosition(Vector3 pos)
        {
            pos.z = pos.y * CommonIncludes.PlaneAngle;
            transform.position = pos;
            // CurrentRoadPoint is resnapped so the next path search starts from the new spot
            // rather than the old waypoint.
            CurrentRoadPoint = Waypoints.GetNearPoint(transform.position);
        }

        public void ResetSpeed()
        {
            Speed = _initialSpeed;
        }

        /// <summary>
        /// Chases a moving target until within reach or until stopCondition returns true;
        /// stopCondition is checked only between path segments. Both characters need a
        /// SphereCollider.
        /// </summary>
        public IEnumerator FollowTarget(CharacterController target, Func<bool> stopCondition = null)
        {
            if (Collider == null || target.Collider == null)
            {
                Debug.LogError("CMovingCharacter::FollowTarget - one of moving characters missing collider component.");
                yield break;
            }

            PrepareMovement();
            yield return null;

            bool CancelCheck()
            {
                // Distances are compared squared in the XY plane. With radii 1 and 1 the threshold
                // is (0.5 + 1)^2 = 2.25, so the chase stops within 1.5 units.
                float remainingDistance = (((Vector2)target.transform.position - (Vector2)transform.position)).sqrMagnitude;
                float collidersMinDistance = Mathf.Pow(Collider.radius / 2 + target.Collider.radius, 2);

                if (remainingDistance <= collidersMinDistance)
                {
                    return true;
                }

                return false;
            }

            // The path is recomputed on each pass because the target keeps moving. MoveTo always
            // yields at least one frame, so a one-point path does not spin within a frame.
            while (!CancelCheck() && stopCondition?.Invoke() != true)
            {
                _road = Waypoints.GetPath(transform.position, target._modelTransform.position);
                if (_road.Count > 1)
                {
                    // Limit the path to the next waypoint to prevent target "jitter".
                    _road = _road.GetRange(0, 2);
                }

                yield return MoveTo(CancelCheck);
            }
        }

        /// <summary>
        /// Never finishes on its own: it keeps stepping one waypoint toward the target and must be
        /// stopped by whoever runs it. With customMoveAnimation the caller owns the movement
        /// animation, so no move trigger is set.
        /// </summary>
        public IEnumerator FollowTargetAtDistance(CharacterController target, bool customMoveAnimation = false)
        {
            if (!customMoveAnimation)
            {
                PrepareMovement();
            }

            while (true)
            {
                _road = Waypoints.GetPath(transform.position, target._modelTransform.position);
                if (_road.Count > 1)
                {
                    _road = _road.GetRange(0, 2);
                    yield return MoveTo();
                }
                else
                {
                    // Already on the target's waypoint: wait a frame and check again.
                    yield return null;
                }
            }
        }

        public IEnumerator MoveToPoint(Point to, bool considerDanger = true, Func<bool> stopCondition = null)
        {
            _road = Waypoints.GetPath(transform.position, to);
            // No path: yield one frame so callers still get a frame boundary, then end.
            if (_road.Count == 0)
            {
                yield return null;
                yield break;
            }

            if (considerDanger)
            {
                // Drops the final waypoint, so the walk ends one waypoint short of the
                // destination: a path A, B, C is walked only from A to B.
                _road.RemoveAt(_road.Count - 1);
            }

            PrepareMovement();
            yield return MoveTo(stopCondition);
        }

        public IEnumerator FlyToPoint(Vector3 targetPos, bool skipStartFlyAnimation = false)
        {

            // After Play, one frame is yielded so the animator reports the new state. It then
            // waits until normalizedTime reaches 1, one full pass of the clip.
            if (Animator.HasState(0, StartFlyState) && !skipStartFlyAnimation)
            {
                Animator.Play(StartFlyState);
                yield return null;
                while (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                    yield return null;
            }

            yield return MoveStraightToPoint(targetPos, true);

            if (Animator.HasState(0, StopFlyState))
            {
                Animator.Play(StopFlyState);
                yield return null;
                while (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                    yield return null;
            }

            // Flight ignores the graph, so CurrentRoadPoint is resnapped at the landing spot for
            // later path searches.
            CurrentRoadPoint = Waypoints.GetNearPoint(targetPos);
        }

        public IEnumerator MoveStraightToPoint(Point to)
        {
            yield return MoveStraightToPoint(to.Position);
        }

        /// <summary>
        /// Moves in a straight line off the waypoint graph, taking distance / Speed seconds with
        /// Speed read once at the start. The distance is measured in XY only, and z is rederived
        /// from y every frame.
        /// </summary>
        public IEnumerator MoveStraightToPoint(Vector3 to, bool parabolic = false)
        {
            yield return null;

            float timeSpent = 0;

            SetDirection(to);

            var delta = to - transform.position;
            float fullDist = ((Vector2)delta).magnitude;
            if (fullDist <= float.Epsilon)
            {
                // Zero distance returns without the final snap or SetZPos.
                yield break;
            }
            float theoreticalMoveTime = fullDist / Speed;

            var startPos = transform.position;
            while (timeSpent < theoreticalMoveTime)
            {
                transform.position = Vector3.Lerp(startPos, to, timeSpent / theoreticalMoveTime);
                timeSpent += Time.deltaTime;
                SetZPos();

                if (parabolic)
                {
                    // t * (t - 1) is zero at both ends and lowest, -0.25, at t = 0.5. The
                    // subtraction therefore lifts the character along the model's up axis by up to
                    // a quarter of the distance, 2 units at the midpoint of an 8-unit hop.
                    float deltaDist = delta.magnitude * (timeSpent / theoreticalMoveTime) * (timeSpent / theoreticalMoveTime - 1);
                    transform.position -= deltaDist * _modelTransform.up;
                }

                yield return null;
            }
            transform.position = to;
            SetZPos();
        }

        public void RotateFace()
        {
            // Turns the model at once to face along the negated
            // CommonIncludes.PlaneForwardDirection, measured from the root position.
            SetDirection(this.transform.position - CommonIncludes.PlaneForwardDirection, true);
        }

        /// <summary>
        /// The facing is StartRotation combined with the rotation for the 2D direction, so a
        /// subclass that changes StartRotation changes every facing. NaN directions are ignored;
        /// the smooth case starts a 0.2 second SmoothRotation coroutine.
        /// </summary>
        public void SetDirection(Vector3 pNextPosition, bool immediately = false)
        {
            Vector2 dir = (pNextPosition - _modelTransform.position);
            if (float.IsNaN(dir.x) || float.IsNaN(dir.y))
            {
                return;
            }

            if (immediately)
            {
                _modelTransform.rotation = StartRotation * CommonIncludes.DirectionByVector2(dir);
            }
            else
            {
                StartCoroutine(SmoothRotation(_modelTransform.rotation, StartRotation * CommonIncludes.DirectionByVector2(dir)));
            }
        }

        public void SetEffectByName(ParticleEffects type, bool b)
        {
            // The status is recorded even while invisible, so the effect reappears when the
            // character becomes visible again.
            _particleEffectsStatuses[type] = b;
            SetParticleEffect(type, b);
        }

        public void StopMoving()
        {
            // Resetting the trigger keeps a pending StartMoving from firing after idle is played.
            Animator.ResetTrigger(StartMoving);
            Animator.Play(Idle);
        }

        IEnumerator SmoothRotation(Quaternion fromRot, Quaternion toRot)
        {
            const float maxTime = 0.2f;
            float elapsedTime = 0;
            while (elapsedTime < maxTime)
            {
                elapsedTime += Time.deltaTime;
                // On the last frame elapsed / maxTime can exceed 1; Quaternion.Lerp clamps it, so
                // the rotation ends exactly on toRot.
                _modelTransform.rotation = Quaternion.Lerp(fromRot, toRot, elapsedTime / maxTime);
                yield return null;
            }
        }

        void SetVisible(bool b)
        {
            // Hiding disables every renderer gathered in Awake, including those under inactive
            // children. Showing also re-activates each particle child whose recorded status is on.
            _allRenderers.ForEach(r => { r.enabled = b; });
            if (b)
            {
                foreach (var pair in _particleEffectsStatuses)
                {
                    if (pair.Value)
                    {
                        SetParticleEffect(pair.Key, true);
                    }
                }
            }
        }

        void SetParticleEffect(ParticleEffects type, bool isOn)
        {
            Transform ps = transform.Find(EffectToGameObjectName[type]);
            if (ps != null)
            {
                ps.gameObject.SetActive(isOn);
            }
        }

        /// <summary>
        /// Walks _road from its first point to its last, one segment per loop, so the caller must
        /// fill _road first. cancelCheck is polled every frame and, when true, ends the walk
        /// mid-segment wherever the character stands.
        /// </summary>
        IEnumerator MoveTo(Func<bool> cancelCheck = null)
        {
            // anchor for async start
            yield return null;

            _currentRoadIndex = 0;

            // Declared outside the segment loop, so time left over at a waypoint carries into the
            // next segment.
            float timeSpent = 0;

            while (_currentRoadIndex < _road.Count - 1)
            {
                var nextPoint = GetNextTarget();
                // Two consecutive portal points mean a teleport. The character idles, faces front
                // and shows the teleport particle for 1 second. It jumps to the exit after 0.5 s
                // and restarts the move animation after another 0.5 s, with no lerp.
                if (nextPoint.Property == "portal_point" && CurrentRoadPoint.Property == "portal_point")
                {
                    StopMoving();
                    RotateFace();
                    SetParticleEffect(ParticleEffects.TELEPORT, true);
                    GameController.Instance.GetSoundManager().PlayOneShotSound("teleport");
                    this.ExecAfterDelay(() => SetParticleEffect(ParticleEffects.TELEPORT, false), 1f);
                    yield return new WaitForSeconds(0.5f);
                    transform.position = nextPoint.Position;
                    yield return new WaitForSeconds(0.5f);
                    PrepareMovement();
                    continue;
                }

                Vector3 nextTarget = nextPoint.Position;
                SetDirection(nextTarget);

                var delta = nextTarget - transform.position;
                float fullDist = delta.magnitude;
                if (fullDist <= float.Epsilon)
                {
                    // Zero-length segment: go on to the next point, keeping timeSpent.
                    continue;
                }

                float theoreticalMoveTime = fullDist / Speed;

                var startPos = transform.position;
                while (timeSpent < theoreticalMoveTime)
                {
                    transform.position = Vector3.Lerp(startPos, nextTarget, timeSpent / theoreticalMoveTime);
                    timeSpent += Time.deltaTime;

                    if (cancelCheck != null && cancelCheck())
                    {
                        yield break;
                    }
                    yield return null;
                }

                transform.position = nextTarget;
                // Keeps the overshoot: if a 1.0 s segment ends with timeSpent at 1.03, the next
                // one starts 0.03 s in, so no time is lost at each waypoint.
                timeSpent -= theoreticalMoveTime;
            }
        }

        /// <summary>
        /// Order matters here. The Animator must be found before Speed is assigned, since the Speed
        /// setter writes an animator parameter. _modelTransform must exist before StartRotation is
        /// read from it, and several subclasses overwrite StartRotation again in their Start.
        /// </summary>
        protected void Awake()
        {
            _modelTransform = transform.Find("image");
            Animator = GetComponentInChildren<Animator>();
            _animationHelper = GetComponentInChildren<AnimationHelper>();
            // Without an AnimationHelper a private event is created, so listeners can still
            // subscribe.
            AnimationSyncEvent = _animationHelper != null ? _animationHelper.AnimationSync : new UnityEvent();
            Collider = GetComponent<SphereCollider>();
            StateMachine = GetComponent<CharacterStateMachine>();
            Waypoints = CWaypoints.Instance;
            UnitController = CLevelController.Instance.GetUnitController();

            StartRotation = _modelTransform.rotation;

            _allRenderers.AddRange(GetComponentsInChildren<Renderer>(true));

            CurrentRoadPoint = Waypoints.GetNearPoint(transform.position);

            Speed = _speed;
            _initialSpeed = _speed;

            // The level bonus goes into the percentages, not the base speed, so ResetSpeed keeps
            // it. A bonus of -20 becomes a debuff of 20, giving 4 * 0.8 = 3.2 with base 4.
            float speedBonus = CLevelController.Instance.BonusesController.GetCharacterSpeedBonus(this);
            if (speedBonus > 0f)
            {
                SpeedPercentBuff += speedBonus;
            }
            else if (speedBonus < 0f)
            {
                SpeedPercentDebuff += -speedBonus;
            }

            if (SetZOnAwake)
            {
                SetZPos();
            }
        }

        private void PrepareMovement()
        {
            // Does nothing while the layer-0 state carries the Move tag, so an ongoing walk
            // animation is not restarted; otherwise it fires Reset and StartMoving.
            if (Animator.GetCurrentAnimatorStateInfo(0).IsTag("Move"))
            {
                return;
            }

            Animator.SetTrigger(ResetTrigger);
            Animator.SetTrigger(StartMoving);
        }

        /// <summary>
        /// Requires _currentRoadIndex &lt; _road.Count - 1. CurrentRoadPoint is set to the point
        /// being left, so after a full walk it holds the second-to-last point of the path.
        /// </summary>
        private Point GetNextTarget()
        {
            CurrentRoadPoint = _road[_currentRoadIndex];
            _currentRoadIndex++;
            return _road[_currentRoadIndex];
        }
    }
}
