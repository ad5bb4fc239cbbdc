/*
 * Drives the game's extra content end to end through the test host: bonus chests opened by the
 * profile's total score, awards and their popup panel, cartoons before and after levels, the
 * collector's wallpapers, music and character texts, and the puzzle whose pieces are found in
 * levels. Each test first seeds a saved profile or starts a level. It then loads a scene and acts
 * as the player does, by clicks, key presses, pointer events and frames run by the host. Finally
 * it checks scene objects found by path and the profile's state. The one helper of its own records
 * which folder the game hands to the system's opener, by putting a recording xdg-open first on the
 * PATH.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Example;
using game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Bonus chests: each opens once the profile's total score rises past a threshold, offers
    /// choices, and the chosen bonus changes later levels.
    /// </summary>
    public class BonusTests : LevelTest
    {
        [Fact]
        public void ALevelThatLiftsTheTotalScoreOverTheThresholdOpensAChestAndThePickedBonusActsInTheNextLevel()
        {
            // Level 2's 20000 plus the 11095 that level 1 yields below make the 31095 total that
            // the progress text shows, past the first chest's 25500.
            SavedProfile(new[] { "Anna" }, new LevelStatistics(2) { BestScore = 20000, Medal = 3 });
            var gc = LoadLevel(1);
            BuildTheHouse();
            // Ten seconds of 0.1-second frames let the level end and its result panel come up
            // before the continue button is clicked.
            Host.Run(10f, 0.1f);
            Click("Level/result_panel/continue_button");
            WaitFor(ExtrasScenes.Bonuses);
            // One more frame after the scene turns active lets its objects start before they are
            // checked.
            Host.Frame();

            Assert.True(IsActive("Canvas/select_panel"));
            Assert.False(IsActive("Canvas/lumbercamp_speed_up"));
            Assert.Equal("31095/25500", Find<Text>("Canvas/progress/text").text);
            // The ok button stays off until a choice is picked.
            Assert.False(Find<Button>("Canvas/select_panel/ok_button").interactable);
            Click("Canvas/select_panel/choice_0");
            Assert.Equal("Trees are chopped twice as fast.", Find<Text>("Canvas/select_panel/description").text);
            // Picking a choice lifts only its own lid: choice_0 opens while choice_1 stays shut.
            Assert.False(IsActive("Canvas/select_panel/choice_0/lid"));
            Assert.True(IsActive("Canvas/select_panel/choice_1/lid"));
            Click("Canvas/select_panel/ok_button");

            Assert.True(gc.Profile.IsBonusActive(BonusTypes.LUMBERCAMP_SPEED_UP));
            Assert.False(gc.Profile.IsBonusActive(BonusTypes.WORKER_SPEED_UP));
            // The bonus level counts the chests opened so far.
            Assert.Equal(1, gc.Profile.BonusLevel);
            Assert.False(IsActive("Canvas/select_panel"));
            Assert.True(IsActive("Canvas/lumbercamp_speed_up"));
            // With one chest open, the bar's target moves on to the next threshold, 102000, while
            // the total stays 31095.
            Assert.Equal("31095/102000", Find<Text>("Canvas/progress/text").text);
            Host.Run(2.5f, 0.1f);
            // 31095 is short of 102000, so no further panel comes up in the 2.5 seconds after
            // which the cheat test sees the next chest's panel.
            Assert.False(IsActive("Canvas/select_panel"));

            // The icon of an active bonus shows the bonus's description as its hint.
            PointerEnter("Canvas/lumbercamp_speed_up");
            Assert.Equal("Trees are chopped twice as fast.", Find<Text>("Canvas/hint/text").text);
            Click("Canvas/back_button");
            WaitFor(MapScene.Name);

            // Loading the level afresh lets the bonus act on the level's objects.
            gc.GetSceneManager().LoadLevel(1);
            WaitFor("Level_1");
            Host.Frame();
            // The tree's first state works in 1 second while the house's stays at 3, so the
            // lumbercamp bonus speeds up only the chopping.
            Assert.Equal(1f, LevelObject("tree").StatesApi.GetStates[0].WorkTime);
            Assert.Equal(3f, LevelObject("house").StatesApi.GetStates[0].WorkTime);
        }

        [Fact]
        public void TheScreenshotButtonSavesAPngAndSaysWhere()
        {
            SavedProfiles("Anna");
            var gc = StartScene(ExtrasScenes.Bonuses);
            Click("Canvas/screenshot_button");
            // Saving hides the back button for the frame the picture is taken; the next frame
            // writes the file and brings the button back.
            Assert.False(IsActive("Canvas/back_button"));
            Host.Frame();

            // Single fails the test on no file as well as on more than one.
            var shot = Directory.GetFiles(gc.ImagesSavePath).Single();
            Assert.EndsWith(".png", shot);
            // The first four bytes are the start of the PNG signature, so the file really holds a
            // PNG, not just a PNG name.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shot).Take(4));
            Assert.True(IsActive("Canvas/back_button"));
            Assert.Equal("The screenshot is saved: " + shot, Find<Text>("Canvas/screenshot_text").text);
        }

        [Fact]
        public void BonusLevelsOpenAboveTheEditionsThresholdsOneBonusPerLevelAndTheLastGivesTheAward()
        {
            // A total of exactly 25500 fills the bar but opens no chest: the score must rise over
            // the threshold.
            SavedProfile(new[] { "Anna" }, new LevelStatistics(1) { BestScore = 25500 });
            var gc = StartScene(ExtrasScenes.Bonuses);
            Assert.False(gc.Profile.HasPendingBonus());
            Assert.False(IsActive("Canvas/select_panel"));
            Assert.Equal(1f, Find<Image>("Canvas/progress/bar").fillAmount);

            // the collector's edition asks for more
            gc.Config.IsCollection = true;
            // 29000 is over the standard edition's 25500 yet under the collector's first
            // threshold, so the edition flag alone decides whether a chest is pending.
            gc.Profile.SetLevelStats(1, new LevelStatistics(1) { BestScore = 29000 });
            Assert.False(gc.Profile.HasPendingBonus());
            gc.Config.IsCollection = false;
            Assert.True(gc.Profile.HasPendingBonus());

            gc.Profile.ActivateBonus(BonusTypes.MILL_SPEED_UP);
            // Activating the same bonus twice raises the bonus level only once, and the chest is
            // closed.
            gc.Profile.ActivateBonus(BonusTypes.MILL_SPEED_UP);
            Assert.Equal(1, gc.Profile.BonusLevel);
            Assert.False(gc.Profile.HasPendingBonus());

            // A score of 2000000 on level 2 passes every threshold, so each chest after the first
            // becomes pending in turn, one activation at a time.
            gc.Profile.SetLevelStats(2, new LevelStatistics(2) { BestScore = 2000000 });
            foreach (var chest in ExtrasScenes.Chests.Skip(1))
            {
                Assert.True(gc.Profile.HasPendingBonus());
                // The first bonus listed for each chest is taken.
                gc.Profile.ActivateBonus(chest[0]);
            }
            Assert.False(gc.Profile.HasPendingBonus());
            // Opening the last chest completes the all-bonuses award.
            Assert.True(gc.Profile.IsAwardCompleted(AwardType.ALL_BONUSES));
        }

        [Fact]
        public void TheCheatOpensEveryChestOneAfterAnother()
        {
            SavedProfiles("Anna");
            var gc = StartScenes.BuildGameController().GetComponent<GameController>();
            // The cheat flag goes on the controller before the bonus scene loads, which is why
            // StartScene, which loads the scene at once, is not used here.
            Host.SetField(gc, "_isGamePlayCheats", true);
            StartScenes.Register();
            Host.LoadScene(ExtrasScenes.Bonuses);
            Host.Frame();
            // With cheats on, keypad Enter reloads the bonus scene with a chest to open, although
            // the profile has no score.
            PressKey(KeyCode.KeypadEnter);
            WaitFor(ExtrasScenes.Bonuses);
            Host.Frame();

            Assert.True(IsActive("Canvas/select_panel"));
            Click("Canvas/select_panel/choice_1");
            Click("Canvas/select_panel/ok_button");
            // About 2.5 seconds after a pick, the next chest's panel comes up.
            Host.Run(2.5f, 0.1f);
            Assert.True(IsActive("Canvas/select_panel"));
            Assert.True(gc.Profile.IsBonusActive(BonusTypes.WORKER_SPEED_UP));
            // The next chest offers other bonuses: its first choice shows the fields cooldown
            // icon.
            Assert.Equal("icon_fields_cooldown_down", Find<Image>("Canvas/select_panel/choice_0").sprite.texture.name);
        }

        [Fact]
        public void TheBonusChapterOpensOnceLevel45IsWon()
        {
            // Any medal on level 45 is enough; 1 is the lowest.
            SavedProfile(new[] { "Anna" }, new LevelStatistics(45) { Medal = 1 });
            StartScene(MapScene.Name);
            Assert.True(Find<Button>("Canvas/bonus_chapter_button").interactable);
            Click("Canvas/bonus_chapter_button");
            // Once the chapter is open, clicking the button shows no tooltip.
            Assert.False(IsActive("Canvas/bonus_chapter_button/tooltip"));
        }
    }

    /// <summary>
    /// Awards: won by level results or by counted progress, announced by a panel on the game
    /// controller and shown in the awards scene.
    /// </summary>
    public class AwardTests : LevelTest
    {
        [Fact]
        public void TheGoldOfAFinishedLevelWinsAnAwardThePanelTellsOfItAndTheAwardsSceneShowsIt()
        {
            var gc = StartLevel();
            BuildTheHouse();
            // Finishing the level with 3 gold wins the gold award at once, while the wolf award
            // stays unwon.
            Host.Run(1f, 0.1f);

            Assert.True(gc.Profile.IsAwardCompleted(AwardType.GOLD_X));
            Assert.False(gc.Profile.IsAwardCompleted(AwardType.KILL_X_WOLFS));
            // The panel is a child of the game controller, not of the level, so it lives on across
            // scenes.
            var panel = gc.transform.Find("award_panel");
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("Gold digger", panel.Find("name").GetComponent<Text>().text);
            Assert.Equal("Finish a level with 3 gold.", panel.Find("description").GetComponent<Text>().text);
            // Seven seconds later the panel has hidden by itself.
            Host.Run(7f, 0.1f);
            Assert.False(panel.gameObject.activeSelf);

            gc.GetSceneManager().MoveToScene(ExtrasScenes.Awards, true);
            Host.Frame();
            Assert.Equal("award_gold", Find<Image>("Canvas/award_gold/icon").sprite.texture.name);
            // A locked award's icon has no sprite.
            Assert.Null(Find<Image>("Canvas/award_wolves/icon").sprite);
            PointerEnter("Canvas/award_wolves");
            // The hint comes up a frame after the pointer enters; leaving hides it at once.
            Host.Frame();
            Assert.True(IsActive("Canvas/hint"));
            Assert.Equal("Wolf hunter", Find<Text>("Canvas/hint/title").text);
            Assert.Equal("Drive away 2 wolves.", Find<Text>("Canvas/hint/text").text);
            PointerExit("Canvas/award_wolves");
            Assert.False(IsActive("Canvas/hint"));
        }

        [Fact]
        public void AnAwardIsWonOnceWhenItsCountIsReachedAndOnlyIfTheEditionHasIt()
        {
            SavedProfiles("Anna");
            var gc = StartGameController();
            var awards = gc.GetAwardsController();
            var panel = gc.transform.Find("award_panel").gameObject;

            // The wolf award needs a count of 2: the first step leaves it unwon, and the second
            // wins it and opens the panel.
            awards.AddAwardCollectableProgress(AwardCollectableType.KILL_X_WOLFS);
            Assert.False(gc.Profile.IsAwardCompleted(AwardType.KILL_X_WOLFS));
            awards.AddAwardCollectableProgress(AwardCollectableType.KILL_X_WOLFS);
            Assert.True(gc.Profile.IsAwardCompleted(AwardType.KILL_X_WOLFS));
            Host.Run(7f, 0.1f);
            Assert.False(panel.activeSelf);

            // After the win, neither a third step nor a direct completion reopens the panel,
            // though the count still rises to 3.
            awards.AddAwardCollectableProgress(AwardCollectableType.KILL_X_WOLFS);
            awards.SetAwardCompleted(AwardType.KILL_X_WOLFS);
            Host.Frame();
            Assert.False(panel.activeSelf);
            Assert.Equal(3, gc.Profile.GetCollectable(AwardCollectableType.KILL_X_WOLFS));

            // Under this config the pumpkin coach award is not in the edition, so completing it is
            // ignored and no panel opens.
            awards.SetAwardCompleted(AwardType.PUMPKIN_COACH);
            Assert.False(gc.Profile.IsAwardCompleted(AwardType.PUMPKIN_COACH));
            Host.Frame();
            Assert.False(panel.activeSelf);
        }
    }

    /// <summary>
    /// Cartoons: frames with text and speech bubbles, shown before or after levels, skippable, and
    /// replayable from the extras.
    /// </summary>
    public class CartoonTests : GameTest
    {
        [Fact]
        public void TheCartoonBeforeALevelPlaysItsFramesWithBubblesIsMarkedShownAndGoesOnToTheLevel()
        {
            SavedProfiles("Anna");
            var gc = StartScene(MapScene.Name);
            // A level whose cartoon has not been seen goes to the cartoon scene first.
            Click("Canvas/map/content_se/level_1");
            WaitFor(MapScene.Cartoon);
            Host.Frame();

            // The cartoon counts as shown as soon as its scene starts, before its frames have
            // played.
            Assert.True(gc.Profile.IsCartoonShown(MapScene.Cartoon));
            Assert.Equal("Once upon a time, in a faraway kingdom...", Find<Text>("Canvas/text").text);
            Assert.NotNull(Find<Transform>("Canvas/cartoon/cartoon_1(Clone)"));
            var bubble = Find<RectTransform>("Canvas/cartoon/bubble_default_left(Clone)");
            // Bubbles are placed by their anchored position in the canvas.
            Assert.Equal(new Vector2(480f, 270f), bubble.anchoredPosition);

            // After 10.5 seconds the cartoon is on its next frame: the old bubble is destroyed and
            // a new one made.
            Host.Run(10.5f, 0.1f);
            Assert.Equal("John set off to find his fortune!", Find<Text>("Canvas/text").text);
            Assert.Null(Find<Transform>("Canvas/cartoon").Find("bubble_default_left(Clone)"));
            Assert.NotNull(Find<Transform>("Canvas/cartoon/bubble_exclamation_right(Clone)"));

            // The next button at the end goes on to the level the cartoon came before.
            Click("Canvas/next_button");
            WaitFor("Level_1");
        }

        [Fact]
        public void SkippingACartoonGoesToTheMapOrFromAllCartoonsBackToTheExtras()
        {
            SavedProfiles("Anna");
            StartScene(MapScene.Cartoon);
            PressKey(KeyCode.Escape);
            WaitFor(MapScene.Name);
            Host.Frame();
            // A cartoon started on its own leads to the map on Esc, where the cartoon's own node
            // is shown.
            Assert.True(IsActive("Canvas/map/content_se/" + MapScene.Cartoon));

            Host.LoadScene(StartScenes.MainMenu);
            Host.Frame();
            Click("Canvas/main_menu/cartoons_button");
            WaitFor(ExtrasScenes.AllCartoons);
            Host.Frame();
            // Two clicks on next reach cartoon_2 and its text.
            Click("Canvas/next_button");
            Click("Canvas/next_button");
            Assert.Equal("And the winter came.", Find<Text>("Canvas/text").text);
            Assert.NotNull(Find<Transform>("Canvas/cartoon/cartoon_2(Clone)"));
            // Skip here returns to the main menu within the click's frame, and the menu opens on
            // its extras panel.
            Click("Canvas/skip_button");
            Assert.Equal(StartScenes.MainMenu, SceneManager.GetActiveScene().name);
            Host.Frame();
            Assert.True(IsActive("Canvas/extras_panel"));
        }
    }

    /// <summary>
    /// Collector's content: wallpapers saved in sizes, music tracks played and copied, and
    /// character texts; folders are opened through the system's opener.
    /// </summary>
    public class CollectorsContentTests : GameTest
    {
        /// <summary>
        /// Sets a toggle, which fires its handlers, then lets a frame go by so that what follows on
        /// the next frame shows.
        /// </summary>
        private static void Toggle(string path, bool on)
        {
            Find<Toggle>(path).isOn = on;
            Host.Frame();
        }

        // the folder the system's opener is asked to open as the button is clicked: a recording xdg-open first on the PATH
        private string OpenedFolder(string button)
        {
            // The bin folder and the recording file live under the test's temporary folder, which
            // is deleted after the test.
            var bin = Directory.CreateDirectory(Path.Combine(DataPath, "bin")).FullName;
            var opened = Path.Combine(DataPath, "opened");
            var opener = Path.Combine(bin, "xdg-open");
            // The script writes its first argument to a temporary file and then renames it, so the
            // file appears only once complete and the wait below never reads it half written.
            File.WriteAllText(opener, $"#!/bin/sh\nprintf %s \"$1\" > '{opened}.tmp' && mv '{opened}.tmp' '{opened}'\n");
            // Without the user execute bit the shell could not run the script.
            File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var path = Environment.GetEnvironmentVariable("PATH");
            // Placed first on the PATH, the script is the xdg-open that the game's process launch
            // finds.
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
            try
            {
                Click(button);
                // The opener runs in its own process, so the test polls for up to 5 seconds.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(opened), 5000));
                return File.ReadAllText(opened);
            }
            finally
            {
                // The PATH is restored even if the click or the wait fails, so later tests see the
                // real one.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void AWallpapersPreviewLoadsItAndEachSizeIsSavedToTheImagesFolder()
        {
            SavedProfiles("Anna");
            var gc = StartScene(ExtrasScenes.Collectors);
            // A wallpaper's button opens the preview with its image.
            Click("Canvas/wallpaper_2");

            Assert.True(IsActive("Canvas/wallpaper_view"));
            Assert.Equal("wallpaper_2", Find<Image>("Canvas/wallpaper_view/image").sprite.texture.name);
            Assert.Equal("Pick a size to save the wallpaper.", Find<Text>("Canvas/wallpaper_view/text").text);
            // Setting the wallpaper stays off until a size has been saved.
            Assert.False(Find<Button>("Canvas/wallpaper_view/set_button").enabled);

            // Each size toggle saves its own file, named after the wallpaper and the size, into
            // the images folder under the persistent data path that GameTest sets.
            Toggle("Canvas/wallpaper_view/toggle_16x9", true);
            Assert.True(File.Exists(Path.Combine(gc.ImagesSavePath, "wallpaper_2_16x9.jpg")));
            Assert.Equal("The wallpaper is saved in " + Path.Combine(DataPath, "persistent", "Images"), Find<Text>("Canvas/wallpaper_view/text").text);
            Assert.True(Find<Button>("Canvas/wallpaper_view/set_button").enabled);
            // A second size adds a file and keeps the first.
            Toggle("Canvas/wallpaper_view/toggle_5x4", true);
            Assert.Equal(new[] { "wallpaper_2_16x9.jpg", "wallpaper_2_5x4.jpg" }, Directory.GetFiles(gc.ImagesSavePath).Select(Path.GetFileName).OrderBy(n => n));
            // The folder button opens the images folder.
            Assert.Equal(gc.ImagesSavePath, OpenedFolder("Canvas/wallpaper_view/folder_button"));

            Click("Canvas/wallpaper_view/close_button");
            Click("Canvas/wallpaper_1");
            Assert.Equal("wallpaper_1", Find<Image>("Canvas/wallpaper_view/image").sprite.texture.name);
            // Opening another wallpaper resets the size toggles.
            Assert.False(Find<Toggle>("Canvas/wallpaper_view/toggle_16x9").isOn);
        }

        [Fact]
        public void ATrackPlaysOverTheMenuMusicTheNextFollowsItAndSavingCopiesIt()
        {
            SavedProfiles("Anna");
            var gc = StartScene(StartScenes.MainMenu);
            Click("Canvas/main_menu/collectors_button");
            WaitFor(ExtrasScenes.Collectors);
            Host.Frame();
            // The collector's scene has its own audio source for tracks, apart from the sound
            // manager's menu music.
            var music = Find<AudioSource>("Canvas/music");
            var menuMusic = gc.GetSoundManager().GetComponent<AudioSource>();
            Assert.Equal("Main theme", Find<Text>("Canvas/music/track_1/title").text);

            // Playing a track stops the menu music and turns the toggle's sprite to pause.
            Toggle("Canvas/music/track_1/play_toggle", true);
            Assert.True(music.isPlaying);
            Assert.Equal("track_1", music.clip.name);
            Assert.False(menuMusic.isPlaying);
            Assert.Equal("pause", Find<Image>("Canvas/music/track_1/play_toggle").sprite.texture.name);

            // By 3.5 seconds track_1 has ended and track_2 plays in its place, with the toggles
            // following.
            Host.Run(3.5f, 0.1f);
            Assert.Equal("track_2", music.clip.name);
            Assert.True(music.isPlaying);
            Assert.False(Find<Toggle>("Canvas/music/track_1/play_toggle").isOn);
            Assert.True(Find<Toggle>("Canvas/music/track_2/play_toggle").isOn);

            // Stopping the playing track brings the menu music back.
            Toggle("Canvas/music/track_2/play_toggle", false);
            Assert.False(music.isPlaying);
            Assert.True(menuMusic.isPlaying);

            Click("Canvas/music/track_2/save_button");
            // The copy is named by the track's title, not its clip name.
            Assert.True(File.Exists(Path.Combine(gc.AudioSavePath, "The map.mp3")));
            Assert.True(IsActive("Canvas/music/track_2/saved"));
            // Only the saved track shows the saved mark.
            Assert.False(IsActive("Canvas/music/track_1/saved"));
            Assert.Equal(gc.AudioSavePath, OpenedFolder("Canvas/music/folder_button"));
        }

        [Fact]
        public void ATrackThatCannotBeCopiedOpensTheErrorPanel()
        {
            SavedProfiles("Anna");
            StartScene(ExtrasScenes.Collectors);
            // A plain file named Music in the persistent data folder takes the path a Music folder
            // would need, so the copy fails; the game has to handle that itself, since GameTest
            // fails any test in which an exception is logged.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Music"), "");

            Click("Canvas/music/track_1/save_button");
            Assert.True(IsActive("Canvas/error_panel"));
            Assert.False(IsActive("Canvas/music/track_1/saved"));
        }

        [Fact]
        public void ACharactersButtonShowsItsNameAndOpensItsTextAndEscLeavesForTheExtras()
        {
            SavedProfiles("Anna");
            StartScene(StartScenes.MainMenu);
            Click("Canvas/main_menu/extras_button");
            // The characters button switches to the characters scene within a frame.
            Click("Canvas/extras_panel/characters_button");
            Host.Frame();
            Assert.Equal(ExtrasScenes.Characters, SceneManager.GetActiveScene().name);

            // Each character's button is labeled with its name.
            Assert.Equal("Olivia", Find<Text>("Canvas/olivia/button/text").text);
            Click("Canvas/john/button");
            Assert.True(IsActive("Canvas/overview_panel"));
            Assert.Equal("A young farmer who builds his own kingdom.", Find<Text>("Canvas/overview_panel/text").text);
            Click("Canvas/overview_panel/close_button");
            Click("Canvas/olivia/button");
            Assert.Equal("John's wife, who keeps the house.", Find<Text>("Canvas/overview_panel/text").text);

            // Esc while the overview is open stays in the scene; once the overview is closed, Esc
            // goes back to the main menu with the extras panel open.
            PressKey(KeyCode.Escape);
            Assert.Equal(ExtrasScenes.Characters, SceneManager.GetActiveScene().name);
            Click("Canvas/overview_panel/close_button");
            PressKey(KeyCode.Escape);
            Assert.Equal(StartScenes.MainMenu, SceneManager.GetActiveScene().name);
            Assert.True(IsActive("Canvas/extras_panel"));
        }
    }

    /// <summary>
    /// Puzzle pieces: found by clicking them in levels, then dragged onto the board in the
    /// collector's scene.
    /// </summary>
    public class PuzzleTests : LevelTest
    {
        [Fact]
        public void APieceFoundInALevelStaysGoneAndIsDraggedIntoItsPlaceOnThePuzzle()
        {
            var gc = StartLevel();
            var piece = Find<Transform>("Level/puzzle_piece").gameObject;
            // The click sets the flag at once, while the piece stays visible for about a second
            // before it goes.
            ClickObject(piece);
            Assert.True(gc.Profile.HasFlag("puzzle_piece_1"));
            Assert.True(piece.activeSelf);
            Host.Run(1.1f, 0.1f);
            Assert.False(piece.activeSelf);

            // Reloading the level shows that the found flag keeps the piece away.
            gc.GetSceneManager().LoadLevel(1);
            WaitFor("Level_1");
            Assert.False(IsActive("Level/puzzle_piece"));

            gc.GetSceneManager().MoveToScene(ExtrasScenes.Collectors, true);
            Host.Frame();
            // Piece 2 has not been found, so the board hides it; found piece 1 waits inside the
            // spawn zone, checked in the zone's own coordinates.
            Assert.False(IsActive("Canvas/puzzle/board/2"));
            var found = Find<RectTransform>("Canvas/puzzle/board/1");
            var spawn = Find<RectTransform>("Canvas/puzzle/spawn_zone");
            Assert.True(spawn.rect.Contains((Vector2)spawn.InverseTransformPoint(found.position)));

            // The spot is given in the board's local space and turned into world space to aim the
            // mouse.
            var place = found.parent.TransformPoint(ExtrasScenes.PuzzleSpots[0]);
            var data = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(found.gameObject, data, ExecuteEvents.beginDragHandler);
            // The drag follows the host's mouse position, not the event data; one unit above the
            // spot is too far to snap.
            Host.SetMousePosition(Camera.main.WorldToScreenPoint(place + new Vector3(0f, 1f)));
            ExecuteEvents.Execute(found.gameObject, data, ExecuteEvents.dragHandler);
            Assert.False(gc.Profile.HasFlag("puzzle_piece_1_placed"));
            Host.SetMousePosition(Camera.main.WorldToScreenPoint(place));
            ExecuteEvents.Execute(found.gameObject, data, ExecuteEvents.dragHandler);

            // On the spot the piece snaps to it exactly, is flagged placed and stops taking
            // raycasts, so it can no longer be dragged.
            Assert.True(gc.Profile.HasFlag("puzzle_piece_1_placed"));
            Assert.Equal(ExtrasScenes.PuzzleSpots[0], found.localPosition);
            Assert.False(found.GetComponent<Image>().raycastTarget);
        }
    }
}
