/*
 * Shows each logo found in streaming assets in turn, fading it in and out, then moves to the main
 * menu after the last one. Start loads the sprites. NextLogo destroys the previous sprite and
 * starts the next. Update drives the fade, skips to the next logo on any key, and advances when a
 * logo's time runs out.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace game
{
    public class CLogoScene : MonoBehaviour
    {
        public float timeToHide = 1f;

        public Image mainImage;

        private readonly List<Sprite> _sprites = new List<Sprite>();
        private int _currentIndex = -1;
        /// <summary>
        /// Display time per logo, not counting the two fades; Start sets each one to 2000.
        /// </summary>
        private readonly List<int> _times = new List<int>(); // ms
        private readonly List<bool> _skippables = new List<bool>();
        private readonly Color _fadeColor = new Color(1f, 1f, 1f, 0f);

        private float _middleTime;
        private float _currentTime;
        private bool _currentSkippable;

        private GameController _gc;
        private CScreenResolutionController _resolutionController;

        // Start is called before the first frame update
        void Start()
        {
            _gc = GameController.Instance;
            _resolutionController = _gc.GetScreenResolutionController();
            var paths = _gc.GetLogosPaths();
            foreach (var path in paths)
            {
                var logoPath = Application.streamingAssetsPath + "/" + path;
                if (File.Exists(logoPath))
                {
                    _sprites.Add(CommonIncludes.LoadNewSprite(logoPath));
                    _times.Add(2000);
                    _skippables.Add(true);
                }
            }

            NextLogo();
            // Delays the first logo: with 2000 and timeToHide 1, the time is 4.5 against a middle
            // of 2, so alpha starts at -0.5 and reaches zero after half a second.
            _currentTime += 0.5f;
        }

        private void NextLogo()
        {
            if (_currentIndex >= 0 && _currentIndex < _sprites.Count)
            {
                Destroy(_sprites[_currentIndex]);
            }
            _currentIndex++;
            if(_currentIndex >= _sprites.Count)
            {
                return;
            }
            StartLogo(_currentIndex);
        }

        private void StartLogo(int index)
        {
            mainImage.color = _fadeColor;
            mainImage.sprite = _sprites[index];
            _currentSkippable = _skippables[index];
            // Total time is the display time plus one fade in and one fade out; 2000 with
            // timeToHide 1 gives 4 s and a middle of 2.
            _currentTime = _times[index] / 1000f + 2f * timeToHide;
            _middleTime = _currentTime / 2f;
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.anyKeyDown && _currentSkippable)
            {
                NextLogo();
            }
            _currentTime -= Time.deltaTime;
            var color = _fadeColor;
            // Alpha rises while the time is above the middle and falls below it: with 4 and 2,
            // both 3.5 remaining and 0.5 remaining give 0.5.
            color.a = (_currentTime > _middleTime ? (_middleTime * 2f - _currentTime) : _currentTime) / timeToHide;
            mainImage.color = color;
            if (_currentTime < 0f)
            {
                NextLogo();
            }
            // Checked every frame once past the last logo, because MoveToNextScene only moves
            // after the resolution controller's window height coroutine has finished.
            if(_currentIndex >= _sprites.Count)
            {
                MoveToNextScene();
            }
        }

        private void MoveToNextScene()
        {
            if (_resolutionController.IsCheckWindowHeightCoroutineFinished)
            {
                GameController.Instance.GetSceneManager().MoveToScene("MainMenuScene");
            }
        }
    }
}
