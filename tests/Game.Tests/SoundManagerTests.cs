/*
 * Tests for the sound manager reached through a started game controller. They cover effect sources
 * while the in-game menu object is active, how sound and music volumes spread, choosing music
 * clips by name, and volumes taken from the player profile.
 */
using Example;
using game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SoundManagerTests : GameTest
    {
        [Fact]
        public void TheInGameMenuPausesEverySoundWhileItIsOpen()
        {
            var sound = StartGameController().GetSoundManager();
            // The menu is created and deactivated before the source plays, so the sound starts
            // with the menu closed and any pause here comes only from activating the menu
            // afterwards.
            var menu = new GameObject("in_game_menu").AddComponent<InGameMenu>();
            menu.gameObject.SetActive(false);
            var source = sound.AttachSfxAudioSource(new GameObject("well"));
            source.clip = StartScenes.Clip("bucket", 1f);
            source.Play();

            // The clip lasts 1 second, yet after 2 seconds with the menu open the source still
            // reports playing, so its playback did not run out meanwhile. After the menu closes,
            // 1.5 seconds is enough for the rest of the clip to finish.
            menu.gameObject.SetActive(true);
            Host.Run(2f, 0.1f);
            Assert.True(source.isPlaying);

            menu.gameObject.SetActive(false);
            Host.Run(1.5f, 0.1f);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void TheSoundVolumeReachesEveryEffectSourceAndTheMusicVolumeOnlyTheMusic()
        {
            var sound = StartGameController().GetSoundManager();
            var before = sound.AttachSfxAudioSource(new GameObject("mill"));

            // before is attached ahead of the change and after is attached behind it, so the first
            // check shows a new volume reaching existing sources and the second shows new sources
            // taking the current value. Setting music to 0.6 leaves both at 0.3.
            sound.SetSoundVolume(0.3f);
            sound.SetMusicVolume(0.6f);
            var after = sound.AttachSfxAudioSource(new GameObject("farm"));

            Assert.Equal(0.3f, before.volume);
            Assert.Equal(0.3f, after.volume);
            Assert.Equal(0.6f, sound.MusicVolume);
        }

        [Fact]
        public void MusicIsStartedByNameOrAtRandomAndAnUnknownNameKeepsTheCurrentOne()
        {
            var sound = StartGameController().GetSoundManager();

            sound.StartMusicClip("level_theme_2");
            Assert.Equal("level_theme_2", sound.CurrentMusic.name);

            // An unknown name leaves the previous clip in CurrentMusic instead of clearing it.
            sound.StartMusicClip("no_such_theme");
            Assert.Equal("level_theme_2", sound.CurrentMusic.name);

            // "random" picks some level theme, so only the name prefix can be asserted.
            sound.StartMusicClip("random");
            Assert.StartsWith("level_theme_", sound.CurrentMusic.name);
        }

        [Fact]
        public void TheVolumesComeFromTheProfile()
        {
            var gc = StartScenes.BuildGameController().GetComponent<GameController>();
            gc.GetProfileManager().CreateProfile("Anna");
            gc.Profile.MusicVolume = 0.25f;
            gc.Profile.SoundVolume = 0.5f;

            // The profile is changed after the controller is built, and one frame passes before
            // the check, by which point the sound manager must hold the profile values.
            Host.Frame();

            Assert.Equal(0.25f, gc.GetSoundManager().MusicVolume);
            Assert.Equal(0.5f, gc.GetSoundManager().SoundVolume);
        }
    }
}
