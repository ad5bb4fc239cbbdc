/*
 * Moves a car along the straight segment between the child markers "Left" and "Right" and runs a
 * timed shield. Start caches both endpoints, the unit direction between them and the "target"
 * marker. Each frame, Update re-aims the target from the mouse while the left button is held, then
 * steps the car toward the target at Speed units per second. Update also counts down the shield
 * timer, which the Shield setter restarts whenever the shield is switched on.
 */
using UnityEngine;
using DG.Tweening;

namespace game
{
    public class CarController : MonoBehaviour
    {
        public Transform CarTransform;
        public float Speed;

        public GameObject Character;
        public GameObject ShieldObj;
        public ParticleSystem DamageDust;

        /// <summary>
        /// Every enable of the shield gives it this many seconds; Update subtracts frame time from
        /// _shieldDuration and turns the shield off once it reaches zero or below.
        /// </summary>
        private const float ShieldBaseDuration = 10f;
        private float _shieldDuration;
        private bool _shieldEnabled = false;
        public bool Shield
        {
            get
            {
                return _shieldEnabled;
            }
            set
            {
                // Switching the shield on while it is already on still resets the timer to the
                // full duration and replays the grow animation.
                ShieldObj.SetActive(value);
                if (value)
                {
                    _shieldDuration = ShieldBaseDuration;
                    // The scale is captured before the animation starts, so the shield grows from
                    // zero back to the size it had when it was enabled.
                    Vector3 fromScale = ShieldObj.transform.localScale;
                    StartCoroutine(CommonIncludes.UniversalLerp(new Vector3(0, 0, 0), fromScale, 0.3f, (Vector3 s) =>
                    {
                        ShieldObj.transform.localScale = s;
                    }));
                }
                // Switching off only hides the object; the remaining duration is left as it was
                // and is overwritten on the next enable.
                _shieldEnabled = value;
            }
        }
        Vector3 _left, _right;
        private Vector3 _moveDirection;
        private Vector3 _targetPosition;

        #region mouseEquation

        /// <summary>
        /// Slope of the line through the camera ray origin that SetTargetPosition intersects with
        /// the Left–Right segment.
        /// </summary>
        private float _mouseA = 0.5427661f;

        #endregion mouseEquation

        private Transform _target;

        private void Start()
        {
            _left = transform.Find("Left").position;
            _right = transform.Find("Right").position;
            _target = transform.Find("target");
            // Points from Right to Left; MoveToTarget multiplies it by a sign so the same vector
            // serves both directions.
            _moveDirection = (_left - _right).normalized;
            _targetPosition = _left;
            _target.position = _targetPosition;
            Character.GetComponent<Animator>().Play("flying");
        }

        public void ShowDamage()
        {
            DamageDust.Play();
        }

        private void Update()
        {
            if (Input.GetMouseButton(0))
            {
                SetTargetPosition();
            }
            MoveToTarget();

            if (_shieldEnabled)
            {
                _shieldDuration -= Time.deltaTime;
                if (_shieldDuration <= 0)
                {
                    Shield = false;
                }
            }
        }



        private void MoveToTarget()
        {
            var speed = Speed * Time.deltaTime;
            var dist = CarTransform.position - _targetPosition;
            // Snapping once the car is within one frame's step keeps it from overshooting and
            // jittering around the target; the marker is hidden while the car rests there.
            if (dist.sqrMagnitude < speed * speed)
            {
                CarTransform.position = _targetPosition;
                _target.gameObject.SetActive(false);
                return;
            }
            _target.gameObject.SetActive(true);
            // The sign is +1 when the car has a larger x than the target, which moves the car
            // along Right→Left. This closes the gap only while Left lies at a smaller x than
            // Right, for example car x 2, target x 0 gives +1 and x decreases.
            CarTransform.position += _moveDirection * speed * Mathf.Sign(-_targetPosition.x + CarTransform.position.x);
        }

        private void SetTargetPosition()
        {
            Vector2 a = Input.mousePosition;
            var camRay = Camera.main.ScreenPointToRay(a);

            //line formula from two points
            Vector3 planePoint = camRay.origin;
            // Uses only the ray origin, not its direction: c is the intercept of the line y =
            // _mouseA·x + c through that origin.
            var c = planePoint.y - _mouseA * planePoint.x;
            // Solves for t where that line crosses P(t) = Right + t·(Left − Right); t 0 is Right
            // and t 1 is Left, so after clamping a crossing beyond either end pins the target to
            // that endpoint.
            var t = (_right.y - _mouseA * _right.x - c) /
                               (_mouseA * (_left.x - _right.x) + _right.y - _left.y);
            //clamping
            t = Mathf.Clamp(t, 0, 1);


            // For example, t 0.25 puts the target a quarter of the way from Right toward Left.
            _targetPosition = Vector3.Lerp(_right, _left, t);

            _target.position = _targetPosition;
        }
    }
}
