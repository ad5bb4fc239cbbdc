/*
 * Runs the card matching game. Start builds a grid of cards, picks the images in play, deals them
 * out, previews every face and then hides them. Each click goes through ClickOn, which takes
 * clicks in pairs, scores a pair at once and starts PairAnimate. After the flip, PairAnimate
 * either turns both cards back or flies them to FinPosition. The countdown in Update only sets a
 * flag, and when every pair is found the result panel receives the score and the total play time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace CardGame
{
	/// <summary>
	/// Start removes each picked image from PossibleImages, so that list needs at least
	/// ImagesInGameCount entries. DeskSize.x times DeskSize.y must be even.
	/// </summary>
	[Serializable]
	public class CardSettings
	{
		public List<Sprite> PossibleImages;
		public Vector2 DeskSize;
		public int LevelTimer;
		public int ImagesInGameCount = 3;
		public float CellSize = 125f;
		public int SimpleScorePoint = 3000;
		public float InitialShowTime = 2f;
	}

	public class CardGameController : MonoBehaviour
	{
		public CardSettings Settings;
        public Transform CardsLayout;
        public Transform FinPosition;
        public Card CardPrefab;
        public Image TimerImage;
        public float CardFlySpeed = 1f;
        public GameObject Fireworks;
        public MinigameResult MinigameResultsPanel;

        [Header("MUSIC")]
        public string MusicClipName = "random";

        // public level vars
        public UnityEngine.Events.UnityEvent OnLevelStart = new UnityEngine.Events.UnityEvent();

        private readonly List<Sprite> _cardTypes = new List<Sprite>();
        private List<int> _cardCounts = new List<int>();
        /// <summary>
        /// Points for the next match: each match in a row adds _deltaScorePoints more, and a miss
        /// resets it to _deltaScorePoints.
        /// </summary>
        private int _lastScorePoints = 500;
        private int _deltaScorePoints = 500;
        private int _score;
        private float _levelTime = 100f;
        private float _currentTime;
        private readonly List<Card> _cards = new List<Card>();
        private Card _prevCard;
        private int _cardsLeft;
        private float _commonLevelTime;
        private bool _isLevelComplete;
        private bool _resetAllPoints;
        /// <summary>
        /// Assigned nowhere in this file.
        /// </summary>
        private bool _firstClick;

        #region Unity events

        void Start()
		{
			GameController.Instance.GetSoundManager().StartMusicClip(MusicClipName);
			
            _currentTime = _levelTime = Settings.LevelTimer;
            var cellSize = Settings.CellSize;
			var gridLayout = CardsLayout.GetComponent<GridLayoutGroup>();
            gridLayout.cellSize = new Vector2(cellSize, cellSize);
            gridLayout.constraintCount = (int)Settings.DeskSize.y;
                        
            // For example, a 4 by 3 desk gives 12 cards. Start stops here for an odd product,
            // before any card is created.
            int fullDeckSize = (int)(Settings.DeskSize.x * Settings.DeskSize.y);

            if (fullDeckSize % 2 != 0)
            {
                Debug.LogError("Full deck size should be even!");
                return;
            }

            for (int i = 0; i < fullDeckSize; i++)
            {
                _cards.Add(Instantiate(CardPrefab, CardsLayout));
            }
            
            int halfDeckSize = fullDeckSize / 2;
            UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
            for (int i = 0; i < Settings.ImagesInGameCount; i++)
            {
                int index = UnityEngine.Random.Range(0, Settings.PossibleImages.Count);
                _cardTypes.Add(Settings.PossibleImages[index]);
                Settings.PossibleImages.RemoveAt(index);
                // Pairs are spread as evenly as possible, and the first images take the remainder.
                // With 6 pairs and 4 images, the counts are 2, 2, 1, 1 pairs, stored as 4, 4, 2, 2
                // cards.
                int count = halfDeckSize / Settings.ImagesInGameCount + (i < halfDeckSize % Settings.ImagesInGameCount ? 1 : 0);
                _cardCounts.Add(count * 2);
            }
              
            InitCards(_cards);
            // Counts every child of the layout, so the layout must hold nothing but the cards
            // created above.
            _cardsLeft = CardsLayout.childCount;

            OnLevelStart.Invoke();
            StartCoroutine(LevelStartAnimation());
        }

        IEnumerator LevelStartAnimation()
        {
            _cards.ForEach(c => c.Show());
            yield return new WaitForSeconds(Settings.InitialShowTime);
            // Turning the grid layout off keeps it from repositioning cards when PairAnimate
            // reorders siblings and CardFly moves them.
            CardsLayout.GetComponent<GridLayoutGroup>().enabled = false;
            _cards.ForEach(c => c.Hide());
        }

		/// <summary>
		/// First shuffles the list in place by swapping each slot with a random slot at or after
		/// it. It then walks the shuffled list and deals each image until its count in _cardCounts
		/// is used up, moving on to the next image.
		/// </summary>
		void InitCards(List<Card> cards)
		{
            int count = cards.Count;
			for (int i = 0; i < count; i++)
            {
                int randomIndex = UnityEngine.Random.Range(i, count);
                var tmp = cards[randomIndex];
                cards[randomIndex] = cards[i];
                cards[i] = tmp;
            }

            for (int i = 0, j = 0; i < count; i++)
            {
                if (_cardCounts[j] <= 0)
                    j++;
                _cardCounts[j]--;
                cards[i].SetCard(this, _cardTypes[j]);
            }
	    }
        
        void Update()
        {
            // The countdown stops when the level is complete or has already run out, but the total
            // play time keeps counting.
            if (!_isLevelComplete && !_resetAllPoints)
            {
                _currentTime -= Time.deltaTime;
                TimerImage.fillAmount = _currentTime / _levelTime;
                if (_currentTime < 0) // timer ends
                {
                    // Running out only records the fact; ShowLevelResultPanel later replaces the
                    // score with SimpleScorePoint.
                    _resetAllPoints = true;
                }
            }
            _commonLevelTime += Time.deltaTime;
        }
        #endregion

        #region Gameplay functions
        public void ClickOn(Card card, float timeToOpen)
		{
            // A second click on the already-open first card is ignored.
            if (_prevCard == card)
                return;
            
            if (_prevCard == null)
			{
				_prevCard = card;
			}
			else
            {
                StartCoroutine(PairAnimate(_prevCard, card, timeToOpen));
                if (Card.IsSpriteEqual(_prevCard, card))
                {
                    // Scoring happens at once, before the flip finishes. Three matches in a row
                    // with the defaults give 500, 1000 and 1500 points; a miss in between brings
                    // the next match back to 500.
                    _cardsLeft -= 2;
                    _score += _lastScorePoints;
                    _lastScorePoints += _deltaScorePoints;
                }
                else
                {
                    _lastScorePoints = _deltaScorePoints;
                }

                if (_cardsLeft <= 0)
                {
                    // This waits time/2, so 2 s, before the panel appears.
                    StartCoroutine(ShowLevelResultPanel(4f));
                }

				// Clearing the first card here lets the next click start a new pair while this
				// pair is still animating.
				_prevCard = null;
			}
		}

        IEnumerator PairAnimate(Card firstCard, Card secondCard, float timeToOpen)
        {
            yield return new WaitForSeconds(timeToOpen);
            // Mismatched cards flip back and become clickable again through Hide.
            if (!Card.IsSpriteEqual(firstCard, secondCard)) // not equal
            {
                firstCard.Hide();
                secondCard.Hide();
                yield break;
            }
            // Moving both cards to the end of the sibling list draws them above the other cards
            // while they fly.
            firstCard.transform.SetAsLastSibling();
            secondCard.transform.SetAsLastSibling();
            StartCoroutine(CardFly(firstCard));
            StartCoroutine(CardFly(secondCard));
        }

        IEnumerator CardFly(Card card)
        {
            yield return MoveCurves.Parabola(card.transform, FinPosition.position, CardFlySpeed);
            // After the flight the card can no longer be clicked and its face is hidden.
            card.Off();
        }

        IEnumerator ShowLevelResultPanel(float time)
        {
            _isLevelComplete = true;
            if (_resetAllPoints)
            {
                // If the timer ran out before the last pair, the final score is the fixed
                // SimpleScorePoint rather than the points earned.
                _score = Settings.SimpleScorePoint;
            }
            Fireworks.SetActive(true);
            if (time > 0f)
            {
                yield return new WaitForSeconds(time / 2f);
            }
            // The card game reports a medal of 3 and leaves Win at its default of true.
            var data = new MinigameGameData()
            {
                Score = _score,
                LevelTime = _commonLevelTime,
                Medal = 3,
                Type = MINIGAME_TYPE.MG_CARDS
            };
            MinigameResultsPanel.Show(data);
        }
        #endregion
	}
}
