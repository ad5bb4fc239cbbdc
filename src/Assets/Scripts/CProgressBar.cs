/*
 * Fills an Image from 0 to 1 over a set time, optionally repeating, and fires a one-shot callback
 * when full. ManualMode turns off the timer so callers set the fill through FillPercentAmount.
 * Outside ManualMode the bar starts empty and inactive until StartFilling turns it on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CProgressBar : MonoBehaviour
    {
        public bool RepeatFilling;
        public bool ManualMode;

        [SerializeField]
        private Image _image;
        private float _fillingTime;
        private float _timePassed;
        private Action _onFilledAction;
        private Color _baseColor;

        public bool Paused { get; set; }

        private Image Image
        {
            get
            {
                if (_image == null)
                {
                    // With no image assigned, the second Image among this object and its children
                    // is used, and its colour is cached as the base colour.
                    _image = GetComponentsInChildren<Image>()[1];
                    _baseColor = Image.color;
                }
                return _image;
            }
        }

        private void Awake()
        {
            _baseColor = Image.color;
            if (!ManualMode)
            {
                Image.fillAmount = 0;
                gameObject.SetActive(false);
            }
        }

        public void FillPercentAmount(float fillAmount)
        {
            Image.fillAmount = fillAmount;
        }

        public void SetBarColor(Color color)
        {
            Image.color = color;
        }

        public void SetDefaultBarColor()
        {
            SetBarColor(_baseColor);
        }

        /// <summary>
        /// This overload leaves any earlier callback pending.
        /// </summary>
        public void StartFilling(float totalTime)
        {
            _fillingTime = totalTime;
            _timePassed = 0;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// timePassed lets a bar resume partway, and a new onFilled replaces any pending callback.
        /// </summary>
        public void StartFilling(float totalTime, float timePassed = 0, Action onFilled = null)
        {
            _fillingTime = totalTime;
            _timePassed = timePassed;
            gameObject.SetActive(true);
            _onFilledAction = onFilled;
        }

        private void Update()
        {
            if (!Image.enabled || Paused || ManualMode)
            {
                return;
            }

            _timePassed += Time.deltaTime;
            // When the time runs out, a repeating bar restarts from 0, and any other bar
            // deactivates pinned at full. The callback runs once and is then cleared, so a
            // repeating bar fires it only on its first cycle.
            if (_timePassed >= _fillingTime)
            {
                if (RepeatFilling)
                {
                    _timePassed = 0;
                }
                else
                {
                    gameObject.SetActive(false);
                    _timePassed = _fillingTime;
                }

                _onFilledAction?.Invoke();
                _onFilledAction = null;
            }

            // Fill is the elapsed fraction: 1.5 s of 3 s gives 0.5.
            Image.fillAmount = _timePassed / _fillingTime;
        }
    }
}
