/*
 * Runs the bonus screen. Awake groups the child BonusItems into chests by BonusGroup and fills the
 * score progress bar. If the profile has a pending bonus, it opens the selection panel for the
 * chest at the current BonusLevel. Confirming a choice activates the bonus, refreshes the bar and
 * plays an effect, and if another bonus is still pending the panel opens again, so several pending
 * bonuses are claimed one after another. The scene also saves screenshots with the UI hidden and
 * shows a timed message about the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CardGame;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class BonusScene : MonoBehaviour, ICheat
    {
        public BonusSelectPanel BonusSelectPanel;

        public GameObject BonusActivationEffect = null;
        public GameObject BonusHint = null; // simple panel that displays bonus's name and description
        public Image ProgressBar; // ScorePoints counter to reach next bonus
        public Text ProgressBatText; // ScorePoints counter to reach next bonus
        public Text ScreenshotText; // Error label that shows if screenshot failed
        public Button ScreenshotButton; // Make screenshot on click
        public Button BackButton;
        public GameObject ProgressBarGameObject;

        /// <summary>
        /// Keyed by BonusGroup minus one, so the key matches the profile's BonusLevel.
        /// </summary>
        private readonly Dictionary<int, List<BonusItem>> _bonusGroups = new Dictionary<int, List<BonusItem>>();
        private AudioSource _audioSource;
        /// <summary>
        /// Kept so that a new screenshot can stop the message still fading from the last one.
        /// </summary>
        private Coroutine _messageCoroutine;

        public void ShowHint(BonusItem forItem, Vector3 hintPos)
        {
            BonusHint.transform.position = hintPos;
            BonusHint.GetComponentInChildren<Text>(true).text = GameController.Instance.GetTextReplaceController()
                .GetTextByKey(forItem.DescriptionKey);

            BonusHint.SetActive(true);
        }

        public void HideHint()
        {
            BonusHint.SetActive(false);
        }

        public void MakeScreenshot()
        {
            StartCoroutine(MakeScreenshotCoroutine());
        }
        #region Awake
        private void Awake()
        {
            _audioSource = GetComponent<AudioSource>();

            // The panel reports a confirmed choice through this delegate.
            BonusSelectPanel.OnSelectionConfirmed += OnBonusSelected;
            InitBonusGroups();
            RefreshProgressBar();

            if (GameController.Instance.Profile.HasPendingBonus())
            {
                // A pending bonus needs a group for the current BonusLevel, or the dictionary
                // indexer throws.
                var currentChest = _bonusGroups[GameController.Instance.Profile.BonusLevel];
                BonusSelectPanel.Open(currentChest);
            }
        }

        private void RefreshProgressBar()
        {
            var profile = GameController.Instance.Profile;
            var scorePoints = GameController.Instance.GetProfileManager().ScorePointsLevels;

            // Past the last threshold the bar shows full with the "maximum_reached" text.
            if (profile.BonusLevel >= scorePoints.Count)
            {
                ProgressBar.fillAmount = 1;
                ProgressBatText.text = GameController.Instance.GetTextReplaceController().GetTextByKey("maximum_reached");
                return;
            }

            var totalNeeded = scorePoints[profile.BonusLevel];
            // For example, a TotalScore of 150 with 300 needed gives a fill of 0.5 and the text
            // "150/300".
            ProgressBar.fillAmount = (float) profile.TotalScore / totalNeeded;
            ProgressBatText.text = $"{profile.TotalScore}/{totalNeeded}";
        }

        private void OnBonusSelected(BonusItem bonusItem)
        {
            // Activation happens first so that RefreshProgressBar and the pending check read the
            // updated profile.
            GameController.Instance.Profile.ActivateBonus(bonusItem.Type);
            RefreshProgressBar();

            StartCoroutine(ActivateBonusCoroutine(bonusItem));
        }

        private IEnumerator ActivateBonusCoroutine(BonusItem bonusItem)
        {
            BonusActivationEffect.transform.position = bonusItem.transform.position;
            BonusActivationEffect.SetActive(true);
            // The item is activated even though BonusItem.Awake may have hidden it for being
            // inactive at load.
            bonusItem.gameObject.SetActive(true);

            Image itemImage = bonusItem.transform.Find("image").GetComponent<Image>();
            _audioSource.Play();

            // Alpha goes from 0 to 1, so the new bonus fades in over the effect.
            yield return CommonIncludes.UniversalTimeLerp(0, 1, 2, v => itemImage.color = new Color(1, 1, 1, v)); //Display Bonus for 2 sec

            BonusActivationEffect.SetActive(false);

            // This check reopens the panel for the next chest, which gives the chain of
            // selections.
            if (GameController.Instance.Profile.HasPendingBonus())
            {
                var currentChest = _bonusGroups[GameController.Instance.Profile.BonusLevel];
                BonusSelectPanel.Open(currentChest);
            }
        }

        private IEnumerator MakeScreenshotCoroutine()
        {
            // The controls and the old message are hidden so that they do not appear in the
            // capture.
            ScreenshotButton.gameObject.SetActive(false);
            BackButton.gameObject.SetActive(false);
            ProgressBarGameObject.SetActive(false);
            ScreenshotText.gameObject.SetActive(false);

            if (_messageCoroutine != null)
                StopCoroutine(_messageCoroutine); // Cancel current message

            // One frame passes so that the hidden UI is gone from the rendered frame before
            // capture.
            yield return null; //Wait till canvas is disabled

            try
            {
                string filename = $"NewYankee_Screenshot{DateTime.Now:__dd_MM_yy__HH_mm_ss}.png";
                var path = Path.Combine(GameController.Instance.ImagesSavePath, filename);

                var screenshot = ScreenCapture.CaptureScreenshotAsTexture();
                // An existing file with the same name is not overwritten, but the success message
                // is still shown.
                if (!File.Exists(path))
                    File.WriteAllBytes(path, screenshot.EncodeToPNG());
                // The captured texture is destroyed right after encoding so that it does not stay
                // in memory.
                Destroy(screenshot);

                string message = GameController.Instance.GetTextReplaceController()
                    .GetTextWithParameter("saveScreenshot", path);
                _messageCoroutine = StartCoroutine(MessageCoroutine(message));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                string errorMessage =
                    GameController.Instance.GetTextReplaceController().GetTextByKey("ErrorScreenshotMessage");
                _messageCoroutine = StartCoroutine(MessageCoroutine(errorMessage));
            }

            yield return null; // Wait till screenshot is taken
            // ScreenshotText is not restored here, because MessageCoroutine shows and hides it.
            ScreenshotButton.gameObject.SetActive(true);
            BackButton.gameObject.SetActive(true);
            ProgressBarGameObject.SetActive(true);
        }

        /// <summary>
        /// Shows the text, fades its alpha in, holds it for 5 scaled seconds, fades it out and then
        /// hides it.
        /// </summary>
        private IEnumerator MessageCoroutine(string text)
        {
            ScreenshotText.text = text;

            ScreenshotText.gameObject.SetActive(true);

            yield return CommonIncludes.UniversalTimeLerp(0, 1, 1, alpha =>
            {
                var color = ScreenshotText.color;
                color.a = alpha;
                ScreenshotText.color = color;
            });

            yield return new WaitForSeconds(5);

            yield return CommonIncludes.UniversalTimeLerp(1, 0, 1, alpha =>
            {
                var color = ScreenshotText.color;
                color.a = alpha;
                ScreenshotText.color = color;
            });

            ScreenshotText.gameObject.SetActive(false);
        }

        private void InitBonusGroups() // Fill chests with bonuses
        {
            // The true argument also collects inactive items, so a hidden item still sits in its
            // chest.
            foreach (var item in GetComponentsInChildren<BonusItem>(true))
            {
                // For example, items with BonusGroup 1 go under key 0, which is the chest opened
                // at BonusLevel 0.
                int chestNum = item.BonusGroup - 1;

                if (!_bonusGroups.ContainsKey(chestNum))
                    _bonusGroups[chestNum] = new List<BonusItem>();

                _bonusGroups[chestNum].Add(item);
            }
        }
        #endregion
        /// <summary>
        /// Stores stats for level 0 with a very high best score and reloads the scene so that Awake
        /// runs again with the new profile data.
        /// </summary>
        public void NumPadEnterCheat()
        {
            LevelStatistics stats = new LevelStatistics(0)
            {
                BestScore = 10000000
            };
            GameController.Instance.Profile.SetLevelStats(stats.LevelNumber, stats);
            GameController.Instance.GetSceneManager().ReloadCurrentScene();
        }
    }
}
