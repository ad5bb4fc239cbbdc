/*
 * Checks how a level ends and what surrounds it. This covers the goal and the result panel, with
 * the score, medal and time kept in the profile. It also covers the cartoons around the map's
 * first level, the sandwatch that freezes the timer, the start dialog and tutorial hint, the
 * in-game menu with pause, resume and restart, and the finish cheat. LevelScoreTests pins the
 * score formula, the medal timings per difficulty and how the profile keeps best and last results.
 * Tests drive a level through the host's frames, clicks and key presses and read scene objects by
 * path.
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
    /// <summary>
    /// A level's end, and the panels and cartoons around a level.
    /// </summary>
    public class LevelEndTests : LevelTest
    {
        [Fact]
        public void TheGoalIsCountedAndMetTheResultIsShownAndKeptAndThePlayerGoesBackToTheMap()
        {
            var gc = StartLevel();
            // The level's goal shows as a task line.
            Assert.Equal("Collect 3 gold", Find<Text>("Level/objectives/task(Clone)").text);

            BuildTheHouse();
            // Building the house meets the goal at once, so the task line goes.
            Assert.False(IsActive("Level/objectives/task(Clone)"));
            Host.Run(10f, 0.1f);

            Assert.True(IsActive("Level/result_panel"));
            Assert.Equal("Level 1", Find<Text>("Level/result_panel/title").text);
            // all that came in counts, the wood spent on the house too: 10 food, the sandwatch, 5 wood, 3 gold
            Assert.Equal("19", Find<Text>("Level/result_panel/resources").text);
            // 11095 is 19 × 5 for resources, plus 10000 for the gold medal, plus 1000 for the one
            // building, the house, by the formula tested below.
            Assert.Equal("Total: 11095", Find<Text>("Level/result_panel/score").text);
            Assert.True(Find<Image>("Level/result_panel/medals/medal_3").enabled);
            var stats = gc.Profile.GetLevelStats(1);
            Assert.Equal(3, stats.Medal);
            Assert.Equal(11095, stats.BestScore);
            Assert.Equal(1, stats.CompleteCount);
            // On a first finish, the level's score is the whole total.
            Assert.Equal(11095, gc.Profile.TotalScore);
            // The time shows as minutes and seconds from the whole seconds of the last finish; the
            // literal 0 holds only for a finish under a minute.
            Assert.Equal($"0:{(int)stats.LastCompleteTime:00}", Find<Text>("Level/result_panel/time").text);

            Click("Level/result_panel/continue_button");
            WaitFor(MapScene.Name);
        }

        [Fact]
        public void TheMapsFirstLevelComesBetweenItsCartoonAndTheCartoonAfterIt()
        {
            SavedProfiles("Anna");
            StartScene(MapScene.Name);
            // Clicking the level goes to its cartoon, and Esc there goes on to the level, unlike a
            // cartoon started on its own, where Esc leads to the map.
            Click("Canvas/map/content_se/level_1");
            WaitFor(MapScene.Cartoon);
            PressKey(KeyCode.Escape);
            WaitFor("Level_1");
            Host.Run(3f, 0.05f);

            BuildTheHouse();
            // The result panel must come up within 200 frames of 0.1 seconds.
            Assert.True(Host.RunUntil(() => IsActive("Level/result_panel"), 200, 0.1f));
            Click("Level/result_panel/continue_button");
            // After the first level, the after-level cartoon comes before the map.
            WaitFor(MapScene.AfterLevelCartoon);
            Host.Frame();
            Assert.Equal("And the winter came.", Find<Text>("Canvas/text").text);
            PressKey(KeyCode.Escape);
            WaitFor(MapScene.Name);
        }

        [Fact]
        public void TheSandwatchFreezesTheTimerForItsPrice()
        {
            StartLevel();
            // A click on the tree starts the level's work, and a second passes before the timer's
            // value is read.
            ClickObject("tree");
            Host.Run(1f, 0.1f);
            var timer = LevelTimer.Instance;
            float before = timer.GameMainTimer;

            Click("Level/sandwatch_button");
            Host.Run(5f, 0.1f);
            // For 5 seconds after the click the timer holds, to one decimal, and the sandwatch
            // resource is spent.
            Assert.Equal(before, timer.GameMainTimer, 1);
            Assert.Equal(0, Count(LevelScene.Sandwatch));
            Host.Run(6f, 0.1f);
            // Within the next 6 seconds the freeze ends and the timer runs again.
            Assert.True(timer.GameMainTimer > before + 0.5f);
        }

        [Fact]
        public void TheStartDialogShowsEachStatementBesideItsSpeakerAndGoesOnByClick()
        {
            // Level 2 opens with a dialog that stops time.
            StartLevel(2);
            Assert.True(IsActive("Level/dialog/panel/left_panel"));
            Assert.False(IsActive("Level/dialog/panel/right_panel"));
            Assert.Equal("The winter is coming: we need gold for the new house.", Find<Text>("Level/dialog/panel/left_panel/text").text);
            // The speaker is an instance of the character's prefab under the panel's character
            // slot.
            Assert.Equal("olivia(Clone)", Find<Transform>("Level/dialog/panel/left_panel/character").GetChild(0).name);
            Assert.Equal(0f, Time.timeScale);

            // Clicks still work while time is stopped, since they are sent as events.
            Click("Level/dialog/panel/next_button");
            Assert.True(IsActive("Level/dialog/panel/right_panel"));
            Assert.Equal("Then let us get to work!", Find<Text>("Level/dialog/panel/right_panel/text").text);

            Click("Level/dialog/panel/next_button");
            Assert.False(IsActive("Level/dialog/panel"));
            // The last statement closes the dialog, and time runs again.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheInGameMenuPausesTimeAndSoundEscClosesItResumesAndRestartsTheLevel()
        {
            StartLevel();
            // Esc opens the menu, stopping time and pausing all sound.
            PressKey(KeyCode.Escape);
            Assert.True(IsActive("Level/menu_panel"));
            Assert.Equal(0f, Time.timeScale);
            Assert.True(AudioListener.pause);
            // Esc again closes it, and time runs
            PressKey(KeyCode.Escape);
            Assert.False(IsActive("Level/menu_panel"));
            Assert.Equal(1f, Time.timeScale);

            PressKey(KeyCode.Escape);
            Click("Level/menu_panel/resume_button");
            Assert.False(IsActive("Level/menu_panel"));
            Assert.Equal(1f, Time.timeScale);
            Assert.False(AudioListener.pause);

            // One gold is added so the restart can be seen to drop it.
            CLevelController.Instance.AddResources(LevelScene.Resources((LevelScene.Gold, 1)));
            Click("Level/menu_button");
            Click("Level/menu_panel/restart_button");

            // The scene name alone is not enough; the new level's controller must exist too before
            // anything is counted.
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Level_1" && CLevelController.Instance != null, 200));
            Assert.Equal(0, Count(LevelScene.Gold));

            // the menu closed as the level went: Esc opens it in the next, and exiting leaves the time running
            Host.Run(1f, 0.1f);
            PressKey(KeyCode.Escape);
            Assert.True(IsActive("Level/menu_panel"));
            Click("Level/menu_panel/exit_button");
            WaitFor(MapScene.Name);
            Assert.Equal(1f, Time.timeScale);
            // After exit, the static flag that a panel is open is clear again.
            Assert.False(Panel.SomePanelOpened);
        }

        [Fact]
        public void AHintShowsWhenItsTriggerFiresPointsAtTheTreeAndHidesOnceTheWorkStarts()
        {
            StartLevel(2);
            // Two clicks dismiss the start dialog; after the mouse is then held for 1.5 seconds,
            // the hint is up.
            Click("Level/dialog/panel/next_button");
            Click("Level/dialog/panel/next_button");
            Host.SetMouseButton(0, true);
            Host.Run(1.5f, 0.1f);
            Host.SetMouseButton(0, false);

            Assert.True(IsActive("Level/tutorial/hint/bubble"));
            Assert.Equal("Click the tree to send a worker to chop it.", Find<Text>("Level/tutorial/hint/bubble/text").text);
            // The arrow points at the tree: their positions match in x and y, with z left aside.
            Assert.Equal((Vector2)LevelObject("tree").transform.position, (Vector2)Find<Transform>("Level/tutorial/arrow(Clone)").position);

            ClickObject("tree");
            // Sending a worker hides the hint within 300 frames of 0.05 seconds.
            Assert.True(Host.RunUntil(() => !IsActive("Level/tutorial/hint/bubble"), 300, 0.05f));
        }

        [Fact]
        public void HintsOffInTheProfileKeepTheTutorialAway()
        {
            // The hints setting is saved as off in the profile before the level loads.
            SavedProfile(gc => gc.Profile.IsHintsEnabled = false, "Anna");
            LoadLevel(2);

            Assert.False(IsActive("Level/tutorial"));
        }

        [Fact]
        public void TheFinishCheatWorksOnlyWithGamePlayCheats()
        {
            StartLevel();
            // Without cheats, keypad Enter does not end the level.
            PressKey(KeyCode.KeypadEnter);
            Host.Run(4f, 0.1f);
            Assert.False(IsActive("Level/result_panel"));
            // A reset starts the player anew for the second half.
            Host.Reset();

            SavedProfiles("Anna");
            StartScenes.Register();
            var gc = StartScenes.BuildGameController().GetComponent<GameController>();
            // The cheat flag is set before the level loads.
            Host.SetField(gc, "_isGamePlayCheats", true);
            gc.GetSceneManager().LoadLevel(1);
            Host.RunUntil(() => CLevelController.Instance != null && SceneManager.GetActiveScene().name == "Level_1", 200);
            Host.Frame();
            PressKey(KeyCode.Alpha0);
            // After Alpha0, the current camera is still the main one.
            Assert.Same(Camera.main, Camera.current);
            PressKey(KeyCode.KeypadEnter);
            Host.Run(4f, 0.1f);
            // With cheats on, keypad Enter ends the level and the result panel comes up.
            Assert.True(IsActive("Level/result_panel"));
        }
    }

    /// <summary>
    /// The level score formula, the medal timings, and how the profile keeps results.
    /// </summary>
    public class LevelScoreTests : LevelTest
    {
        [Fact]
        public void TheScoreAddsResourcesBuildingsUpgradesAndTheMedal()
        {
            // 13 resources × 5 = 65, plus 10000 for medal 3, 2 buildings × 1000 and 1 upgrade ×
            // 500, makes 12565.
            Assert.Equal(13 * 5 + 10000 + 2 * 1000 + 500, new LevelData { ResourcesCollected = 13, Medal = 3, BuildingsBuild = 2, UpgradesCount = 1 }.Score);
            Assert.Equal(3000, new LevelData { Medal = 2 }.Score);
            // Medal 2 alone is worth 3000, and medal 1 nothing.
            Assert.Equal(0, new LevelData { Medal = 1 }.Score);
        }

        [Fact]
        public void TheMedalFallsAsEachTimingRunsOutAndEasyStopsTheClock()
        {
            StartLevel();
            // A click starts the level's clock.
            Host.SetMouseButton(0, true);
            Host.Frame();
            Host.SetMouseButton(0, false);
            var timer = LevelTimer.Instance;
            Host.Run(59f, 0.5f);
            // The medal is still 3 at 59 seconds, 2 by 61 and 1 by 151.
            Assert.Equal(3, timer.CurrentMedal);
            Host.Run(2f, 0.5f);
            Assert.Equal(2, timer.CurrentMedal);
            Host.Run(90f, 0.5f);
            Assert.Equal(1, timer.CurrentMedal);
            Host.Reset();

            SavedProfile(gc => gc.GetProfileManager().SetDifficulty(DIFFICULTY_NAMES.EASY), "Anna");
            LoadLevel(1);
            // On easy the timings are 165, 99 and 66 seconds, compared after rounding to one
            // decimal.
            Assert.Equal(new[] { 165f, 99f, 66f }, CLevelController.Instance.GetLevelConfig().GetLevelTimings().Select(t => (float)System.Math.Round(t, 1)));
            Host.SetMouseButton(0, true);
            Host.Frame();
            Host.Run(100f, 0.5f);
            Assert.Equal(3, LevelTimer.Instance.CurrentMedal);
            // With the mouse held down for 100 seconds on easy, the clock stays at 0 and the medal
            // at 3.
            Assert.Equal(0f, LevelTimer.Instance.GameMainTimer);
        }

        [Fact]
        public void TheProfileKeepsTheBestOfEachResult()
        {
            var gc = StartLevel();
            var result = CLevelController.Instance.GetComponentInChildren<CLevelResult>(true);

            // Show is called directly with made-up results, bypassing the level's end.
            result.Show(new LevelData { ResourcesCollected = 10, Medal = 3, LevelTime = 100 });
            result.Show(new LevelData { ResourcesCollected = 100, Medal = 2, LevelTime = 80 });

            var stats = gc.Profile.GetLevelStats(1);
            // 10 × 5 + 10000 = 10050 stays the best score over 100 × 5 + 3000 = 3500, the last;
            // the time keeps the lower 80, and the medal the higher 3.
            Assert.Equal(10050, stats.BestScore);
            Assert.Equal(3500, stats.LastScore);
            Assert.Equal(80f, stats.BestCompleteTime);
            Assert.Equal(80f, stats.LastCompleteTime);
            Assert.Equal(3, stats.Medal);
            Assert.Equal(2, stats.CompleteCount);

            // a better score counts as one improvement: the same score again starts the count over
            result.Show(new LevelData { ResourcesCollected = 200, Medal = 2 });
            result.Show(new LevelData { ResourcesCollected = 200, Medal = 2 });
            // Each of these two results scores 200 × 5 + 3000 = 4000, above the last 3500 but
            // below the best 10050.
            Assert.Equal(1, gc.Profile.GetIntParam("score-improve-count"));
        }
    }
}
