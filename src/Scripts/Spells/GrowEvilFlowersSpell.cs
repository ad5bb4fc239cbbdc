/*
 * Runs a repeating cycle while enabled. The coroutine adds up unpaused time and fills the progress
 * bar. Every CycleLength seconds it resets the timer, puts every EvilFlower object into its manual
 * time state and raises OnActivated. Pause freezes the timer without stopping the coroutine, and
 * disabling stops the coroutine but keeps the elapsed time.
 */
using System.Collections;
using System.Linq;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class GrowEvilFlowersSpell : MonoBehaviour
    {
        public CProgressBar ProgressBar;
        public float CycleLength = 120f;

        public UnityEvent OnActivated;
        
        private float _timePassed;
        private bool _isPaused;
        /// <summary>
        /// Kept so OnDisable stops this particular coroutine; OnEnable starts a new one each time.
        /// </summary>
        private Coroutine _spellCoroutine;

        public void Activate()
        {
            var evilFlowersIO = GameObject.FindGameObjectsWithTag("EvilFlower").Select(t => t.GetComponent<InteractableObject>()).ToList();
            evilFlowersIO.ForEach(obj =>
            {
                obj.ActivateManualTimeState();
            });
        }

        public void Reset()
        {
            _timePassed = 0;
            ProgressBar.FillPercentAmount(0);
        }

        public void Pause(bool paused)
        {
            _isPaused = paused;
        }

        private void OnEnable()
        {
            _spellCoroutine = StartCoroutine(SpellCycle());
        }

        private void OnDisable()
        {
            if (_spellCoroutine != null)
            {
                StopCoroutine(_spellCoroutine);
            }
        }

        private IEnumerator SpellCycle()
        {
            while (true)
            {
                // Example: with CycleLength 120 and a 30-second pause in the middle, the spell
                // fires after 150 seconds of real time.
                while (_timePassed < CycleLength)
                {
                    if (!_isPaused)
                    {
                        _timePassed += Time.deltaTime;
                        ProgressBar.FillPercentAmount(_timePassed / CycleLength);
                    }

                    yield return null;
                }

                // Reset runs first, so the bar is back at empty when the flowers activate.
                Reset();
                Activate();
                OnActivated.Invoke();
            }
        }
    }
}
