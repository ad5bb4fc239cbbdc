/*
 * Start-up tests that run the registered start scenes on the host: logo to loading to main menu,
 * and skipping a logo with a key. The first test steps until the main menu is active. Along the
 * way it records each scene load, the distinct logo sprites and the last loading bar fill, then
 * checks their order and the game controller's music.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void TheLogosShowInTurnThenTheLoadingSceneLoadsTheMainMenu()
        {
            StartScenes.Register();
            var scenes = new List<string>();
            // Subscribed before the logo loads, so the logo scene itself is recorded.
            SceneManager.sceneLoaded += (scene, mode) => scenes.Add(scene.name);
            Host.LoadScene(StartScenes.Logo);
            var logoImage = Object.FindObjectOfType<CLogoScene>().mainImage;
            var logosShown = new List<string>();
            float loadingFill = 0f;

            Host.RunUntil(() =>
            {
                // logoImage belongs to the logo scene, and the null check covers the time after
                // that scene is unloaded, since Unity compares a destroyed object equal to null.
                if (logoImage != null && logoImage.sprite != null && !logosShown.Contains(logoImage.sprite.name))
                    logosShown.Add(logoImage.sprite.name);
                var loading = Object.FindObjectOfType<CLoadingScene>();
                if (loading != null)
                    loadingFill = loading.ProgressBar.fillAmount;
                return SceneManager.GetActiveScene().name == StartScenes.MainMenu;
            }, 2000, 0.05f);

            // Only the first sighting of each sprite is added, so the list gives the order of
            // appearance.
            Assert.Equal(new[] { "logo2", "logo3" }, logosShown);
            Assert.Equal(new[] { StartScenes.Logo, StartScenes.Loading, StartScenes.MainMenu }, scenes);
            Assert.True(loadingFill > 0.9f);
            Assert.NotNull(Object.FindObjectOfType<CMainMenuScene>());
            Assert.Null(Object.FindObjectOfType<CLogoScene>());
            var gc = GameController.Instance;
            Assert.NotNull(gc);
            Assert.Equal("main_menu_theme", gc.GetSoundManager().CurrentMusic.name);
        }

        [Fact]
        public void AKeyPressSkipsTheLogo()
        {
            StartScenes.Register();
            Host.LoadScene(StartScenes.Logo);
            var logoImage = Object.FindObjectOfType<CLogoScene>().mainImage;
            Host.Frame();
            Assert.Equal("logo2", logoImage.sprite.name);

            // logo2 shows after one frame, and one frame after a Space press the image has moved
            // on to logo3.
            Host.PressKey(KeyCode.Space);
            Host.Frame();

            Assert.Equal("logo3", logoImage.sprite.name);
        }
    }
}
