/*
 * Periodically stuns every worker that implements IStun within StunZoneRadius of this object. A
 * coroutine advances a timer while not paused and fires StartAnimationEvent 1.5 seconds before the
 * cycle ends. It then resets the timer, stuns the zone and fires SpellAppliedEvent. The cycle
 * starts on enable, or waits for the level-start event when OnLevelStart is set. A radar sprite
 * scaled to the zone diameter shows only while the pointer is over the parent interactable.
 */
using System.Collections;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class StunZoneSpell : MonoBehaviour
    {
        public bool OnLevelStart;
        public float CycleLength = 25f;
        public float StunZoneRadius = 1.5f;
        public UnityEvent StartAnimationEvent = new UnityEvent();
        public UnityEvent SpellAppliedEvent = new UnityEvent();
        [SerializeField] private SpriteRenderer _radarImage;
        [SerializeField] private CProgressBar _progressBar;

        private float _timePassed;
        private bool _isPaused;
        private Coroutine _spellCycleCoroutine;

        private void OnValidate()
        {
            if (_radarImage.sprite == null)
                return;
        
            // Scales the sprite so its world size equals the zone diameter: with radius 1.5 and a
            // sprite 1 unit wide, the x scale is 3.
            _radarImage.transform.localScale = new Vector3(
                (2 * StunZoneRadius) / _radarImage.sprite.bounds.size.x,
                (2 * StunZoneRadius) / _radarImage.sprite.bounds.size.y,
                1f);
        }

        private void OnEnable()
        {
            if (OnLevelStart)
            {
                CLevelController.Instance.OnLevelStarted.AddListener(StartSpellCycle);
                return;
            }
        
            StartSpellCycle();
        }

        /// <summary>
        /// Stopping any running coroutine first keeps a second enable or level start from running
        /// two cycles at once.
        /// </summary>
        private void StartSpellCycle()
        {
            if (_spellCycleCoroutine != null)
            {
                StopCoroutine(_spellCycleCoroutine);
            }
            _spellCycleCoroutine = StartCoroutine(SpellCycle());
        }

        private void Start()
        {
            _radarImage.transform.localScale = new Vector3(
                (2 * StunZoneRadius) / _radarImage.sprite.bounds.size.x,
                (2 * StunZoneRadius) / _radarImage.sprite.bounds.size.y,
                1f);
            _radarImage.gameObject.SetActive(false);

            var mouseEvents = GetComponentInParent<IMouseEvents>();
            mouseEvents.OnMouseEnterInteraction.AddListener(() =>
            {
                _radarImage.gameObject.SetActive(true);
            });
            mouseEvents.OnMouseExitInteraction.AddListener(() =>
            {
                _radarImage.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Runs at the end of each cycle and can also be called from outside. It also unpauses and
        /// shows the progress bar again.
        /// </summary>
        public void Reset()
        {
            _timePassed = 0;
            _progressBar.FillPercentAmount(0);
            Pause(false);
        }

        public void Pause(bool paused)
        {
            _progressBar.gameObject.SetActive(!paused);
            _isPaused = paused;
        }

        private IEnumerator SpellCycle()
        {
            while (true)
            {
                // Only this phase honours pausing. With CycleLength 25 it ends at 23.5 seconds,
                // and the last 1.5 seconds run even if paused.
                while (_timePassed < CycleLength - 1.5)
                {
                    if (_isPaused)
                    {
                        yield return null;
                        continue;
                    }

                    _timePassed += Time.deltaTime;
                    _progressBar.FillPercentAmount(_timePassed / CycleLength);
                    yield return null;
                }

                StartAnimationEvent.Invoke();

                while (_timePassed < CycleLength)
                {
                    _timePassed += Time.deltaTime;
                    _progressBar.FillPercentAmount(_timePassed / CycleLength);
                    yield return null;
                }

                // Reset runs before StunZone, so the bar is already empty and the timer is zero
                // when workers are stunned.
                Reset();
                StunZone();
            }
            // ReSharper disable once IteratorNeverReturns
        }

        private void StunZone()
        {
            CLevelController.Instance.GetUnitController().GetWorkersInZoneWithInterface<IStun>(transform.position, StunZoneRadius).ForEach(w =>
            {
                w.StunMe();
            });
            
            SpellAppliedEvent.Invoke();
        }
    }
}
