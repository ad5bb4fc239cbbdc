/*
 * Fills the result panel from a MinigameGameData, picking which info texts to set by minigame
 * type. It then merges the result into the saved statistics of the current level and opens the
 * panel. Medal, best score and Counter1 keep the higher value, BestCompleteTime keeps the lower,
 * and the last score and last completion time are overwritten.
 */
using System;
using game;
using UnityEngine;
using UnityEngine.UI;


namespace CardGame
{
    public class MinigameResult : MonoBehaviour
    {
        public Text TitleText;
        public Text ScoreText;
        public GameObject MedalHolder; // activate medal
        // info
        public Text InfoText1;
        public Text InfoText2;

        public void Show(MinigameGameData data)
        {
            var gc = GameController.Instance;
            var trc = gc.GetTextReplaceController();
            TitleText.text = trc.GetTextByKey(data.Win ? "Level_Complete" : "Level_Defeat");
            ScoreText.text = trc.GetTextWithParameter("Total", data.Score);
            if (data.Type == MINIGAME_TYPE.MG_CARDS)
            {
                // Whole minutes, then seconds padded to two digits: 125.7 s becomes "2:05".
                InfoText1.text = string.Format("{0}:{1:00}", (int)data.LevelTime / 60, (int)data.LevelTime % 60);
            }
            else if (data.Type == MINIGAME_TYPE.MG_POTIONCRAFT)
            {
                InfoText1.text = data.Counter1.ToString();
                InfoText2.text = string.Format("{0}:{1:00}", (int)data.LevelTime / 60, (int)data.LevelTime % 60);
            }
            else
            {
                InfoText1.text = data.Counter1.ToString();
                InfoText2.text = data.Counter2.ToString();
            }
            if (MedalHolder != null)
            {
                // Medal counts from 1, so Medal 3 activates the holder's third child.
                MedalHolder.transform.GetChild(data.Medal - 1).gameObject.SetActive(true);
            }

            int currentLevel = gc.CurrentLevelNumber;
            LevelStatistics stats = gc.Profile.GetLevelStats(currentLevel);
            if (stats.Medal < data.Medal)
            {
                stats.Medal = data.Medal;
            }
            stats.LastScore = data.Score;
            if (stats.BestScore < data.Score)
            {
                stats.BestScore = data.Score;
            }
            if (stats.Counter1 < data.Counter1)
            {
                stats.Counter1 = data.Counter1;
            }
            // Completion time and count change only for a win.
            if (data.Win)
            {
                stats.LastCompleteTime = data.LevelTime;
                // A best time of exactly 0 counts as no record yet, so the first win always sets
                // it.
                if (stats.BestCompleteTime.Equals(0f) || stats.BestCompleteTime > data.LevelTime)
                {
                    stats.BestCompleteTime = data.LevelTime;
                }
                ++stats.CompleteCount;
            }
            // The edited statistics are written back through SetLevelStats.
            gc.Profile.SetLevelStats(currentLevel, stats);

            var thisPanel = GetComponent<game.Panel>();
            thisPanel.Open();
        }
    }
}
