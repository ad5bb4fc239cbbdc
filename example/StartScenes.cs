/*
 * Registers a builder for each start scene with Host and builds each scene's objects in code as
 * its scene file holds them. The logo scene's builder first makes the GameController object with
 * its managers, sounds, awards and camera, then the logo canvas. The loading canvas is filled
 * while it is inactive and switched on last. Register also registers the main menu, map, level,
 * minigame and extras scenes.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // The scenes of the start as their scene files hold them: the GameController object with its managers and the
    // logo (the first scene), then the loading scene and the main menu.
    public static class StartScenes
    {
        public const string Logo = "LogoScene";
        public const string Loading = "LoadingScene";
        public const string MainMenu = "MainMenuScene";

        public static void Register()
        {
            // GameController is built before the logo canvas, so its managers already exist when
            // the logo's objects are made.
            Host.RegisterScene(Logo, () =>
            {
                BuildGameController();
                BuildLogoScene();
            });
            Host.RegisterScene(Loading, BuildLoadingScene);
            Host.RegisterScene(MainMenu, MainMenuScene.Build);
            MainMenuScene.RegisterWalkthroughs();
            Host.RegisterScene(MapScene.Name, MapScene.Build);
            // Each level number gets its own scene registration.
            foreach (var level in LevelScene.Numbers)
                LevelScene.Register(level);
            MinigameScenes.Register();
            ExtrasScenes.Register();
        }

        /// <summary>
        /// A silent stereo clip at 44100 Hz: 0.5 seconds gives 22050 samples, 0.2 seconds gives
        /// 8820.
        /// </summary>
        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 2, 44100, false);

        public static GameObject BuildGameController()
        {
            var go = new GameObject("GameController");
            go.AddComponent<GameController>().Config.GameCursor = new Texture2D(32, 32) { name = "game_cursor" };
            go.AddComponent<CSceneManager>();
            var sounds = ScriptableObject.CreateInstance<SoundManagerConfig>();
            sounds.MainMenuTheme = Clip("main_menu_theme", 120f);
            sounds.MapTheme = Clip("map_theme", 120f);
            // Level themes are looked up by name, like the effects below.
            sounds.LevelsSounds = new SfxDictionary { { "level_theme_1", Clip("level_theme_1", 90f) }, { "level_theme_2", Clip("level_theme_2", 90f) } };
            sounds.SoundEffects = new SfxDictionary { { "click", Clip("click", 0.2f) } };
            // The other effects are half-second clips added to the same dictionary as the click.
            foreach (var name in new[] { "coins", "add_resource", "button", "goblin_dwindle", "goblin_enlarge", "place_ship", "poison_cloud",
                         "stamp", "teleport", "worker_in", "worker_scared" })
                sounds.SoundEffects.Add(name, Clip(name, 0.5f));
            go.AddComponent<CSoundManager>().Config = sounds;
            go.AddComponent<TextReplaceController>();
            var awards = ScriptableObject.CreateInstance<AwardsConfig>();
            awards.Awards = ExtrasScenes.AwardList;
            // Private fields are set the way the inspector would set them; the awards list is the
            // one ExtrasScenes holds.
            Host.SetField(go.GetComponent<GameController>(), "_awardsConfig", awards);
            Host.SetField(go.AddComponent<CAwardsController>(), "_awardPanel", ExtrasScenes.AwardPanel(go));
            go.AddComponent<CScreenResolutionController>();
            // The MainCamera tag lets Camera.main find it; as a child of GameController it goes
            // wherever that object goes.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.SetParent(go.transform);
            return go;
        }

        public static void BuildLogoScene()
        {
            // Unlike the loading canvas, the logo canvas is active from the start.
            var canvas = Ui.Canvas(true);
            canvas.AddComponent<CLogoScene>().mainImage = Ui.Add<Image>("logo", canvas);
        }

        public static void BuildLoadingScene()
        {
            var canvas = Ui.Canvas();
            var holder = Ui.Object("images", canvas);
            // Three images, named loading_image_1 to loading_image_3, all start inactive.
            for (int i = 1; i <= 3; i++)
                Ui.Add<Image>("loading_image_" + i, holder, false);
            var loading = canvas.AddComponent<CLoadingScene>();
            loading.ProgressBar = Ui.Add<Image>("progress_bar", canvas);
            loading.ImageHolder = holder;
            // Awake runs only when the object first becomes active, so CLoadingScene finds
            // ProgressBar and ImageHolder already set.
            canvas.SetActive(true);
        }
    }
}
