/*
 * Medal countdown for a level. Awake loads the medal timings from the level config, makes all
 * child images transparent, and keeps the timer stopped until the level controller reports the
 * start. The end of the level stops it again. Each running frame drains the fill of the current
 * medal's image. When the fill is empty, a sound plays, the image is hidden, its animator is
 * enabled, and the next lower medal starts from zero. FreezeTimer pauses the countdown for a set
 * time without touching the stopped flag.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class LevelTimer : MonoBehaviour
    {	
		public Image[] MedalImages;
		public Animator[] MedalAnimator;
		public AudioClip Timeout;
		public GameObject FreezeAnimation;

        /// <summary>
        /// Durations in seconds, indexed by CurrentMedal - 1; Awake replaces this array with the
        /// one from the config.
        /// </summary>
        private float[] _timers = new float[3];
        private AudioSource _audioSource;
        private CLevelConfig _levelConfig;
        private float _gameCurrentTimer = 0f;
        private bool _isTimerStopped;
        private bool _isFrozen = false;
        private Coroutine _freezeCoroutine;

        private GameController _gameController;
        private CLevelController _levelController;

        public static LevelTimer Instance { get; private set; }

        public float GameMainTimer { get; private set; }
        public int CurrentMedal { get; private set; }

        /// <summary>
        /// Adds x seconds to every medal's duration, and a negative x shortens them. The medal
        /// already counting down is affected too, because its fill is recomputed from _timers each
        /// frame.
        /// </summary>
        public void AdjustTimers(float x)

        {
	        for (int i = 0; i < _timers.Length; i++)
	        {
		        _timers[i] += x;
	        }      
        }

        public void StopTimer()
        {
            _isTimerStopped = true;
        }

        public void FreezeTimer(float freezeTime)
        {
            // A new freeze replaces a running one instead of adding to it, and its time counts
            // from now.
            if (_freezeCoroutine != null)
                StopCoroutine(_freezeCoroutine);
            _freezeCoroutine = StartCoroutine(FreezeTimerCoroutine(freezeTime));
        }

        private void Awake()
        {
            Instance = this;

            _gameController = GameController.Instance;
            _audioSource = _gameController.GetSoundManager().AttachSfxAudioSource(gameObject);

            _levelController = CLevelController.Instance;
            _levelConfig = _levelController.GetLevelConfig();
            _timers = _levelConfig.GetLevelTimings();
            GetComponentsInChildren<Image>()
                .ToList()
                .ForEach(image =>
                    {
                        var color = image.color;
                        color.a = 0;
                        image.color = color;
                    }
                );

            // Stays stopped until OnLevelStarted, so no time passes before the level begins.
            StopTimer();
            _levelController.OnLevelStarted.AddListener(OnLevelStarted);
            _levelController.OnLevelFinished.AddListener(StopTimer);

            CurrentMedal = 3; // изначально таймер должен быть фулл.
        }

        private void OnLevelStarted()
        {
            // On easy difficulty the timer stays stopped but still fades in.
            _isTimerStopped = _gameController.Profile.Difficulty == DIFFICULTY_NAMES.EASY;
            FadeInTimer();
        }

        // Update is called once per frame
        void Update()
        {
            if (_isTimerStopped || _isFrozen) return;
            // GameMainTimer holds total running time and is never reset here; _gameCurrentTimer
            // holds time spent on the current medal only.
            GameMainTimer += Time.deltaTime;
            IncreaseCurrentTimer(Time.deltaTime);
        }


        private void FadeInTimer()
        {
            GetComponentsInChildren<Image>()
                .ToList()
                .ForEach(image =>
                {
                    StartCoroutine(CommonIncludes.UniversalLerp(0f, 1f, 1f,
                        value =>
                        {
                            var color = image.color;
                            color.a = value;
                            image.color = color;
                        }));
                });
        }

        private void IncreaseCurrentTimer(float deltaTime)
        {
            _gameCurrentTimer += deltaTime;

            // CurrentMedal 3 uses _timers[2]. Once CurrentMedal reaches 0, only the elapsed time
            // grows and no image drains.
            var timerNumber = CurrentMedal - 1;

            if (timerNumber < 0)
                return;

            var currentTime = _timers[timerNumber];

            // Example: with a timing of 60, fill is 1 - 15/60 = 0.75 after 15 seconds, and it
            // reaches 0 at 60 seconds, which calls NextMedal.
            var fillAmount = 1 - _gameCurrentTimer / currentTime;
            MedalImages[timerNumber].fillAmount = fillAmount;
            if(fillAmount <= 0)
            {
	            NextMedal();
            }
        }

        private void NextMedal()
        {
	        _gameController.GetSoundManager().StartSound(this, _audioSource, Timeout);

			var timerNumber = CurrentMedal - 1;
	        MedalImages[timerNumber].gameObject.SetActive(false);
	        // The animator array may be shorter than the images or contain gaps, and those medals
	        // skip the animation.
	        if (MedalAnimator.Length > timerNumber &&  MedalAnimator[timerNumber] != null)
	        {
		        MedalAnimator[timerNumber].enabled = true;            
	        }
	        CurrentMedal--;
	        // The next medal gets its full duration, and time past zero in this frame is dropped.
	        _gameCurrentTimer = 0;
		}

        private IEnumerator FreezeTimerCoroutine(float freezeTime)
        {
            _isFrozen = true;
            FreezeAnimation.SetActive(true);
            FreezeAnimation.GetComponent<AudioSource>()?.Play();
            // WaitForSeconds uses scaled time, so a lower Time.timeScale makes the freeze last
            // longer in real time.
            yield return new WaitForSeconds(freezeTime);
            FreezeAnimation.SetActive(false);
            _isFrozen = false;
        }
    }
}
