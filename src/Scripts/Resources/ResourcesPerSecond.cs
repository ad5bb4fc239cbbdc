/*
 * Generates resources on a timer. While it is active and not exhausted, each Update advances the
 * timer. Every Period seconds it adds ResCount of the sprite's resource at this position,
 * optionally records award progress, and shows the fill on a child progress bar. When IsLimited is
 * set, each payout subtracts from a remaining budget; at zero or below the source exhausts, fires
 * OnResExhausted and hides the bar for good. The remaining budget is also reported in hover bubble
 * info.
 */
using UnityEngine;
using UnityEngine.Events;
namespace game
{
    public class ResourcesPerSecond : MonoBehaviour
    {
        public bool IsResGenerationActive
        {   
            get => _resGenerationActive;
            set => _resGenerationActive = value;
        }
        public float Period;
        public Sprite ResSprite;
        public int ResCount;
        public int ResLimit = 100;
        public bool ActiveOnStart;
        public AwardCollectableType AwardCollectableType;

        public bool IsLimited;
        public UnityEvent OnResExhausted;

        public Interactable.InteractableObject BubbleInfoOwner;

        private CLevelController _levelController;
        private CProgressBar _progressBar;

        private float _timePassed;
        private bool _isExhausted;
        /// <summary>
        /// Remaining budget, set from ResLimit in Start; it decreases only when IsLimited is set.
        /// </summary>
        private int _currentResLimit;
        private bool _resGenerationActive;

        #region UnityEvents
        
        private void Start()
        {
            _currentResLimit = ResLimit;
            _levelController = CLevelController.Instance;
            // Includes inactive children, since this component switches the bar on and off itself.
            _progressBar = GetComponentInChildren<CProgressBar>(true);
            if (BubbleInfoOwner != null)
            {
                // Registered so the owner's bubble can show this source's remaining amount.
                BubbleInfoOwner.CollectBubbleInfoDelegates.Add(AddBubbleInfo);
            }

            if (ActiveOnStart) IsResGenerationActive = true;
        }

        private void AddBubbleInfo(BubbleInfo info)
        {
            info.IncomeRes = new ResourceList
            {
                {ResSprite, _currentResLimit}
            };
        }
        private void Update()
        {
            // Bar visibility follows the same condition that gates generation and is set every
            // frame.
            bool barWouldBeActive = !_isExhausted && IsResGenerationActive;
            _progressBar.gameObject.SetActive(barWouldBeActive);
            if (!barWouldBeActive) return;
            
            _timePassed += Time.deltaTime;
            if (_timePassed >= Period)
            {
                _levelController.AddResources(new ResourceList {{ResSprite, ResCount}}, transform.position);
                if (AwardCollectableType != AwardCollectableType.NONE)
                {
                    GameController.Instance.GetAwardsController().AddAwardCollectableProgress(AwardCollectableType, ResCount);
                }
                // Set to zero rather than reduced by Period, so time past Period within the frame
                // is dropped.
                _timePassed = 0;

                if (IsLimited)
                {
                    // Example: ResLimit 12 and ResCount 5 leave 7, then 2, then -3; the third
                    // payout exhausts the source after 15 have been given.
                    _currentResLimit -= ResCount;
                    if (_currentResLimit <= 0)
                    {
                        Exhaust();
                    }
                }
            }

            // Fraction of the current period that has elapsed, 0 right after a payout.
            _progressBar.FillPercentAmount(_timePassed / Period);
        }
        private void Exhaust()
        {
            _isExhausted = true;
            OnResExhausted.Invoke();
            _progressBar.gameObject.SetActive(false);
        }
        private void OnEnable()
        {
            if (_isExhausted) return;
            // OnEnable can run before Start, so the bar may not have been looked up yet.
            if (_progressBar == null)
            {
                _progressBar = GetComponentInChildren<CProgressBar>(true);
            }

            // Shown on enable even when generation is off; in that case the next Update hides it
            // again.
            _progressBar.gameObject.SetActive(true);
        }

        private void OnDisable()
        {
            if (_isExhausted) return;
            _progressBar.gameObject.SetActive(false);
        }

        #endregion
    }
}
