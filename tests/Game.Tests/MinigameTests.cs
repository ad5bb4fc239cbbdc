using System.Linq;
using CardGame;
using Example;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MinigameTests : GameTest
    {
        protected static GameController StartMinigame(int level)
        {
            SavedProfiles("Anna");
            StartScenes.Register();
            var gc = StartScenes.BuildGameController().GetComponent<GameController>();
            Host.LoadScene("Level_" + level);
            Host.Frame();
            return gc;
        }

        private static Sprite Picture(Card card) => card.transform.Find("Photo").GetComponent<Image>().sprite;

        [Fact]
        public void CardsAreShownHiddenThenOpenedInPairsAndTheLastPairEndsTheGame()
        {
            var gc = StartMinigame(MinigameScenes.Cards);
            var cards = Object.FindObjectsOfType<Card>().ToList();
            Assert.Equal(6, cards.Count);
            Host.Run(0.5f, 0.1f);
            Assert.True(cards.All(c => c.transform.Find("Photo").GetComponent<Image>().enabled));
            Host.Run(2.5f, 0.1f);
            Assert.True(cards.All(c => !c.transform.Find("Photo").GetComponent<Image>().enabled));

            var first = cards[0];
            var wrong = cards.First(c => Picture(c) != Picture(first));
            first.SendMessage("OnMouseUp");
            wrong.SendMessage("OnMouseUp");
            Host.Run(1f, 0.1f);
            Assert.False(first.transform.Find("Photo").GetComponent<Image>().enabled);

            foreach (var picture in cards.Select(Picture).Distinct().ToList())
            {
                foreach (var card in cards.Where(c => Picture(c) == picture))
                    card.SendMessage("OnMouseUp");
                Host.Run(1f, 0.1f);
            }
            Host.Run(3f, 0.1f);

            Assert.True(IsActive("Canvas/result_panel"));
            Assert.Equal("Total: 3000", Find<Text>("Canvas/result_panel/score").text);
            var stats = gc.Profile.GetLevelStats(MinigameScenes.Cards);
            Assert.Equal(3000, stats.BestScore);
            Assert.Equal(3, stats.Medal);
        }
    }
}

namespace Game.Tests
{
    public class ShootingTests : MinigameTests
    {
        // the player points at a spot of the world and clicks: the staff shoots there
        private static void ShootAt(Vector3 world)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(world);
            Object.FindObjectOfType<ShootingGameController>().Shot();
            Host.Run(1f, 0.01f);
        }

        [Fact]
        public void AShotThatHitsABatScoresAMissDoesNotAndTheTimeEndsTheGame()
        {
            var gc = StartMinigame(MinigameScenes.Shooting);
            var bat = Find<Bat>("Canvas/bat_left");
            var head = bat.body.transform.Find("head");
            Assert.True(Host.RunUntil(() => head.position.y < 4f, 600, 0.05f));

            ShootAt(new Vector3(0f, 2f));
            Assert.Equal(0, bat.down_bat_count);
            // the bat comes down at 1.5 a second: the shot aims where its head will be; its wings, below, take it
            float flight = Vector3.Distance(new Vector3(0f, -4f), head.position) / 30f;
            ShootAt(head.position - new Vector3(0f, 1.5f * flight));
            Assert.Equal(1, bat.down_bat_count);
            Assert.Equal("150", Find<Text>("Canvas/score").text);

            Host.Run(16f, 0.1f);
            Assert.True(IsActive("Canvas/result_panel"));
            Assert.Equal("Level complete", Find<Text>("Canvas/result_panel/title").text);
            Assert.Equal(150, gc.Profile.GetLevelStats(MinigameScenes.Shooting).BestScore);
            Assert.Equal(1, gc.Profile.GetLevelStats(MinigameScenes.Shooting).Counter1);
        }
    }
}
