/*
 * Runs the shooting minigame round. Update counts down the level time taken from Settings and
 * shows the remaining fraction on TimerImage. The round ends when the time runs out or when every
 * bat has escaped with its bag. Shot fires one bullet at a time toward the mouse; BulletMove tests
 * it against each bat every frame until it hits or leaves ShootingZone. Bats report points back
 * through AddScore. Every UpdFlyTimer seconds all bats get 0.5 seconds faster.
 */
using CardGame;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace game
{
    public class ShootingGameController : MonoBehaviour
    {
        public ShootingSettings Settings;
        public float BulletSpeed = 10;
        /// <summary>
        /// Interval in seconds between the speed-ups sent to every bat.
        /// </summary>
        public float UpdFlyTimer = 12;
        public Image TimerImage;
        public Texture2D AttackCursor;

        public Text ScoreText;

        public List<Bat> Enemies;

        public RectTransform ShootingZone;

        public GameObject Staff;
        public GameObject Bullet;

        public CIncomeText IncomeTextPrefrab;
        public Transform IncomeParent;

        [Header("MUSIC")]
        public string MusicClipName = "random";
        public UnityEvent OnLevelStart = new UnityEvent();
        
        public MinigameResult MinigameResultPanel;
        public GameObject StartBulletPos;

        /// <summary>
        /// Replaced by Settings.LevelTimer in Awake, and set to −1 once results start so that the
        /// countdown block never runs again.
        /// </summary>
        private float _levelTimer = 60;
        private float _currentUpdTimer;
        private float _elapsedLevelTimer;
        private GameController _gc;

        private RectTransform _staffRect;
        private RectTransform _bulletRect;
        private Collider2D _bulletCollider;
        private GameObject _staffAura;

        private bool _isMouseOverZone;
        private bool _shootingDisable;
       
        private int _scoreCount;
        private AudioSource _audioSource;

        public void FirstClick()
        {

        }
        void Awake()
        {
            _gc = GameController.Instance;
            _levelTimer = Settings.LevelTimer;
            foreach (var enemy in Enemies)
            {
                enemy.Config(this);
                // Staggers the first dives between 1 and 4 seconds; this works because Awake runs
                // before each bat's Start reads the value.
                enemy.start_pause_timer = UnityEngine.Random.Range(1f,4f);
            }
        }
        void Start()
        {
            _staffRect = Staff.GetComponent<RectTransform>();
            _staffAura = CommonIncludes.GetChildGameObject(Staff, "aura");
            _bulletRect = Bullet.GetComponent<RectTransform>();
            _bulletCollider = Bullet.GetComponent<Collider2D>();
            _audioSource = GetComponent<AudioSource>();

            //play level background
            GameController.Instance.GetSoundManager().StartMusicClip(MusicClipName);

            OnLevelStart.Invoke();

            // Cursor and staff effects are switched on 0.1 seconds after Start rather than
            // immediately.
            this.ExecAfterDelay(()=>
            {
                _gc.SetCursor(AttackCursor, new Vector2(0.5f, 0.5f));
                _staffAura.SetActive(true);
                CommonIncludes.GetChildGameObject(Staff, "stars").SetActive(true);
            }, 0.1f);
        }

        public void MouseEnterZone()
        {
            _isMouseOverZone = true;
        }

        public void MouseExitZone()
        {
            _isMouseOverZone = false;
        }
        void Update()
        {
            UpdateFlyTimer();
            if (_levelTimer > 0)
            {                
                _elapsedLevelTimer += Time.deltaTime;                
                // The fill runs from 1 down to 0 as elapsed time approaches the level length.
                TimerImage.fillAmount =(_levelTimer -  _elapsedLevelTimer)/ _levelTimer;
                // isWin stays true while at least one bat has not completed its task. Time running
                // out with a bat still active is a win, and every bat escaping ends the round as a
                // loss. An empty Enemies list ends the round at once as a loss.
                bool isWin = false;
                foreach(var enemy in Enemies )
                {
                    if (!enemy.IsComplete()) isWin = true;
                }
                if (_elapsedLevelTimer > _levelTimer || !isWin)
                {
                    _levelTimer = -1;
                    StartCoroutine(ShowResults(isWin));
                    return;
                }
            }
            if (_isMouseOverZone)
            {
                UpdateStaffRotation();
            }
        }       
        /// <summary>
        /// Keeps counting after the round ends; with the default 12, bats speed up at about 12 s,
        /// 24 s and so on, each step subject to the bat's 3-second floor.
        /// </summary>
        private void UpdateFlyTimer()
        {
            _currentUpdTimer += Time.deltaTime;
            if (_currentUpdTimer > UpdFlyTimer)
            {
                _currentUpdTimer = 0;
                foreach(var enemy in Enemies)
                {
                    enemy.UpdateFlyTimer(-0.5f);
                }
            }
        }
        private void UpdateStaffRotation()
        {
            var mousePosition = Input.mousePosition;
            var worldMousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
            var relative = CommonIncludes.AngleBetweenVector2(worldMousePosition, Staff.transform.position);            
            Staff.transform.eulerAngles = new Vector3(0, 0, relative + 90f);
        }

        public void Shot()
        {
            // Blocks new shots until StopBulletMove clears the flag, when the bullet hits a bat or
            // leaves the zone.
            if (_shootingDisable) return;
            _shootingDisable = true;
            _audioSource.Play();
            StartCoroutine(BulletMove());
            // Feeds y-scale values from UniversalPingPongLerp, between 1 and 0.9, to the staff as
            // a recoil effect.
            StartCoroutine(CommonIncludes.UniversalPingPongLerp(1f, 0.9f, 0.25f
                , true, v =>
                {
                    _staffRect.localScale = new Vector3(1, v, 1);
                }));
            _staffAura.SetActive(false);
        }

        private IEnumerator BulletMove()
        {
            var startPos = StartBulletPos.transform.position;
            Bullet.transform.position = new Vector3(startPos.x, startPos.y, Bullet.transform.position.z);
            Bullet.SetActive(true);
            var worldMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Matching the bullet's z keeps the direction in the screen plane, so depth does not
            // shorten the speed in x and y.
            worldMousePosition.z = Bullet.transform.position.z;            
            var normalizeDirection = (worldMousePosition - Bullet.transform.position).normalized;
            // The bullet keeps moving while its anchored position lies inside the shooting zone's
            // rect.
            while (ShootingZone.rect.Contains(_bulletRect.anchoredPosition))
            {
                Bullet.transform.position += normalizeDirection * (BulletSpeed * Time.deltaTime);
                // The first bat that reports a hit uses up the bullet, so bats later in the list
                // are not tested in that frame.
                foreach (var bat in Enemies)
                {
                    if (bat.SearchCollision(_bulletCollider.bounds))
                    {
                        StopBulletMove();
                        yield break;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            StopBulletMove();
        }

        private void StopBulletMove()
        {
            Bullet.SetActive(false);
                        _staffAura.SetActive(true);
            _shootingDisable = false;
        }

        /// <summary>
        /// The world position of the hit bat is passed on so the floating income text appears where
        /// the points were earned.
        /// </summary>
        public void AddScore(int points, Vector2 pos)
        {
            _scoreCount += points;
            ScoreText.text = _scoreCount.ToString();
            var income = Instantiate(IncomeTextPrefrab);
            income.transform.SetParent(IncomeParent);
            StartCoroutine(income.Show(points, null, pos,false));
        }

        /// <summary>
        /// Restores the cursor, sums the kill counts and hides every bat, then reports the kills to
        /// the award system and plays fireworks. After 1.5 seconds of scaled time it shows the
        /// result panel.
        /// </summary>
        private IEnumerator ShowResults(bool win)
        {
            _gc.SetDefaultCursor();
            var killedEnemiesCount = 0; 
            Enemies.ForEach(b =>
            {
                killedEnemiesCount += b.down_bat_count;
                b.gameObject.SetActive(false);
            });
            GameController.Instance.GetAwardsController().AddAwardCollectableProgress(AwardCollectableType.SHOOT_X_ENEMIES, killedEnemiesCount);
            CommonIncludes.GetChildGameObject(gameObject, "fireworks").SetActive(true);
            yield return new WaitForSeconds(1.5f);
            // Medal is fixed at 1 and LevelTime at 0; Counter1 carries the total of kills.
            var gameData = new MinigameGameData() { 
                Score = _scoreCount, LevelTime = 0, Medal = 1, Win = win, Counter1 = killedEnemiesCount, Type= MINIGAME_TYPE.MG_SHOOTING
            };
            MinigameResultPanel.Show(gameData);

        }
    }
}
