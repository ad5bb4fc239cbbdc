/*
 * Runs the tutorial hints found among its children, one at a time. Start disables the object when
 * there are no hints or hints are off. Otherwise it waits for the level to start, or starts at
 * once without a level controller. It then initializes every hint's triggers and runs a coroutine.
 * The coroutine gets the next ready hint from GetNextHint, shows it, pauses, and repeats until
 * every hint reports IsShown. Hints not yet ready wait in a list and are preferred once they
 * become ready.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    public class CTutorialControl : MonoBehaviour
    {
        public float TutorialCycleTimeout = 2.0f;
        public float TutorialStartDelay;
        public float TutorisalMessageShowTime = 10.0f;

        private readonly List<CTutorialHint> _hints = new List<CTutorialHint>();
        private readonly List<CTutorialHint> _waitingQueue = new List<CTutorialHint>();

        private int _currentHintIndex;
        private Canvas _canvas;
        private CTutorialHint _currentHint;

        private IPlayerProfile _profile;

        private void Awake()
        {
            _profile = GameController.Instance.Profile;
            _canvas = GetComponent<Canvas>();
            // Inactive hint objects are collected too. Hierarchy order sets the order in which
            // hints are offered.
            _hints.AddRange(GetComponentsInChildren<CTutorialHint>(true));
        }

        private void Start()
        {
            if (_hints.Count == 0 || !_profile.IsHintsEnabled)
            {
                gameObject.SetActive(false);
                return;
            }

            if (CLevelController.Instance != null)
            {
                CLevelController.Instance.OnLevelStarted.AddListener(() =>
                {
                    _hints.ForEach((h) => { h.InitListeners(); });
                    StartCoroutine(StartTutorialCoroutine());
                });
            }
            else
            {
                _hints.ForEach((h) => { h.InitListeners(); });
                StartCoroutine(StartTutorialCoroutine());
            }
        }

        void Update()
        {
            if (_canvas != null)
            {
                // The canvas sorting order drops to 1 while time is paused (timeScale 0),
                // otherwise it is 2.
                _canvas.sortingOrder = Time.timeScale.Equals(0) ? 1 : 2;
            }
        }

        public void OffTutorial()
        {
            // Turns hints off in the profile and hides every hint. Hide marks each one as shown,
            // which lets the coroutine loop end.
            GameController.Instance.Profile.IsHintsEnabled = false;

            _hints.ForEach((h) => { h.Hide(); });
        }

        private CTutorialHint GetNextHint()
        {
            // Waiting hints come first: the first one whose show triggers are now complete is
            // removed and returned.
            var hintFromWaiting = _waitingQueue.Find((hint => !hint.IsUncompletedShowTriggersExists()));
            if (hintFromWaiting != null)
            {
                _waitingQueue.Remove(hintFromWaiting);

                return hintFromWaiting;
            }

            // Otherwise it moves along the list. A hint that is not yet ready is moved to the
            // waiting list and the search recurses, so one call may skip several hints. It returns
            // null when the list is used up and nothing waiting is ready; the coroutine then tries
            // again next frame.
            if (_currentHintIndex < _hints.Count - 1)
            {
                _currentHintIndex += 1;
                var hintFromList = _hints[_currentHintIndex];
                if (hintFromList.IsUncompletedShowTriggersExists())
                {
                    _waitingQueue.Add(hintFromList);
                    return GetNextHint();
                }
                
                return hintFromList;
            }

            return null;
        }

        private IEnumerator StartTutorialCoroutine()
        {
            if (TutorialStartDelay > 0)
            {
                yield return new WaitForSeconds(TutorialStartDelay);
            }

            // Starts at -1 so the first GetNextHint call moves to hint 0.
            _currentHintIndex = -1;

            // Loops until every hint has been shown or hidden. A hint that never becomes ready
            // keeps this loop polling each frame.
            while (_hints.Any((h) => !h.IsShown))
            {
                if (!_profile.IsHintsEnabled)
                {
                    gameObject.SetActive(false);
                    yield break;
                }

                // A new hint is fetched only when none is current or the current one is done. The
                // coroutine waits for Show to finish, so hints never overlap, and
                // TutorialCycleTimeout seconds pass before the next one.
                if (_currentHint == null || _currentHint.IsShown)
                {
                    _currentHint = GetNextHint();
                    if (_currentHint != null)
                    {
                        yield return _currentHint.Show(TutorisalMessageShowTime);
                        yield return new WaitForSeconds(TutorialCycleTimeout);
                    }
                }

                yield return null;
            }
        }
    }
}
