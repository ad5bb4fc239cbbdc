/*
 * Drives one memory card: it keeps the card's face sprite, reports clicks to the controller and
 * animates the flip between closed and open in each frame. SetCard must run before any click or
 * Update, because it finds the face Image and resets the rotation and flip state. After that,
 * Show, Hide and Off only change the flags that Update and OnMouseUp read.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CardGame
{
    public class Card : MonoBehaviour
    {
        private static readonly Quaternion Open = Quaternion.Euler(0, 180, 0);
        private static readonly Quaternion Close = Quaternion.Euler(0, 0, 0);
        
        [SerializeField] private Sprite _openFront;
        [SerializeField] private Sprite _closeFront;
        
        public float RotationSpeed;
        public UnityEngine.Events.UnityEvent ClickEffect;

        private bool _clickEnable;
        private Sprite _cardSprite;
        private float _currentAngleT;
        private bool _isOpen;
        private Image _cardImage;
        private CardGameController _controller;

        /// <summary>
        /// Two cards match when SetCard gave them the same sprite reference.
        /// </summary>
        public static bool IsSpriteEqual(Card a, Card b)
        {
            return a._cardSprite == b._cardSprite;
        }

        public void SetCard(CardGameController controller, Sprite sprite)
        {
            _controller = controller;
            _cardSprite = sprite;
			// The face Image lives on a child named "Photo"; if that child is missing, the lookup
			// fails here.
			_cardImage = transform.Find("Photo").GetComponent<Image>();
			_cardImage.sprite = _cardSprite;
            transform.rotation = Close;
            _currentAngleT = 0f;
            _cardImage.enabled = false;
            _clickEnable = true;
		}

		public void OnMouseUp()
        {
			if (!_clickEnable)
                return;
            ClickEffect.Invoke();
            _clickEnable = false;
            // Update moves the flip parameter from 0 to 1 at RotationSpeed per second, so opening
            // takes 1/RotationSpeed seconds. With RotationSpeed 2, the controller waits 0.5 s
            // before judging the pair.
            float timeToOpen = 1 / RotationSpeed;
			_controller.ClickOn(this, timeToOpen);
			_isOpen = true;
		}

        void Update()
        {
            // Stop once the flip parameter has reached the end that matches the current open or
            // closed state.
            if (_isOpen && _currentAngleT >= 1f || !_isOpen && _currentAngleT <= 0f)
                return;
            _currentAngleT += Time.deltaTime * RotationSpeed * (_isOpen ? 1 : -1);
            _currentAngleT = Mathf.Max(0f, Mathf.Min(1f, _currentAngleT));
            transform.rotation = Quaternion.Lerp(Close, Open, _currentAngleT);
            // The face shows only past the halfway point, once the card has turned more than 90
            // degrees toward Open.
            _cardImage.enabled = _currentAngleT > 0.5f;
        }

        public void Hide()
        {
            _isOpen = false;
            _clickEnable = true;
        }

        /// <summary>
        /// Opens the card but keeps clicks disabled; the controller uses this for the preview at
        /// level start.
        /// </summary>
        public void Show()
		{
			_clickEnable = false;
			_isOpen = true;
		}

        public void Off()
        {
            _clickEnable = false;
            _cardImage.enabled = false;
        }
    }
}
