/*
 * Runs the potion crafting minigame. Each stage has a recipe of ingredient sprites; ingredients
 * fall from the top of the screen, and a clicked one flies to the pot. There it must continue the
 * recipe in order, or the stage's progress resets. GameCycleCoroutine waits for the intro dialog
 * and a one-time help panel, then plays the stages in turn until all are crafted or the shared
 * game time runs out, and shows the results. Init must run first, because it creates each stage's
 * RuntimeData, which StageCompleted and the UI read.
 */
using System;
using game;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CardGame;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Minigames.PotionCraft.Scripts
{
    public class PotionCraftController : MonoBehaviour
    {
        /// <summary>
        /// Inspector data for one stage plus the RuntimeData that Init fills in. StageCompleted is
        /// true only when the collected sprites equal the whole recipe in the same order.
        /// </summary>
        [Serializable]
        private class PotionCraftStage
        {
            public List<Sprite> IngredientsPool;
            public int RecipeLength;
            public PotionCraftStageRuntimeData RuntimeData { get; set; }
            public bool StageCompleted => RuntimeData.PotionRecipeSprites.SequenceEqual(RuntimeData.CollectedIngredients);
            public float IngredientsFallSpeed;
            public float IngredientsPerSec = 2f;
        }

        [Serializable]
        private class PotionCraftGameSettings
        {
            [SerializeField] public int GameDuration;
            [SerializeField] public List<Sprite> PotionsPool;
            [SerializeField] public List<PotionCraftStage> Stages;
            [SerializeField] public float IngredientsScale = 1f;
            [SerializeField] public int PointsPerStage = 1000;
            /// <summary>
            /// Potion slot tints: inactive for stages not yet reached, active for the current
            /// stage, crafted for finished ones.
            /// </summary>
            [SerializeField] public Color PotionColorInactive = new Color(0.1f, 0.1f, 0.1f, 1f);
            [SerializeField] public Color PotionColorActive = new Color(0.5f, 0.5f, 0.5f, 1f);
            [SerializeField] public Color PotionColorCrafted = new Color(1f, 1f, 1f, 1f);
        }

        private class PotionCraftStageRuntimeData
        {
            public List<Sprite> CollectedIngredients = new List<Sprite>();
            public Sprite PotionSprite;
            public List<Sprite> PotionRecipeSprites;
        }

        /// <summary>
        /// Profile flag key; once it is set, the help panel no longer opens by itself.
        /// </summary>
        private const string FirstTimeTutorialFlag = "potioncraft-firsttime-tutorial";

        [SerializeField]
        private PotionCraftGameSettings _settings;

        [Header("MUSIC")]
        public string MusicClipName = "random";
        public AudioClip IngredientSfx;
        public AudioClip PotionSuccessSfx;
        public AudioClip PotionFailureSfx;

        [SerializeField]
        private List<Image> _recipeUImages;

        [SerializeField]
        private List<Image> _potionsUImages;

        [SerializeField]
        private Transform _potTransform;

        [SerializeField]
        private Transform _ingredientsTransform;

        [SerializeField]
        private Image _completedPotionImage;

        [SerializeField]
        private MinigameResult _resultPanel;

        [SerializeField]
        private AudioSource _musicAudioSource;

        [SerializeField]
        private Image _timerImage;

        [SerializeField]
        private ParticleSystem _potSuccessParticles;

        [SerializeField]
        private ParticleSystem _potFailParticles;

        [SerializeField]
        private ParticleSystem _potionSuccessParticles;

        [SerializeField]
        private InGameDialog _inGameDialog;

        [SerializeField]
        private Panel _helpPanel;

        /// <summary>
        /// Ingredients that are still falling and clickable; a clicked one leaves this list before
        /// it flies to the pot.
        /// </summary>
        private readonly List<SpriteRenderer> _fallingIngredients = new List<SpriteRenderer>();
        private GameController _gc;
        private float _ingredientFlyToPotTime = 0.5f;
        /// <summary>
        /// Total play time across all stages. It advances only inside the stage loop, so the waits
        /// before play and the end-of-stage animations don't use up GameDuration.
        /// </summary>
        private float _passedGameTime;
        private PotionCraftStage CurrentStage => _settings.Stages[_currentStageIndex];
        private Vector3 _dropZoneLeftMostPoint;
        private Vector3 _dropZoneRightMostPoint;
        private float _screenBottomY;

        private int _currentStageIndex;
        private Camera _cam;

        private void Awake()
        {
            _gc = GameController.Instance;
        }

        private void Start()
        {
            Init();
            StartCoroutine(GameCycleCoroutine());
        }

        private IEnumerator GameCycleCoroutine()
        {
            _inGameDialog.StartInGameDialog();
            // A time scale of zero means play hasn't started yet; the coroutine checks again every
            // frame.
            while (Time.timeScale.Equals(0f)) // wait until press play
                yield return null;
            if (!_gc.Profile.HasFlag(FirstTimeTutorialFlag))
            {
                _gc.Profile.SetFlag(FirstTimeTutorialFlag);
                _helpPanel.Open();
                while (_helpPanel.IsCurrent)
                    yield return null;
            }
            var stages = _settings.Stages;
            // Each stage returns either after StageCompletedCoroutine has advanced
            // _currentStageIndex or when time runs out, and either case is checked again here.
            while (_currentStageIndex < stages.Count && _passedGameTime < _settings.GameDuration)
            {
                yield return PotionCraftStageCoroutine();
            }
            yield return FinishGameCoroutine();
        }

        private IEnumerator StageCompletedCoroutine()
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same and
            // indexing by i reaches every child.
            _fallingIngredients.Clear();
            for (int i = 0; i < _ingredientsTransform.childCount; i++)
            {
                Destroy(_ingredientsTransform.GetChild(i).gameObject);
            }
            _completedPotionImage.sprite = CurrentStage.RuntimeData.PotionSprite;
            var completedPotionImageTransform = _completedPotionImage.transform.parent.GetComponent<RectTransform>();
            // The pot and the stage's slot are converted to screen points and then into the local
            // space of the completed image's parent. That way the tween moves the UI image from
            // the pot to the slot.
            Vector3 potWorldPos = _cam.WorldToScreenPoint(_potTransform.position);
            Vector3 potionImageWorldPos = _cam.WorldToScreenPoint(_potionsUImages[_currentStageIndex].transform.position);
            Vector2 startPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(completedPotionImageTransform, potWorldPos, _cam, out startPos);
            Vector2 endPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(completedPotionImageTransform, potionImageWorldPos, _cam, out endPos);
            _gc.GetSoundManager().PlayOneShotSound(PotionSuccessSfx);
            _potionSuccessParticles.Play();
            yield return new WaitForSeconds(0.5f);

            _completedPotionImage.gameObject.SetActive(true);
            _completedPotionImage.rectTransform.anchoredPosition = startPos;
            var tween = DOTween.To(() => _completedPotionImage.rectTransform.anchoredPosition,
                x => _completedPotionImage.rectTransform.anchoredPosition = x,
                endPos,
                1f);
            // Wait until the one-second tween either ends or is killed.
            while (tween.IsActive() && tween.IsPlaying())
                yield return null;
            _completedPotionImage.gameObject.SetActive(false);
            _potionsUImages[_currentStageIndex].color = _settings.PotionColorCrafted;
            // Advancing the index here is what moves GameCycleCoroutine on to the next stage.
            _currentStageIndex++;
            yield return null;
        }

        private void Init()
        {
            _currentStageIndex = 0;
            _cam = Camera.main;

            // Ingredients spawn along the top edge of the view, inset by one world unit on each
            // side, and are removed once they fall one unit below the bottom edge.
            Vector3 xPadding = new Vector3(1f, 0f, 0f);
            _dropZoneLeftMostPoint = _cam.ViewportToWorldPoint(new Vector2(0f, 1f)) + xPadding;
            _dropZoneRightMostPoint = _cam.ViewportToWorldPoint(new Vector3(1f, 1f)) - xPadding;
            _screenBottomY = _cam.ViewportToWorldPoint(new Vector2(0f, 0f)).y - 1f;

            // One potion sprite per stage. RuntimeData is rebuilt on every Init, which drops any
            // ingredients collected before.
            var potionSprites = _settings.PotionsPool.SelectRandomDistinct(_settings.Stages.Count);
            for (int i = 0; i < _settings.Stages.Count; i++)
            {
                var stage = _settings.Stages[i];
                stage.RuntimeData = new PotionCraftStageRuntimeData()
                {
                    PotionSprite = potionSprites[i],
                    PotionRecipeSprites = stage.IngredientsPool.SelectRandomNonDistinct(stage.RecipeLength),
                };
            }
            SetPotionsUi();

            _gc.GetSoundManager().StartMusicClip(MusicClipName);
        }

        private void SetPotionsUi()
        {
            int lastStageIndex = _settings.Stages.Count - 1;
            for (int i = 0; i < _potionsUImages.Count; i++)
            {
                // Slots beyond the number of stages lose their sprite and their parent is hidden.
                _potionsUImages[i].sprite = i <= lastStageIndex ? _settings.Stages[i].RuntimeData.PotionSprite : null;
                _potionsUImages[i].color = _settings.PotionColorInactive;
                _potionsUImages[i].rectTransform.parent.gameObject.SetActive(i <= lastStageIndex);
            }
        }

        private void SetRecipeUi(List<Sprite> recipe)
        {
            int lastRecipeIndex = recipe.Count - 1;
            for (int i = 0; i < _recipeUImages.Count; i++)
            {
                // Recipe slots beyond the recipe length are hidden the same way, and every shown
                // slot returns to white, ungreyed.
                _recipeUImages[i].sprite = i <= lastRecipeIndex ? recipe[i] : null;
                _recipeUImages[i].color = Color.white;
                _recipeUImages[i].rectTransform.parent.gameObject.SetActive(i <= lastRecipeIndex);
            }
        }

        private IEnumerator ShowResults(bool win)
        {
            if (win)
                CommonIncludes.GetChildGameObject(gameObject, "fireworks").SetActive(true);
            yield return new WaitForSeconds(1.5f);
            // Counter1 is the number of crafted stages; the panel shows it, and the level
            // statistics keep its maximum.
            var data = new MinigameGameData()
            {
                Score = CalcScore(),
                LevelTime = _passedGameTime,
                Medal = CalcMedal(),
                Counter1 = _settings.Stages.Count(s => s.StageCompleted),
                Win = win,
                Type = MINIGAME_TYPE.MG_POTIONCRAFT
            };
            _resultPanel.Show(data);
        }

        private int CalcMedal()
        {
            int totalStages = _settings.Stages.Count;
            int passedStages = _settings.Stages.Count(s => s.StageCompleted);
            // All stages crafted gives 3. Fewer than three missing gives 2, so 3 of 5 crafted
            // earns 2 medals, and 2 of 5 earns 1.
            if (totalStages == passedStages)
            {
                return 3;
            }
            if (totalStages - passedStages < 3)
            {
                return 2;
            }
            return 1;
        }

        private int CalcScore()
        {
            // For example, 4 crafted stages at the default 1000 points give 4000.
            return _settings.Stages.Count(s => s.StageCompleted) * _settings.PointsPerStage;
        }

        private IEnumerator FinishGameCoroutine()
        {
            // Ingredients still on screen are only hidden; all of them are hidden, whether the
            // game ended on time or after the last stage.
            foreach (var ingredient in _fallingIngredients)
            {
                ingredient.gameObject.SetActive(false);
            }
            // This path always reports a win; the number of crafted stages decides the medal and
            // score.
            yield return ShowResults(true);
        }

        private IEnumerator PotionCraftStageCoroutine()
        {
            var recipe = CurrentStage.RuntimeData.PotionRecipeSprites;
            SetRecipeUi(recipe);
            _potionsUImages[_currentStageIndex].color = _settings.PotionColorActive;

            // With IngredientsPerSec 2, one ingredient spawns every 0.5 s. The countdown resets to
            // the full interval, so any time left past zero is dropped.
            float timeToNextIngredientBase = 1f / CurrentStage.IngredientsPerSec;
            float timeToNextIngredient = timeToNextIngredientBase;
            // One pass per frame: advance time, maybe spawn, handle a click, move, update the
            // timer.
            while (!CurrentStage.StageCompleted)
            {
                _passedGameTime += Time.deltaTime;
                timeToNextIngredient -= Time.deltaTime;
                if (timeToNextIngredient < 0f)
                {
                    timeToNextIngredient = timeToNextIngredientBase;
                    // spawn new ingredient at random position
                    var spGo = new GameObject();
                    spGo.transform.SetParent(_ingredientsTransform);
                    var ingredient = spGo.AddComponent<SpriteRenderer>();
                    ingredient.sprite = CurrentStage.IngredientsPool.SelectRandom();
                    // HandlePlayerInput finds ingredients only through a Physics2D raycast, so
                    // each spawned ingredient needs a 2D collider.
                    ingredient.AddPolygonCollider2D();
                    float ingrY = _dropZoneLeftMostPoint.y;
                    float ingrX = Random.Range(_dropZoneLeftMostPoint.x, _dropZoneRightMostPoint.x);
                    Vector3 ingrPos = new Vector3(ingrX, ingrY, 0f);
                    ingredient.transform.position = ingrPos;
                    ingredient.transform.localScale = Vector3.one * _settings.IngredientsScale;
                    _fallingIngredients.Add(ingredient);
                }
                if (Input.GetMouseButtonDown(0))
                {
                    HandlePlayerInput();
                }
                if (_fallingIngredients.Count > 0)
                    MoveIngredients(CurrentStage.IngredientsFallSpeed);
                // The bar empties as time passes: 30 s into a 60 s game fills it halfway.
                _timerImage.fillAmount = 1f - (_passedGameTime / _settings.GameDuration);
                // Running out ends the stage without StageCompletedCoroutine, so the index stays
                // put and the game cycle loop exits.
                if (_passedGameTime >= _settings.GameDuration)
                    yield break;
                yield return null;
            }
            yield return StageCompletedCoroutine();
        }

        private void MoveIngredients(float speed)
        {
            // Removals are gathered first, because removing from the list during the index loop
            // would skip entries.
            List<SpriteRenderer> toRemove = new List<SpriteRenderer>();
            for (int i = 0; i < _fallingIngredients.Count; i++)
            {
                _fallingIngredients[i].transform.Translate(Vector3.down * (speed * Time.deltaTime));
                if (_fallingIngredients[i].transform.position.y < _screenBottomY)
                {
                    toRemove.Add(_fallingIngredients[i]);
                }
            }
            if (toRemove.Count != 0)
            {
                foreach (var ingredient in toRemove)
                {
                    _fallingIngredients.Remove(ingredient);
                    Destroy(ingredient.gameObject);
                }
            }
        }

        private void HandlePlayerInput()
        {
            var worldPos = _cam.ScreenToWorldPoint(Input.mousePosition);
            
            // A raycast with a zero direction only hits colliders that overlap the clicked point.
            var hit = Physics2D.Raycast(new Vector2(worldPos.x, worldPos.y), Vector2.zero);
            if (hit.collider != null)
            {
                var ingredient = hit.collider.gameObject.GetComponent<SpriteRenderer>();
                // A click on anything that isn't a falling ingredient, including one already on
                // its way to the pot, does nothing.
                if (ingredient == null || !_fallingIngredients.Contains(ingredient))
                    return;
                // Taking it off the list stops MoveIngredients from moving it during the tween and
                // blocks a second click on it.
                _fallingIngredients.Remove(ingredient);
                ingredient.transform.DOMove(_potTransform.position, _ingredientFlyToPotTime).OnComplete(() =>
                {
                    OnIngredientCollected(ingredient);
                });
            }
        }

        private void OnIngredientCollected(SpriteRenderer ingredient)
        {
            var recipe = CurrentStage.RuntimeData.PotionRecipeSprites;
            var collectedIngredients = CurrentStage.RuntimeData.CollectedIngredients;
            collectedIngredients.Add(ingredient.sprite);
            Destroy(ingredient.gameObject);
            
            // The collected list must match the start of the recipe. With recipe A, B, C,
            // collecting A then C compares A, C against A, B and wipes all progress.
            if (!recipe.GetRange(0, collectedIngredients.Count).SequenceEqual(collectedIngredients))
            {
                CurrentStage.RuntimeData.CollectedIngredients.Clear();
                _recipeUImages.ForEach(image =>
                {
                    image.color = Color.white;
                });
                _potFailParticles.Play();
                _gc.GetSoundManager().PlayOneShotSound(PotionFailureSfx);
            }
            else
            {
                // Greys the recipe slot just matched; a second correct ingredient greys slot index
                // 1.
                _recipeUImages[collectedIngredients.Count - 1].color = Color.grey;
                _potSuccessParticles.Play();
                _gc.GetSoundManager().PlayOneShotSound(IngredientSfx);
            }
        }
    }
}
