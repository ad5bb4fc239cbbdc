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
            Host.RegisterScene(Logo, () =>
            {
                BuildGameController();
                BuildLogoScene();
            });
            Host.RegisterScene(Loading, BuildLoadingScene);
            Host.RegisterScene(MainMenu, BuildMainMenuScene);
        }

        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 2, 44100, false);

        public static GameObject BuildGameController()
        {
            var go = new GameObject("GameController");
            go.AddComponent<GameController>();
            go.AddComponent<CSceneManager>();
            var sounds = ScriptableObject.CreateInstance<SoundManagerConfig>();
            sounds.MainMenuTheme = Clip("main_menu_theme", 120f);
            sounds.MapTheme = Clip("map_theme", 120f);
            sounds.LevelsSounds = new SfxDictionary { { "level_theme_1", Clip("level_theme_1", 90f) }, { "level_theme_2", Clip("level_theme_2", 90f) } };
            sounds.SoundEffects = new SfxDictionary { { "click", Clip("click", 0.2f) }, { "coins", Clip("coins", 0.5f) } };
            go.AddComponent<CSoundManager>().Config = sounds;
            go.AddComponent<TextReplaceController>();
            go.AddComponent<CAwardsController>();
            go.AddComponent<CScreenResolutionController>();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.SetParent(go.transform);
            return go;
        }

        public static GameObject Canvas(string name)
        {
            var canvas = new GameObject(name, typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            return canvas;
        }

        public static T Ui<T>(string name, GameObject parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        public static void BuildLogoScene()
        {
            var canvas = Canvas("Canvas");
            var image = Ui<Image>("logo", canvas);
            var logo = new GameObject("LogoScene");
            logo.AddComponent<CLogoScene>().mainImage = image;
        }

        public static void BuildLoadingScene()
        {
            var canvas = Canvas("Canvas");
            var holder = new GameObject("images", typeof(RectTransform));
            holder.transform.SetParent(canvas.transform, false);
            for (int i = 1; i <= 3; i++)
                Ui<Image>("loading_image_" + i, holder).gameObject.SetActive(false);
            var loading = canvas.AddComponent<CLoadingScene>();
            loading.ProgressBar = Ui<Image>("progress_bar", canvas);
            loading.ImageHolder = holder;
        }

        public static void BuildMainMenuScene()
        {
            var canvas = Canvas("Canvas");
            var extras = Ui<Panel>("extras_panel", canvas);
            extras.gameObject.SetActive(false);
            canvas.AddComponent<CMainMenuScene>().ExtrasPanel = extras;
        }
    }
}
