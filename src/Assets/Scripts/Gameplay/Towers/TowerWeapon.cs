/*
 * Drives a tower that searches for a target within AttackRadius, plays a short bullet and particle
 * attack toward it, applies the hit, then waits ReloadTime. A player tower damages the first enemy
 * that is not immune. An enemy tower (IsEnemyTower) scares the first worker that can be scared.
 * The work coroutine starts on enable and stops on disable. A child "radar_image" sprite, scaled
 * to the attack diameter, appears on hover from either the parent IMouseEvents or Unity's pointer
 * handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace game
{
    /// <summary>
    /// Event that carries a world position; OnAttack passes the target position to its listeners.
    /// </summary>
    public class UnityVectorEvent : UnityEvent<Vector3>
    {
    }
    
    public class TowerWeapon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public float BaseDmg = 5;
        public float ReloadTime = 3;
        public float SearchTimeout = 0.1f;
        public bool IsEnemyTower;
        public float AttackRadius = 2.5f;
        public UnityVectorEvent OnAttack = new UnityVectorEvent();
        /// <summary>
        /// Seconds the bullet takes to travel from its start point to the target.
        /// </summary>
        private float _bulletFlyTime = 0.1f;
    
        private float _damage;
        private SpriteRenderer _radarImage;
        private Coroutine _towerWorkCoroutine;
        private ParticleSystem _attackParticles;
        private GameObject _bullet;
        /// <summary>
        /// Bullet world position saved in Awake; each shot lerps from this point and returns to it.
        /// </summary>
        private Vector3 _bulletInitialPos;
        private CUnitController _uc;

        private void OnValidate()
        {
            // The child is looked up here too, because OnValidate runs in the editor without Awake
            // having set the field.
            _radarImage = transform.Find("radar_image").GetComponent<SpriteRenderer>();
            if (_radarImage.sprite == null)
                return;
        
            _radarImage.transform.localScale = new Vector3(
                (2 * AttackRadius) / _radarImage.sprite.bounds.size.x,
                (2 * AttackRadius) / _radarImage.sprite.bounds.size.y,
                1f);
        }
    
        /// <summary>
        /// Each upgrade adds damage and multiplies the radius by 1.1, so two upgrades from 2.5 give
        /// 2.75 and then 3.025.
        /// </summary>
        public void Upgrade(float additionalDamage)
        {
            _damage += additionalDamage;
            SetAttackRadius(AttackRadius * 1.1f);
        }
    
        public void SetAttackRadius(float r)
        {
            AttackRadius = r;
        
            if (_radarImage != null)
            {
                _radarImage.transform.localScale = new Vector3(
                    (2 * AttackRadius) / _radarImage.sprite.bounds.size.x,
                    (2 * AttackRadius) / _radarImage.sprite.bounds.size.y,
                    1f);
            }
        }

        private void Awake()
        {
            _damage = BaseDmg;
            _radarImage = transform.Find("radar_image").GetComponent<SpriteRenderer>();
            // With AttackRadius 2.5 and a sprite 1 unit wide, the scale is 5 on both axes.
            _radarImage.transform.localScale = new Vector3(
                (2 * AttackRadius) / _radarImage.sprite.bounds.size.x,
                (2 * AttackRadius) / _radarImage.sprite.bounds.size.y,
                1f);
            _radarImage.gameObject.SetActive(false);
            _bullet = transform.Find("bullet").gameObject;
            _bullet.SetActive(false);
            _bulletInitialPos = _bullet.transform.position;
            _attackParticles = transform.GetComponentInChildren<ParticleSystem>();

            var mouseEvents = GetComponentInParent<Interactable.IMouseEvents>();
            mouseEvents.OnMouseEnterInteraction.AddListener(MouseEnter);
            mouseEvents.OnMouseExitInteraction.AddListener(MouseExit);

            _uc = CLevelController.Instance.GetUnitController();
        }

        private void OnEnable()
        {
            if (IsEnemyTower)
            {
                _towerWorkCoroutine = StartCoroutine(EnemyTowerWorkCoroutine());
                return;
            }
        
            _towerWorkCoroutine = StartCoroutine(TowerWorkCoroutine());
        }

        private void OnDisable()
        {
            if (_towerWorkCoroutine != null)
            {
                StopCoroutine(_towerWorkCoroutine);
            }
        }

        private void MouseEnter()
        {
            _radarImage.gameObject.SetActive(true);
        }

        private void MouseExit()
        {
            _radarImage.gameObject.SetActive(false);
        }

        private IEnemy SearchForEnemyTarget()
        {
            // The search is centred on the radar image, not the tower transform. It returns null
            // when no enemy is in range or all are immune, and otherwise the first match in list
            // order.
            return _uc.GetEnemiesInAZone(_radarImage.transform.position, AttackRadius)
                .Find(e => !e.Config.IsImmuneToDamage);
        }

        private IWorker SearchForWorkerTarget()
        {
            // The as-cast gives null if the match is not an IWorker, and the caller treats that
            // like no target.
            return _uc.GetWorkersInZoneWithInterface<IScare>(_radarImage.transform.position, AttackRadius)
                .Find(w => w.CanBeScared) as IWorker;
        }

        private IEnumerator TowerWorkCoroutine()
        {
            var searchTimeout = new WaitForSeconds(SearchTimeout);
        
            while (true)
            {
                var target = SearchForEnemyTarget();

                // With no target, wait SearchTimeout before polling again instead of searching
                // every frame.
                if (target == null)
                {
                    yield return searchTimeout;
                    continue;
                }

                // Damage lands after the bullet animation and goes to the target found before it;
                // the target position is read once, when the shot starts.
                yield return AttackAnimationCoroutine(target.CharacterController.transform.position);
                target.DealDamage(_damage);
                yield return new WaitForSeconds(ReloadTime);
            }
            // ReSharper disable once IteratorNeverReturns
        }

        private IEnumerator EnemyTowerWorkCoroutine()
        {
            var searchTimeout = new WaitForSeconds(SearchTimeout);
        
            while (true)
            {
                var target = SearchForWorkerTarget();

                if (target == null)
                {
                    yield return searchTimeout;
                    continue;
                }
            
                yield return AttackAnimationCoroutine(target.transform.position);
                ((IScare)target).ScareMe();
                yield return new WaitForSeconds(ReloadTime);
            }
            // ReSharper disable once IteratorNeverReturns
        }

        private IEnumerator AttackAnimationCoroutine(Vector3 targetPos)
        {
            OnAttack.Invoke(targetPos);
            _attackParticles.Play();
            _bullet.SetActive(true);
            GetComponent<AudioSource>()?.Play();

            var timePassed = 0f;
            // Linear flight: with a fly time of 0.1 and 0.05 elapsed, the bullet is halfway. The
            // loop exits before t reaches 1, and the bullet is then hidden and reset.
            while (timePassed < _bulletFlyTime)
            {
                _bullet.transform.position = Vector3.Lerp(_bulletInitialPos, targetPos, timePassed / _bulletFlyTime);
                timePassed += Time.deltaTime;
                yield return null;
            }
            _bullet.SetActive(false);
            _bullet.transform.position = _bulletInitialPos;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            MouseEnter();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            MouseExit();
        }
    }
}
