/*
 * Shows one random background image and fills a progress bar at a rate taken from the scene
 * manager's load progress, then activates the loaded scene once the bar is full.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CLoadingScene : MonoBehaviour
    {
        public Image ProgressBar;
        public GameObject ImageHolder;

        private GameController _gameController;
        private CSceneManager _sceneManager;

        private float _amountSpeed = 1f;

        private void Awake()
        {
            _gameController = GameController.Instance;
            _sceneManager = _gameController.GetSceneManager();
        }

        private void Start()
        {
            // Reset to 1 so Time.time and Time.deltaTime advance even if an earlier scene left
            // time paused.
            Time.timeScale = 1f;
            ImageHolder.transform.GetChild(UnityEngine.Random.Range(0, ImageHolder.transform.childCount)).gameObject.SetActive(true);
            StartCoroutine(Load());
        }

        private IEnumerator Load()
        {
            _sceneManager.StartLoading();

            // Backdated by 0.2 s so the first division never uses a near-zero elapsed time.
            float startTime = Time.time - 0.2f;
            ProgressBar.fillAmount = 0f;
            while (ProgressBar.fillAmount < 1f)
            {
                yield return null;
                // The rate is progress over elapsed time: progress 0.9 after 0.5 s gives 1.8 per
                // second, about 0.03 per frame at 60 fps.
                _amountSpeed = _sceneManager.GetLoadProgress() / (Time.time - startTime);
                ProgressBar.fillAmount += _amountSpeed * Time.deltaTime;
            }
            ProgressBar.fillAmount = 1f;


            _sceneManager.ActivateScene();
        }
    }
}
