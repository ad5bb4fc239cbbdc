/*
 * checks the map scene for saved profiles. It covers which level buttons are shown and open, their
 * medals, the grow animation, the stats bubble, and loading a level, the newest level, a cartoon
 * or the main menu. It also checks the collector's view and the map cheats. LevelConditionTests
 * builds lone MapButtons and checks how unlock and visibility conditions combine with the
 * profile's won levels and flags.
 */
using System.Linq;
using Example;
using game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MapTests : GameTest
    {
        private const string Se = "Canvas/map/content_se";

        /// <summary>
        /// a won level with fixed stats; the best time of 125 seconds shows as 2:05.
        /// </summary>
        private static LevelStatistics Won(int level, int medal) =>
            new LevelStatistics(level) { Medal = medal, CompleteCount = 2, BestScore = 900, LastScore = 700, BestCompleteTime = 125, LastCompleteTime = 130 };

        private static bool Shown(string path) => IsActive(path);
        /// <summary>
        /// open means shown and also clickable.
        /// </summary>
        private static bool Open(string path) => IsActive(path) && Find<Button>(path).interactable;

        [Fact]
        public void TheMapShowsTheProfilesLevelsAndAClickOnAnOpenLevelLoadsIt()
        {
            SavedProfile(new[] { "Anna" }, Won(1, 3));
            StartScene(MapScene.Name);

            // level 1 is won with medal 3, gold, so level 2 is open as the next one, level 3 stays
            // hidden, and level 61 is shown but locked.
            Assert.True(Open(Se + "/level_1"));
            Assert.Equal("medal_gold", Find<Image>(Se + "/level_1").sprite.texture.name);
            Assert.True(Open(Se + "/level_2"));
            Assert.False(Shown(Se + "/level_3"));
            Assert.True(Shown(Se + "/level_61"));
            Assert.False(Open(Se + "/level_61"));
            // the finger points at the newest open level.
            Assert.Equal(Find<Transform>(Se + "/level_2").position, Find<Transform>("Canvas/map/finger").position);
            // the newly opened level starts at scale zero and has grown to full size after 3
            // seconds.
            Assert.Equal(Vector3.zero, Find<Transform>(Se + "/level_2").localScale);
            Assert.Equal("1/6", Find<Text>("Canvas/complete_se").text);

            Host.Run(3f, 0.1f);
            Assert.Equal(Vector3.one, Find<Transform>(Se + "/level_2").localScale);
            Assert.True(Shown(Se + "/road/mark_2"));
            Assert.False(Shown(Se + "/road/mark_3"));

            // the bubble shows the level's stats from the profile: best score 900, best time 2:05.
            PointerEnter(Se + "/level_1");
            Host.Frame();
            Assert.True(Shown("Canvas/bubble"));
            Assert.Equal("Level 1", Find<Text>("Canvas/bubble/holder/level_holder/level_text").text);
            Assert.Equal("900", Find<Text>("Canvas/bubble/holder/best_total_holder/best_total_value").text);
            Assert.Equal("2:05", Find<Text>("Canvas/bubble/holder/best_time_holder/best_time_value").text);
            PointerExit(Se + "/level_1");
            Assert.False(Shown("Canvas/bubble"));

            // clicking the locked level 61 stays on the map, while an open level goes through the
            // loading scene.
            Click(Se + "/level_61");
            Assert.Equal(MapScene.Name, SceneManager.GetActiveScene().name);
            Click(Se + "/level_2");
            Assert.Equal(StartScenes.Loading, SceneManager.GetActiveScene().name);
            WaitFor("Level_2");
        }

        [Fact]
        public void EachLevelSceneOfTheGameIsOpenedByItsMapButtonOnceTheLevelBeforeIsWon()
        {
            // these two are reached from the collector's view, so the loop switches view before
            // clicking them.
            var collectors = new[] { 46, MinigameScenes.Tournament };
            var numbers = LevelScene.Numbers.Concat(new[] { MinigameScenes.Cards, MinigameScenes.Shooting, MinigameScenes.Battleships,
                MinigameScenes.Race, MinigameScenes.Potions }).Concat(collectors).Distinct().ToList();
            SavedProfile(new[] { "Anna" }, Won(1, 1), Won(2, 1), Won(3, 1));
            StartScene(MapScene.Name);
            // with levels 1 to 3 won, battleships is open while the race stays hidden.
            Assert.True(Open(Se + "/level_" + MinigameScenes.Battleships));
            Assert.False(Shown(Se + "/level_" + MinigameScenes.Race));
            Host.Reset();

            // every level is won, so each button is open; the map is started afresh for each level
            // and reset after it.
            SavedProfile(new[] { "Anna" }, numbers.Select(number => Won(number, 1)).ToArray());
            foreach (var number in numbers)
            {
                StartScene(MapScene.Name);
                if (collectors.Contains(number))
                    Click("Canvas/switch_view_button");
                Click("Canvas/map/content_" + (collectors.Contains(number) ? "ce" : "se") + "/level_" + number);
                // waits up to 1000 for the level's scene, and the message names the level that
                // failed.
                Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Level_" + number, 1000, 0.05f), "level " + number);
                Assert.NotEmpty(SceneManager.GetActiveScene().GetRootGameObjects());
                Host.Reset();
            }
        }

        [Fact]
        public void PlayingTheLastAvailableLevelLoadsTheNewestOpenOne()
        {
            // levels 1 and 2 are won, so the newest open level is 3.
            SavedProfile(new[] { "Anna" }, Won(1, 1), Won(2, 2));
            var gc = StartScene(MapScene.Name);

            Click("Canvas/play_button");
            Host.RunUntil(() => SceneManager.GetActiveScene().name != StartScenes.Loading, 200);

            Assert.Equal("Level_3", SceneManager.GetActiveScene().name);
            // the loaded level is stored in the profile and on the controller.
            Assert.Equal(3, gc.Profile.GetIntParam("last_loaded_level"));
            Assert.Equal(3, gc.CurrentLevelNumber);
        }

        [Fact]
        public void AShownCartoonIsOnTheMapAndLoadsItsScene()
        {
            // the profile gets the cartoon's flag before the map loads, so the cartoon button is
            // there.
            var gc = StartScenes.BuildGameController().GetComponent<GameController>();
            gc.GetProfileManager().CreateProfile("Anna");
            gc.Profile.SetFlag(MapScene.Cartoon);
            StartScenes.Register();
            Host.LoadScene(MapScene.Name);
            Host.Frame();

            PointerEnter(Se + "/" + MapScene.Cartoon);
            Assert.Equal("Watch the cartoon again", Find<Text>("Canvas/scene_bubble/text").text);
            Click(Se + "/" + MapScene.Cartoon);

            Assert.Equal(MapScene.Cartoon, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheLockedBonusChapterTellsWhatItNeedsAndTheMenuButtonLeavesTheMap()
        {
            SavedProfiles("Anna");
            StartScene(MapScene.Name);

            // the locked chapter shows its tooltip on click and hides it again within 3.5 seconds.
            Click("Canvas/bonus_chapter_button");
            Assert.True(Shown("Canvas/bonus_chapter_button/tooltip"));
            Host.Run(3.5f, 0.1f);
            Assert.False(Shown("Canvas/bonus_chapter_button/tooltip"));

            Click("Canvas/main_menu_button");
            Assert.Equal(StartScenes.MainMenu, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheCollectorsViewSwitchesInOnceTheStandardGameIsWon()
        {
            // with only 2 levels won, the collector's view cannot be switched in; with all 6 won,
            // it can.
            SavedProfile(new[] { "Anna" }, Won(1, 1), Won(2, 1));
            StartScene(MapScene.Name);
            Assert.False(Find<Button>("Canvas/switch_view_button").interactable);
            Host.Reset();

            SavedProfile(new[] { "Anna" }, Enumerable.Range(1, 6).Select(level => Won(level, 1)).ToArray());
            StartScene(MapScene.Name);
            Assert.Equal("Collector's levels", Find<Text>("Canvas/switch_view_button/text").text);
            Click("Canvas/switch_view_button");

            // switching hides the standard content, opens the collector's level 46 and flips the
            // button's label.
            Assert.False(Shown(Se));
            Assert.True(Open("Canvas/map/content_ce/level_46"));
            Assert.Equal("Standard levels", Find<Text>("Canvas/switch_view_button/text").text);
        }

        [Fact]
        public void MapCheatsOpenEveryLevel()
        {
            SavedProfiles("Anna");
            StartScenes.Register();
            var gc = StartScenes.BuildGameController().GetComponent<GameController>();
            // the private cheat field is set before the map loads, so levels open without any
            // wins.
            Host.SetField(gc, "_isMapCheats", true);
            Host.LoadScene(MapScene.Name);
            Host.Frame();

            Assert.True(Open(Se + "/level_3"));
            Assert.True(Open(Se + "/level_61"));
            Assert.True(Open(Se + "/level_" + MinigameScenes.Cards));
        }
    }

    public class LevelConditionTests : GameTest
    {
        /// <summary>
        /// builds a lone map button for the level, with the image and button it needs and a sprite
        /// for each medal from 0 to 3.
        /// </summary>
        private static MapButton Level(int number, GameObject parent = null)
        {
            var go = new GameObject("level_" + number);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            var button = go.AddComponent<MapButton>();
            button.LevelNumber = number;
            for (int medal = 0; medal < 4; medal++)
                button.MedalToSprite[medal] = MapScene.MedalSprites[medal];
            button.Init(null);
            return button;
        }

        [Fact]
        public void ALevelWithoutConditionsIsOpenAndVisible()
        {
            SavedProfiles("Anna");
            // the controller has to be running so the conditions can read the profile.
            StartGameController();
            var level = Level(5);

            Assert.True(level.IsUnlocked());
            Assert.True(level.IsVisible());
        }

        [Fact]
        public void ALevelOpensWhenItsTargetLevelIsWonOrItIsWonItself()
        {
            // levels 2 and 7 are won; level 3 is not.
            SavedProfile(new[] { "Anna" }, new LevelStatistics(2) { Medal = 1 }, new LevelStatistics(7) { Medal = 1 });
            StartGameController();
            var won = Level(2);
            var lost = Level(3);
            var afterWon = Level(4);
            afterWon.gameObject.AddComponent<LevelUnlockCondition_TargetLevelUnlocked>().TargetLevel = won;
            var afterLost = Level(5);
            afterLost.gameObject.AddComponent<LevelUnlockCondition_TargetLevelUnlocked>().TargetLevel = lost;
            var wonItself = Level(7);
            // level 7's target, 3, is not won, but level 7 itself is, and that alone unlocks it.
            wonItself.gameObject.AddComponent<LevelUnlockCondition_TargetLevelUnlocked>().TargetLevel = lost;

            Assert.True(afterWon.IsUnlocked());
            Assert.False(afterLost.IsUnlocked());
            Assert.True(wonItself.IsUnlocked());
        }

        [Fact]
        public void ALevelOpensOnlyWhenEveryFlagAndEveryConditionIsMet()
        {
            SavedProfile(new[] { "Anna" }, new LevelStatistics(2) { Medal = 1 });
            var gc = StartGameController();
            gc.Profile.SetFlag("map_piece_1");
            // two conditions: both flags, and target level 2, which is won.
            var level = Level(70);
            var flags = level.gameObject.AddComponent<LevelUnlockCondition_ProfileFlagsSet>();
            flags.TargetFlags = new System.Collections.Generic.List<string> { "map_piece_1", "map_piece_2" };
            level.gameObject.AddComponent<LevelUnlockCondition_TargetLevelUnlocked>().TargetLevel = Level(2);

            // with only one of the two flags set the level stays locked, and the second flag opens
            // it.
            Assert.False(level.IsUnlocked());
            gc.Profile.SetFlag("map_piece_2");
            Assert.True(level.IsUnlocked());
        }

        [Fact]
        public void ALevelShowsOnlyWhenItsTargetLevelIsWon()
        {
            SavedProfile(new[] { "Anna" }, new LevelStatistics(2) { Medal = 1 });
            StartGameController();
            var shown = Level(61);
            // the visibility condition shows a level only when its target level, here level 2, is
            // won.
            shown.gameObject.AddComponent<LevelVisibilityCondition_TargetLevelUnlocked>().TargetLevel = Level(2);
            var hidden = Level(62);
            hidden.gameObject.AddComponent<LevelVisibilityCondition_TargetLevelUnlocked>().TargetLevel = Level(3);

            Assert.True(shown.IsVisible());
            Assert.False(hidden.IsVisible());
        }
    }
}
