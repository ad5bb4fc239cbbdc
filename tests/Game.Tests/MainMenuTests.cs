/*
 * checks the main menu scene against a saved profile. Settings are read from the profile and
 * written back as they change, reaching the sound manager, cursor, hints and screen. The tests
 * also cover the difficulty panel, the guides' walkthroughs and their linked slider and scrollbar,
 * and the map button. MainMenuRuleTests covers the one-shot extras flag, the exit confirmation,
 * Escape handling and when the collector's edition entry shows.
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
    public class MainMenuTests : GameTest
    {
        private const string Settings = "Canvas/settings_panel";
        private const string Guides = "Canvas/guides_panel";

        [Fact]
        public void SettingsLoadFromTheProfileAndApplyingStoresAndHandsThemOn()
        {
            SavedProfiles("Anna");
            var gc = StartMainMenu();
            gc.Profile.SoundVolume = 0.4f;
            gc.Profile.MusicVolume = 0.7f;
            // a hint whose first child is the bubble that turning hints off should hide.
            var hint = new GameObject("hint").AddComponent<CTutorialHint>();
            new GameObject("bubble").transform.SetParent(hint.transform);

            Click("Canvas/main_menu/settings_button");
            // the panel shows the values set on the profile before it opened.
            Assert.Equal(0.4f, Find<Slider>(Settings + "/sound_slider").value);
            Assert.Equal(0.7f, Find<Slider>(Settings + "/music_slider").value);
            Assert.True(Find<Toggle>(Settings + "/hints_toggle").isOn);
            Assert.False(Find<Toggle>(Settings + "/cursor_toggle").isOn);

            // setting a Unity slider's value raises its change event, so the profile and the sound
            // manager take the new volume at once.
            Find<Slider>(Settings + "/sound_slider").value = 0.2f;
            Assert.Equal(0.2f, gc.Profile.SoundVolume);
            Assert.Equal(0.2f, gc.GetSoundManager().SoundVolume);
            // while the system cursor toggle is off, the game's own cursor texture is in use.
            Assert.Equal("game_cursor", Cursor.CurrentTexture.name);

            Click(Settings + "/cursor_toggle");
            Assert.True(gc.Profile.IsSystemCursor);
            Assert.Null(Cursor.CurrentTexture);

            Click(Settings + "/hints_toggle");
            Assert.False(gc.Profile.IsHintsEnabled);
            Assert.False(hint.transform.GetChild(0).gameObject.activeSelf);

            // a frame passes before the screen and profile state is read.
            Click(Settings + "/full_screen_toggle");
            Host.Frame();
            Assert.False(Screen.fullScreen);
            Assert.False(gc.Profile.CommonGameData.IsFullScreen);

            Click(Settings + "/example_sound_button");
            Assert.True(Find<AudioSource>(Settings).isPlaying);
        }

        [Fact]
        public void TheGameModePanelShowsTheDifficultyAndSelectingAnotherChangesIt()
        {
            SavedProfiles("Anna");
            var gc = StartMainMenu();
            int changes = 0;
            gc.GetProfileManager().OnUserDifficultyChanged.AddListener(() => changes++);

            Click("Canvas/main_menu/game_mode_button");
            Assert.True(Find<Toggle>("Canvas/game_mode_panel/normal_toggle").isOn);
            Click("Canvas/game_mode_panel/hard_toggle");
            // the new difficulty applies only on ok, raising the change event once.
            Click("Canvas/game_mode_panel/ok_button");

            Assert.Equal(DIFFICULTY_NAMES.HARD, gc.Profile.Difficulty);
            Assert.Equal(1, changes);
            Click("Canvas/main_menu/game_mode_button");
            // reopening the panel shows the stored difficulty.
            Assert.True(Find<Toggle>("Canvas/game_mode_panel/hard_toggle").isOn);
            Assert.False(Find<Toggle>("Canvas/game_mode_panel/normal_toggle").isOn);
        }

        [Fact]
        public void TheGuidesShowALevelsWalkthroughAndTheirSlidersAndScrollbarsMoveTogether()
        {
            SavedProfiles("Anna");
            var gc = StartMainMenu();
            // level 1 is won, so level 2 is open in the guides and level 3 is not.
            gc.Profile.SetLevelStats(1, new LevelStatistics(1) { Medal = 2 });

            Click("Canvas/main_menu/guides_button");
            Assert.Equal("Level 1", Find<Text>(Guides + "/level_name").text);
            Assert.Contains("Collect 30 food", Find<Text>(Guides + "/walkthrough").text);
            Assert.True(Find<Button>(Guides + "/buttons_scroll/buttons/level_2").interactable);
            Assert.False(Find<Button>(Guides + "/buttons_scroll/buttons/level_3").interactable);

            Click(Guides + "/buttons_scroll/buttons/level_2");
            var text = Find<Text>(Guides + "/walkthrough").text;
            Assert.Equal("Level 2", Find<Text>(Guides + "/level_name").text);
            Assert.Contains("Collect 50 gold", text);
            Assert.Contains("1) Repair the road.", text);
            // switching level sets the text scrollbar back to 1.
            Assert.Equal(1f, Find<Scrollbar>(Guides + "/text_scrollbar").value);

            // the buttons slider and scrollbar are linked both ways: slider 70 puts the scrollbar
            // at its end of 1, and scrollbar 0.5 puts the slider at 34.5.
            Find<Slider>(Guides + "/buttons_slider").value = 70f;
            Assert.Equal(1f, Find<Scrollbar>(Guides + "/buttons_scroll/buttons_scrollbar").value);
            Find<Scrollbar>(Guides + "/buttons_scroll/buttons_scrollbar").value = 0.5f;
            Assert.Equal(34.5f, Find<Slider>(Guides + "/buttons_slider").value);
        }

        [Fact]
        public void EachLevelOfTheGameTheGuidesOpenHasItsWalkthrough()
        {
            // with levels 1 to 5 and 45 won, the open buttons must be exactly those of
            // LevelScene.Numbers, in order.
            SavedProfile(new[] { "Anna" }, new[] { 1, 2, 3, 4, 5, 45 }.Select(level => new LevelStatistics(level) { Medal = 1 }).ToArray());
            StartMainMenu();
            Click("Canvas/main_menu/guides_button");

            var open = Find<Transform>(Guides + "/buttons_scroll/buttons").GetComponentsInChildren<Button>().Where(b => b.interactable).Select(b => b.name).ToList();
            Assert.Equal(LevelScene.Numbers.Select(level => "level_" + level), open);
            foreach (var level in LevelScene.Numbers)
            {
                Click(Guides + "/buttons_scroll/buttons/level_" + level);
                Assert.Equal("Level " + level, Find<Text>(Guides + "/level_name").text);
                Assert.Contains("Strategy:", Find<Text>(Guides + "/walkthrough").text);
            }
        }

        [Fact]
        public void TheMapButtonGoesThroughTheLoadingSceneToTheMap()
        {
            SavedProfiles("Anna");
            StartMainMenu();

            Click("Canvas/main_menu/map_button");
            // the loading scene comes first, and the map follows.
            Assert.Equal(StartScenes.Loading, SceneManager.GetActiveScene().name);
            WaitFor("MapScene");
        }
    }

    public class MainMenuRuleTests : GameTest
    {
        [Fact]
        public void ExtrasOpenOnLoadWhenAskedOnce()
        {
            SavedProfiles("Anna");
            // the static flag asks for the extras panel on the next load and is cleared once used.
            CMainMenuScene.OpenExtrasOnLoad = true;
            StartMainMenu();

            Assert.True(IsActive("Canvas/extras_panel"));
            Assert.False(CMainMenuScene.OpenExtrasOnLoad);
        }

        [Fact]
        public void TheExitConfirmationQuitsOrIsDiscarded()
        {
            SavedProfiles("Anna");
            StartMainMenu();
            Click("Canvas/main_menu/exit_button");
            Assert.Equal("Do you really want to quit the game?", Find<Text>("Canvas/exit_panel/text").text);

            Click("Canvas/exit_panel/no_button");
            Assert.False(IsActive("Canvas/exit_panel"));
            Assert.False(Application.IsQuitting);

            Click("Canvas/main_menu/exit_button");
            Click("Canvas/exit_panel/yes_button");
            Assert.True(Application.IsQuitting);
        }

        [Fact]
        public void EscClosesTheOpenPanelUnlessItIgnoresEscAndOtherwiseAsksToQuit()
        {
            SavedProfiles("Anna");
            StartMainMenu();
            Click("Canvas/main_menu/settings_button");

            // the first Escape only closes the open settings panel; the second, with nothing open,
            // asks to quit.
            Host.PressKey(KeyCode.Escape);
            Host.Frame();
            Assert.False(IsActive("Canvas/settings_panel"));
            Assert.False(IsActive("Canvas/exit_panel"));

            Host.PressKey(KeyCode.Escape);
            Host.Frame();
            Assert.True(IsActive("Canvas/exit_panel"));
        }

        [Fact]
        public void WithNoProfileEscDoesNotCloseTheProfilesPanel()
        {
            // without a saved profile, the menu starts on the profiles panel with its create
            // panel.
            StartMainMenu();
            Click("Canvas/profiles_panel/create_panel/cancel_button");

            Host.PressKey(KeyCode.Escape);
            Host.Frame();

            Assert.True(IsActive("Canvas/profiles_panel"));
        }

        [Fact]
        public void TheCollectorsEditionEntryShowsOnceTheStandardGameIsFinished()
        {
            SavedProfiles("Anna");
            var gc = StartMainMenu();
            Assert.False(IsActive("Canvas/main_menu/map_ce_button"));

            // records level 45 as won for the standard game's slot.
            gc.Profile.SetLevelStats((int)ELevelList.LEVEL_E_STANDARD, new LevelStatistics(45) { Medal = 1 });
            gc.GetProfileManager().SetDifficulty(DIFFICULTY_NAMES.HARD);
            // switching the difficulty away and back raises two change events, after which the
            // entry shows.
            gc.GetProfileManager().SetDifficulty(DIFFICULTY_NAMES.NORMAL);

            Assert.True(IsActive("Canvas/main_menu/map_ce_button"));

            // in the collector's edition, it opens the map in the collector's view
            gc.Config.IsCollection = true;
            // level 6 is won and the collector's tutorial is marked as shown before the click.
            gc.Profile.SetLevelStats(6, new LevelStatistics(6) { Medal = 1 });
            gc.Profile.SetFlag("collector_tutor_shown");
            Click("Canvas/main_menu/map_ce_button");
            WaitFor(MapScene.Name);
            Host.Frame();
            Assert.True(IsActive("Canvas/map/content_ce"));
        }
    }
}
