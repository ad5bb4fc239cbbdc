/*
 * Plays a list of cartoons frame by frame and then leaves the scene. Start advances to the first
 * cartoon, and ShowNextCartoon spawns that cartoon's animation prefab and starts ShowNextFrame.
 * ShowNextFrame shows each frame's translated text, animator trigger and bubbles, waits
 * SingleFrameTime, and starts itself again. When a cartoon's frames run out, control goes back to
 * ShowNextCartoon, and after the last cartoon SkipAll picks where to go.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CCartoonScene : MonoBehaviour
    {
        public enum BubbleType
        {
            DEFAULT_LEFT,
            DEFAULT_RIGHT,
            EXCLAMATION_LEFT,
            EXCLAMATION_RIGHT,
            QUESTION_LEFT,
            QUESTION_RIGHT
        }

        /// <summary>
        /// Maps each BubbleType to the prefab created for it; CreateBubbles indexes it directly by
        /// a bubble's type.
        /// </summary>
        public BubbleTypeToPrefabDictionary BubbleDict = new BubbleTypeToPrefabDictionary();

        public List<CartoonSO> Cartoons;
        public string MusicClip;
        public Transform CartoonTransform;
        public Text Text;

        public float SingleFrameTime = 10f;
        public float HideTime = 0.25f;

        /// <summary>
        /// Starts at -1 so the first ShowNextCartoon call moves it to 0.
        /// </summary>
        private int _currentCartoonIndex = -1;
        private int _currentFrameIndex;

        private float _timer;

        private readonly List<GameObject> _bubbles = new List<GameObject>();

        private bool _isNextSceneActive;

        private GameController _gameController;
        private CSoundManager _soundManager;
        private TextReplaceController _textReplaceController;
        private CSceneManager _sceneManager;
        private Animator _cartoonAnimation;

        /// <summary>
        /// In the AllCartoons scene, this returns to the main menu with the extras panel set to
        /// open on load; in any other scene it moves on to the scene manager's after-cartoon scene.
        /// </summary>
        public void SkipAll()
        {
            if (_sceneManager.ActiveScene.name == "AllCartoons")
            {
                CMainMenuScene.OpenExtrasOnLoad = true;
                _sceneManager.MoveToScene("MainMenuScene", true);
            }
            else
            {
                _sceneManager.MoveToScene(_sceneManager.GetAfterCartoonScene(), false);
            }
        }

        public void Skip()
        {
            // Stopping coroutines first cancels the pending wait, so the next frame shows at once
            // and its own timer starts over.
            StopAllCoroutines();
            StartCoroutine(ShowNextFrame());
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SkipAll();
            }
        }

        private void Awake()
        {
            _gameController = GameController.Instance;
            _soundManager = _gameController.GetSoundManager();
            _textReplaceController = _gameController.GetTextReplaceController();
            _sceneManager = _gameController.GetSceneManager();
            _soundManager.StartMusicClip(MusicClip);
        }

        private void Start()
        {
            _gameController.Profile.SetFlag(_sceneManager.GetActiveSceneName());
            ShowNextCartoon();
        }

        private IEnumerator ShowNextFrame()
        {
            ClearBubbles();
            CartoonSO cartoon = Cartoons[_currentCartoonIndex];
            if (cartoon.Frames.Count <= _currentFrameIndex)
            {
                ShowNextCartoon();
                yield break;
            }

            CartoonFrame frame = cartoon.Frames[_currentFrameIndex];
            if (!string.IsNullOrEmpty(frame.AnimatorTrigger))
            {
                _cartoonAnimation.SetTrigger(frame.AnimatorTrigger);
            }

            // Incremented before the wait, so Skip or the next run of this coroutine picks up the
            // following frame.
            _currentFrameIndex++;
            Text.text = _textReplaceController.GetTextByKey(frame.TranslationKey);

            CreateBubbles(frame);

            yield return new WaitForSeconds(SingleFrameTime);

            // Chains the next frame as a new coroutine rather than a loop; StopAllCoroutines in
            // Skip or ShowNextCartoon ends the chain.
            StartCoroutine(ShowNextFrame());
        }

        private void ShowNextCartoon()
        {
            _currentCartoonIndex++;
            if (_currentCartoonIndex >= Cartoons.Count)
            {
                SkipAll();
            }
            else
            {
                if (_cartoonAnimation != null)
                {
                    // Removes the previous cartoon's animation object before its replacement is
                    // created.
                    Destroy(_cartoonAnimation.gameObject);
                }

                CartoonSO cartoon = Cartoons[_currentCartoonIndex];
                _currentFrameIndex = 0;
                _cartoonAnimation = Instantiate(cartoon.AnimationPrefab, CartoonTransform).GetComponent<Animator>();
                // Stops any running frame chain so only the new cartoon's chain runs.
                StopAllCoroutines();
                StartCoroutine(ShowNextFrame());
            }
        }

        private void CreateBubbles(CartoonFrame frameData)
        {
            if (frameData.Bubbles.Count == 0)
            {
                return;
            }

            RectTransform rect = CartoonTransform.GetComponent<RectTransform>();
            foreach (var bubbleData in frameData.Bubbles)
            {
                GameObject bubble = Instantiate(BubbleDict[bubbleData.Type], CartoonTransform);
                // BubblePos is a fraction of the cartoon area's size: in an 800 by 600 rect,
                // (0.25, -0.5) places the bubble at (200, -300).
                bubble.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                    bubbleData.BubblePos.x * rect.rect.width,
                    bubbleData.BubblePos.y * rect.rect.height
                );

                _bubbles.Add(bubble);
            }
        }

        private void ClearBubbles()
        {
            _bubbles.ForEach(Destroy);
            _bubbles.Clear();
        }
    }
}
