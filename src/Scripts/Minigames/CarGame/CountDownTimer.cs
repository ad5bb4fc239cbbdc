/*
 * StartTimer sets the time and the finish callback, and Update then counts down once per frame.
 * Pause seconds are always used up before any countdown continues, and the text is refreshed on
 * every counting frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
    // The race's time: it counts down in its text, stops for a while when a bonus pauses it (the pause icon flies
    // from where the bonus was taken), and says when it is over.
    public class CountDownTimer : MonoBehaviour
    {
        public Text TimerText;
        public GameObject PauseIcon;

        private UnityAction _onFinished;
        private bool _isRunning;
        private float _pauseLeft;

        public float TimeLeft { get; private set; }

        public void StartTimer(float time, UnityAction onFinished)
        {
            TimeLeft = time;
            _onFinished = onFinished;
            _isRunning = true;
            ShowTime();
        }

        public void PauseTimer(float seconds, Vector3 fromPos)
        {
            // Pauses add up: two 3-second bonuses taken together hold the clock for 6 seconds.
            _pauseLeft += seconds;
            if (PauseIcon == null)
                return;
            PauseIcon.SetActive(true);
            PauseIcon.transform.position = fromPos;
            StartCoroutine(CommonIncludes.UniversalLerp(fromPos, transform.position, 0.5f, p => PauseIcon.transform.position = p));
        }

        private void Update()
        {
            if (!_isRunning)
                return;
            // Frames spent in a pause take nothing off TimeLeft. A pause that overshoots below
            // zero is not carried into the countdown.
            if (_pauseLeft > 0f)
            {
                _pauseLeft -= Time.deltaTime;
                if (_pauseLeft <= 0f && PauseIcon != null)
                    PauseIcon.SetActive(false);
                return;
            }
            TimeLeft = Mathf.Max(0f, TimeLeft - Time.deltaTime);
            ShowTime();
            if (TimeLeft > 0f)
                return;
            // Clearing the flag first makes the finish callback fire exactly once per StartTimer.
            _isRunning = false;
            _onFinished?.Invoke();
        }

        private void ShowTime()
        {
            // Rounding up keeps the last fraction of a second visible: 61.2 s becomes 62 and shows
            // as "1:02", and "0:00" appears only at zero.
            int seconds = Mathf.CeilToInt(TimeLeft);
            TimerText.text = $"{seconds / 60}:{seconds % 60:00}";
        }
    }
}
