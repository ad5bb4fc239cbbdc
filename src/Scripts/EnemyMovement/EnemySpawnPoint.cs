/*
 * Spawns enemies onto a waypoint graph and reuses disabled instances from a pool. Awake fixes the
 * spawn position and snaps it and every MovingGraph point to the nearest waypoint. Start decides
 * how spawning begins: through GameEventTrigger components on the same object, through a target
 * weather, or otherwise on level start. The spawn job waits StartDelay once and spawns one enemy.
 * It then keeps spawning after SpawnCooldown seconds with fewer than MaxConcurrentEnemies active,
 * until the spawn counter reaches EnemiesLevelLimit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace game
{
    public class EnemySpawnPoint : MonoBehaviour
    {
        public int MaxConcurrentEnemies = 1;
        public float SpawnCooldown = 20;
        public Graph MovingGraph;
        public GameObject EnemyPrefab;
        public float StartDelay;
        public Animator SpawnAnimator;

        [Header("If not NONE, works only while target weather is active")]
        public WeatherTypes TargetWeather;

        public int EnemiesLevelLimit = 1000;

        public readonly EnemyEvent OnEnemySpawned = new EnemyEvent();
        public readonly List<Point> MovingGraphWaypoints = new List<Point>();

        [HideInInspector] public Vector3 SpawnPoint;
        public Point RoadPoint;
        private Coroutine _spawnCoroutine;
        /// <summary>
        /// Regular spawns count this value up and summons count it down; the spawn loop ends once
        /// it reaches EnemiesLevelLimit.
        /// </summary>
        private int _summonedEnemiesCount;
        private readonly List<IEnemy> _activeEnemies = new List<IEnemy>();
        private readonly List<IEnemy> _disabledEnemies = new List<IEnemy>();
        private readonly List<GameEventTrigger> _activationTriggers = new List<GameEventTrigger>();
        private float _timeFromLastSpawn;
        private WeatherController _weatherController;
        private bool _spawnerStopped;
        private bool _isFirstStart = true;

        private const string SpawnPointName = "spawn_point";

        void Awake()
        {
            var spawnPoint = transform.Find(SpawnPointName);
            // Falls back to this object's position when there is no spawn_point child.
            SpawnPoint = spawnPoint?.position ?? transform.position;
            RoadPoint = CWaypoints.Instance.GetNearPoint(SpawnPoint);
            MovingGraph.Points.ForEach(point => {
                MovingGraphWaypoints.Add(CWaypoints.Instance.GetNearPoint(MovingGraph.transform.TransformPoint(point.Point)));
            });
        }

        void Start()
        {
            _weatherController = CLevelController.Instance.WeatherController;
            _activationTriggers.AddRange(GetComponents<GameEventTrigger>());
            _activationTriggers.ForEach(t => {
                t.OnTriggerActivated.AddListener(OnActivationTrigger);
                // The listener is added before Init, so a trigger that fires during Init is still
                // heard.
                t.Init();
            });
            if (TargetWeather != WeatherTypes.NONE)
            {
                _weatherController.OnWeatherChange.AddListener(OnWeatherChanged);
            }

            // With neither triggers nor a target weather, spawning starts with the level;
            // otherwise only triggers or weather changes start it.
            if (_activationTriggers.Count == 0 && TargetWeather == WeatherTypes.NONE)
            {
                CLevelController.Instance.OnLevelStarted.AddListener(StartSpawnJob);
            }
        }

        public void StartSpawnJob()
        {
            // Once StopSpawnJob has run, this method never restarts the spawner.
            if (_spawnerStopped) {
                return;
            }
            // Stopping the running job first keeps a restart from running two loops at once.
            if (_spawnCoroutine != null)
            {
                StopCoroutine(_spawnCoroutine);
            }
            _spawnCoroutine = StartCoroutine(SpawnPointJob());
        }
        
        private void OnActivationTrigger()
        {
            // With a target weather set, triggers start spawning only while that weather is
            // active, and only once all triggers report triggered.
            if (TargetWeather != WeatherTypes.NONE && TargetWeather != _weatherController.ActiveWeather)
            {
                return;
            }

            if (_activationTriggers.All(t => t.CheckIfTriggered()))
            {
                StartSpawnJob();
            }
        }
        
        private void OnWeatherChanged(WeatherTypes weatherType)
        {
            if (!_activationTriggers.All(t => t.CheckIfTriggered()))
            {
                return;
            }
            if (weatherType == TargetWeather)
            {
                StartSpawnJob();
            }
            else
            {
                // On leaving the target weather, the job stops and every active enemy is sent back
                // toward the spawn point; each stays in the active list until it is returned to
                // the pool.
                if (_spawnCoroutine != null)
                {
                    StopCoroutine(_spawnCoroutine);
                }
                _activeEnemies.ForEach(e => e.MoveBackToSpawnPoint());
            }
        }

        public void Summon(GameObject prefab, int count) {
            // A limit of 0 disables summons as well.
            if (EnemiesLevelLimit == 0) {
                return;
            }
            StartCoroutine(SummonCoroutine(prefab, count));
        }

        private IEnumerator SummonCoroutine(GameObject prefab, int count) {
            while (count > 0) {
                // Each summon lowers the counter, which leaves the spawn loop more room under
                // EnemiesLevelLimit; summoned enemies are not added to _activeEnemies.
                _summonedEnemiesCount--;
                IEnemy enemy = Instantiate(prefab).GetComponent<IEnemy>();
                enemy.Reset();
                enemy.IsSummoned = true;
                enemy.Spawn(this);
                count--;
                yield return new WaitForSeconds(1);
            }
        }

        public void StopSpawnJob()
        {
            if (_spawnCoroutine != null)
            {
                StopCoroutine(_spawnCoroutine);
            }
            _spawnerStopped = true;
        }
        
        private IEnumerator SpawnPointJob()
        {
            // The start delay applies only the first time the job runs.
            if (StartDelay > 0 && _isFirstStart)
            {
                _isFirstStart = false;
                yield return new WaitForSeconds(StartDelay);
            }

            yield return SpawnEnemyCoroutine();
            
            while (_summonedEnemiesCount < EnemiesLevelLimit)
            {
                if (_activeEnemies.Count < MaxConcurrentEnemies)
                {
                    // Cooldown time accumulates only while the spawner is below the concurrent
                    // maximum; with cooldown 20 and a maximum of 1, the next enemy spawns 20
                    // seconds after the single active one is pooled.
                    _timeFromLastSpawn += Time.deltaTime;
                    if (_timeFromLastSpawn >= SpawnCooldown)
                    {
                        _timeFromLastSpawn = 0;
                        yield return SpawnEnemyCoroutine();
                    }
                }
                yield return null;
            }
        }

        private IEnumerator SpawnEnemyCoroutine()
        {
            if (SpawnAnimator != null)
            {
                var animationCallback = SpawnAnimator.GetComponent<AnimationCallback>().CallbackEvent;
                // Removing before adding leaves exactly one SpawnEnemy listener, even if an
                // earlier run was stopped midway.
                animationCallback.RemoveListener(SpawnEnemy);
                animationCallback.AddListener(SpawnEnemy);
                SpawnAnimator.Play("Spawn");
                // One frame passes so that the Play call takes effect before normalizedTime is
                // read; the enemy itself is spawned by the animation's callback event while this
                // loop waits for the clip to finish.
                yield return null;
                while (SpawnAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                    yield return null;
                animationCallback.RemoveListener(SpawnEnemy);
            }
            else
            {
                SpawnEnemy();
                yield return null;
            }
        }
        
        private void SpawnEnemy()
        {
            Debug.Log("SpawnEnemyCalled");
            var enemy = NewEnemy();
            _activeEnemies.Add(enemy);
            _summonedEnemiesCount += 1;
            OnEnemySpawned.Invoke(enemy);
            enemy.Spawn(this);
        }

        private IEnemy NewEnemy()
        {
            if (_disabledEnemies.Count == 0)
            {
                return Instantiate(EnemyPrefab).GetComponent<IEnemy>();
            }
            // Pooled enemies are reused first-in first-out after a Reset; a new enemy is
            // instantiated only when the pool is empty.
            var enemy = _disabledEnemies.First();
            _disabledEnemies.Remove(enemy);
            enemy.Reset();
            return enemy;
        }

        public void PutEnemyBackToPool(IEnemy enemy)
        {
            // Only enemies this spawner counts as active go back to the pool; any other enemy,
            // such as a summoned one, is destroyed.
            if (_activeEnemies.Contains(enemy))
            {
                _activeEnemies.Remove(enemy);
                enemy.CharacterController.gameObject.SetActive(false);
                _disabledEnemies.Add(enemy);
            }
            else
            {
                Destroy(enemy.CharacterController.gameObject);
            }
        }

    }
}
