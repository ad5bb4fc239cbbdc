/*
 * Shows the end-of-level results panel and records the run. It fills the texts, merges the run
 * into the saved per-level stats (last and best score, best time, medal, completion count) and
 * tracks repeated score improvements on the same level for an award. It then checks cross-level
 * awards, opens the panel, and counts the score up before stamping the medal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CLevelResult : MonoBehaviour
    {
        public Text TitleText;
        public Text TimeText;
        public Text ScoreText;
        public Text ResourcesText;
        public Text BuildingsText;
        public Transform MedalTransform;

        private LevelData _levelResultData;
        private TextReplaceController _textReplaceController;
        private GameController _gc;

        public void Show(LevelData data)
        {
            _gc = GameController.Instance;
            _textReplaceController = _gc.GetTextReplaceController();

            _levelResultData = data;
            TitleText.text = _textReplaceController.GetCurrentLevelNameText();

            // Minutes and two-digit seconds: a time of 125.7 becomes 125, then 125 / 60 = 2 and
            // 125 % 60 = 5, giving "2:05".
            TimeText.text = $"{(int)data.LevelTime / 60}:{(int)data.LevelTime % 60:00}";
            ScoreText.text = _textReplaceController.GetTextWithParameter("Total", data.Score);
            ResourcesText.text = data.ResourcesCollected.ToString();
            BuildingsText.text = data.BuildingsBuild.ToString();

            // On easy the time text and the sibling just before it are hidden, so the time text
            // must not be its parent's first child.
            if (_gc.Profile.Difficulty == DIFFICULTY_NAMES.EASY)
            {
                TimeText.enabled = false;
                var timeObjIndex = TimeText.transform.GetSiblingIndex();
                TimeText.transform.parent.GetChild(timeObjIndex - 1).gameObject.SetActive(false);
            }

            int thisLevelNum = _gc.CurrentLevelNumber;

            var stats = _gc.Profile.GetLevelStats(thisLevelNum);
            // The medal is raised to at least 1, so a finished level always stores and stamps at
            // least the first medal; a data.Medal of 0 becomes 1.
            var medalNum = Math.Max(data.Medal, 1);

            stats.LastScore = data.Score;
            if (stats.BestScore < data.Score)
            {
                stats.BestScore = data.Score;
            }

            stats.LastCompleteTime = data.LevelTime;
            // A best time of 0 means none is recorded yet, so the first completion sets it.
            if (stats.BestCompleteTime.Equals(0) || stats.BestCompleteTime > data.LevelTime)
            {
                stats.BestCompleteTime = data.LevelTime;
            }
            if (medalNum > stats.Medal)
            {
                stats.Medal = medalNum;
            }
            stats.CompleteCount++;

            _gc.Profile.SetLevelStats(thisLevelNum, stats);

            // Three profile ints track the last level played, its last score and a count of
            // consecutive improvements. Replaying the same level with a higher score adds one to
            // the count, and reaching the award's CollectableAmount completes the award instead of
            // saving the count. An equal or lower score, or a different level, restarts the count
            // at 1. For example, with an amount of 3: first play 1, better replay 2, better again
            // 3, award.
            if (_gc.Profile.GetIntParam("last-level-num") == _gc.CurrentLevelNumber)
            {
                if (_gc.Profile.GetIntParam("last-level-score") < stats.LastScore)
                {
                    var scoreImproveCount = _gc.Profile.GetIntParam("score-improve-count");
                    var scoreImprAward = GameController.Instance.GetAwardsController().GetAwardInfo(AwardType.IMPROVE_RESULTS_X);
                    scoreImproveCount++;
                    _gc.Profile.SetIntParam("last-level-score", stats.LastScore);
                    
                    if (scoreImprAward != null && scoreImproveCount >= scoreImprAward.CollectableAmount)
                    {
                        GameController.Instance.GetAwardsController().SetAwardCompleted(AwardType.IMPROVE_RESULTS_X);
                    }
                    else
                    {
                        _gc.Profile.SetIntParam("score-improve-count", scoreImproveCount);
                    }
                }
                else
                {
                    _gc.Profile.SetIntParam("last-level-score", stats.LastScore);
                    _gc.Profile.SetIntParam("score-improve-count", 1);
                }
            }
            else
            {
                _gc.Profile.SetIntParam("last-level-num", _gc.CurrentLevelNumber);
                _gc.Profile.SetIntParam("last-level-score", stats.LastScore);
                _gc.Profile.SetIntParam("score-improve-count", 1);
            }
            
            // Awards are checked only after SetLevelStats, so this run's medal counts.
            ApplyAllLevelAwards();

            GetComponent<Panel>().Open();

            StartCoroutine(ScoreAnimationCoroutine());
        }

        /// <summary>
        /// Counts the score up over one second of fixed steps: with a score of 1000 and a step of
        /// 0.02, each of about 50 steps adds about 20. The exact score is written at the end
        /// because rounding may not land on it.
        /// </summary>
        private IEnumerator ScoreAnimationCoroutine()
        {
            float animationTime = 1;
            float passedTime = 0;

            while (passedTime < animationTime)
            {
                passedTime += Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
                int currentScore = Mathf.RoundToInt(_levelResultData.Score * (passedTime / animationTime));
                ScoreText.text = _textReplaceController.GetTextWithParameter("Total", currentScore);
            }

            ScoreText.text = _textReplaceController.GetTextWithParameter("Total", _levelResultData.Score);
            var medalNum = Math.Max(_levelResultData.Medal, 1);

            // Medal children must be ordered by medal rank, since medal n enables child n − 1.
            MedalTransform.GetChild(medalNum - 1).GetComponent<Image>().enabled = true;
            _gc.GetSoundManager().PlayOneShotSound("stamp");
        }

        /// <summary>
        /// Card-game and tournament awards each need a medal on all four of their fixed level
        /// numbers. Level 45 is treated as the last main level: without a medal there, the
        /// remaining checks stop. With one, ALL_LEVELS completes, and silver or gold need at least
        /// 2, or exactly 3, on every stored stats entry numbered 1 to 45. Levels with no stored
        /// entry are not checked.
        /// </summary>
        private void ApplyAllLevelAwards()
        {
            var lastLevelNumber = 45;
            var stats = _gc.Profile.GetLevelStats(lastLevelNumber);
            var awardManager = GameController.Instance.GetAwardsController();

            if (!_gc.Profile.IsAwardCompleted(AwardType.X_CARD_GAMES))
            {
                var cardLvlNums = new List<int> { 101, 102, 103, 104 };

                if (cardLvlNums.All(lvlNum => _gc.Profile.GetLevelStats(lvlNum).Medal > 0))
                {
                    awardManager.SetAwardCompleted(AwardType.X_CARD_GAMES);
                }
            }

            if (!_gc.Profile.IsAwardCompleted(AwardType.X_TOURNAMENTS))
            {
                var tournamentLvlNums = new List<int> { 401, 402, 403, 404 };

                if (tournamentLvlNums.All(lvlNum => _gc.Profile.GetLevelStats(lvlNum).Medal > 0))
                {
                    awardManager.SetAwardCompleted(AwardType.X_TOURNAMENTS);
                }
            }

            if (stats.Medal == 0)
            {
                return;
            }

            awardManager.SetAwardCompleted(AwardType.ALL_LEVELS);

            var stList = _gc.Profile.GetAllLevelStats().FindAll(st => st.LevelNumber > 0 && st.LevelNumber <= lastLevelNumber);

            if (stList.All(s => s.Medal >= 2))
            {
                awardManager.SetAwardCompleted(AwardType.ALL_LEVELS_SILVER);
            }

            if (stList.All(s => s.Medal == 3))
            {
                awardManager.SetAwardCompleted(AwardType.ALL_LEVELS_GOLD);
            }
        }
    }
}
