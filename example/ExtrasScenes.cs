/*
 * Builds each extras scene in code and hands its builder to Host under the scene's name, so
 * Register has to run before any of these scenes is loaded. Each builder makes a canvas, adds the
 * scene's component, fills its fields with the buttons, texts and images it needs, and activates
 * the canvas as its last step. Chests and AwardList are built once, when the class is first used,
 * and the bonus and award builders read them. The cartoon scenes instead make new CartoonSO
 * objects through Cartoon on every build. Some fields are set through Host.SetField by a name
 * string, so those strings must match the components' field names.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // The scenes of the extras as their scene files hold them: the bonus chests, the awards, the characters, the
    // cartoons, and the collector's content (wallpapers, music and the puzzle).
    public static class ExtrasScenes
    {
        /// <summary>
        /// the scene names Register uses; MapScene.Cartoon and MapScene.AfterLevelCartoon name the
        /// two single-cartoon scenes registered there
        /// </summary>
        public const string Bonuses = "BonusScene";
        public const string Awards = "AwardsScene";
        public const string Characters = "CharactersScene";
        public const string AllCartoons = "AllCartoons";
        public const string Collectors = "CollectorsContent";

        // a chest for each of the nine bonus levels, with a bonus to pick in each of its two slots
        public static readonly BonusTypes[][] Chests = ChestsOf(BonusTypes.LUMBERCAMP_SPEED_UP, BonusTypes.WORKER_SPEED_UP);

        // the awards of the edition: two wolves killed, the gold of a level, every bonus picked
        public static readonly List<AwardInfo> AwardList = new List<AwardInfo>
        {
            Award(AwardType.KILL_X_WOLFS, "Award_wolves", AwardCollectableType.KILL_X_WOLFS, 2),
            Award(AwardType.GOLD_X, "Award_gold", AwardCollectableType.NONE, 3),
            Award(AwardType.ALL_BONUSES, "Award_bonuses", AwardCollectableType.NONE, 1)
        };

        // where the puzzle's pieces of levels 1 and 2 belong on the board
        public static readonly Vector3[] PuzzleSpots = { new Vector3(-200f, 0f), new Vector3(200f, 0f) };

        /// <summary>
        /// Cartoon is called inside each lambda, so every build of a cartoon scene makes new
        /// CartoonSO objects; AllCartoons gets both cartoons in order, the first with two frames
        /// and the second with one
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene(Bonuses, BuildBonusScene);
            Host.RegisterScene(Awards, BuildAwardScene);
            Host.RegisterScene(Characters, BuildCharactersScene);
            Host.RegisterScene(MapScene.Cartoon, () => BuildCartoonScene(Cartoon("cartoon_1", "Cartoon_1_1", "Cartoon_1_2")));
            Host.RegisterScene(MapScene.AfterLevelCartoon, () => BuildCartoonScene(Cartoon("cartoon_2", "Cartoon_2_1")));
            Host.RegisterScene(AllCartoons, () => BuildCartoonScene(Cartoon("cartoon_1", "Cartoon_1_1", "Cartoon_1_2"), Cartoon("cartoon_2", "Cartoon_2_1")));
            Host.RegisterScene(Collectors, BuildCollectorsContent);
        }

        // the given bonuses first, then the others in their order
        private static BonusTypes[][] ChestsOf(params BonusTypes[] first)
        {
            // Concat keeps the given bonuses in front and Except drops them from the full list, so
            // neither appears twice; for the call above types starts with LUMBERCAMP_SPEED_UP and
            // WORKER_SPEED_UP, followed by the rest in the order Enum.GetValues returns them
            var types = first.Concat(((BonusTypes[])System.Enum.GetValues(typeof(BonusTypes))).Except(first)).ToArray();
            // chest c takes entries 2c and 2c+1, so chest 0 gets the two given bonuses and chest 8
            // gets entries 16 and 17; the enum needs at least 18 values, or the indexing throws
            return Enumerable.Range(0, 9).Select(chest => new[] { types[2 * chest], types[2 * chest + 1] }).ToArray();
        }

        private static AwardInfo Award(AwardType type, string key, AwardCollectableType collectable, int amount)
        {
            // each award is a ScriptableObject made in memory; its sprite name is the key in lower
            // case, so Award_wolves is passed to MapScene.MakeSprite as award_wolves
            var award = ScriptableObject.CreateInstance<AwardInfo>();
            award.Name = type;
            award.TranslationKey = key;
            award.AwardCollectableType = collectable;
            award.CollectableAmount = amount;
            award.AwardSprite = MapScene.MakeSprite(key.ToLower());
            return award;
        }

        // the panel on the GameController's object that tells of an award just won
        public static AwardPanel AwardPanel(GameObject parent)
        {
            // the panel is created under the caller's parent, and the image and the two texts are
            // created under the panel's own object, so they sit in its hierarchy
            var panel = Ui.Add<AwardPanel>("award_panel", parent, false);
            Host.SetField(panel, "_awardImage", Ui.Add<Image>("image", panel.gameObject));
            Host.SetField(panel, "_awardName", Ui.Text("name", panel.gameObject));
            Host.SetField(panel, "_awardDescription", Ui.Text("description", panel.gameObject));
            return panel;
        }

        // the chests with their bonuses (shown once picked), the panel to pick one, the progress to the next chest
        private static void BuildBonusScene()
        {
            var canvas = Ui.Canvas();
            canvas.AddComponent<AudioSource>().clip = StartScenes.Clip("bonus_activated", 1f);
            var scene = canvas.AddComponent<BonusScene>();
            var nav = canvas.AddComponent<SceneNavAdapter>();
            canvas.AddComponent<CLevelCheats>().cheatsResources = new Sprite[0];
            var select = Ui.Panel<BonusSelectPanel>("select_panel", canvas, canvas.AddComponent<Panel>());
            select.ChoiceButtons = new List<Button>();
            // two choice buttons, one per slot of a chest, stored in ChoiceButtons in slot order
            for (int i = 0; i < 2; i++)
            {
                // slot copies i for the listener; a for loop shares one i across all passes, so
                // capturing i itself would make both buttons call Select(2)
                int slot = i;
                var choice = Ui.Add<Button>("choice_" + i, select.gameObject);
                choice.gameObject.AddComponent<Image>();
                Ui.Object("lid", choice.gameObject);
                choice.onClick.AddListener(() => select.Select(slot));
                select.ChoiceButtons.Add(choice);
            }
            select.Description = Ui.Text("description", select.gameObject);
            select.SelectButton = Ui.Button("ok_button", select.gameObject, select.ConfirmSelection);
            scene.BonusSelectPanel = select;

            // each of the nine chests yields two BonusItems named after their bonus; BonusGroup
            // counts chests from 1, so chest 0 is group 1 and chest 8 is group 9
            for (int chest = 0; chest < Chests.Length; chest++)
            {
                foreach (var type in Chests[chest])
                {
                    var item = Ui.Add<BonusItem>(type.ToString().ToLower(), canvas);
                    item.Type = type;
                    item.BonusGroup = chest + 1;
                    // the same lower-case name feeds the keys, e.g. WORKER_SPEED_UP gives
                    // Bonus_worker_speed_up and icon_worker_speed_up
                    item.DescriptionKey = "Bonus_" + type.ToString().ToLower();
                    item.InterfaceIcon = MapScene.MakeSprite("icon_" + type.ToString().ToLower());
                    Ui.Add<Image>("image", item.gameObject);
                    item.GlowImage = Ui.Add<Image>("glow", item.gameObject);
                    item.GlowImage.enabled = false;
                    // the hint position sits 100 units above its item
                    Ui.Object("hint_pos", item.gameObject).transform.localPosition = new Vector3(0f, 100f);
                    var pointer = item.gameObject.AddComponent<PointerInterface>();
                    // PointerInterface's enter and exit events are passed on to the item, and the
                    // event argument is ignored
                    pointer.PointerEnter.AddListener(_ => item.OnPointerEnter());
                    pointer.PointerExit.AddListener(_ => item.OnPointerExit());
                }
            }

            // the activation effect and the hint are created with false passed, and the hint gets
            // a text child
            scene.BonusActivationEffect = Ui.Object("activation_effect", canvas, false);
            scene.BonusHint = Ui.Object("hint", canvas, false);
            Ui.Text("text", scene.BonusHint);
            scene.ProgressBarGameObject = Ui.Object("progress", canvas);
            scene.ProgressBar = Ui.Add<Image>("bar", scene.ProgressBarGameObject);
            scene.ProgressBatText = Ui.Text("text", scene.ProgressBarGameObject);
            scene.ScreenshotText = Ui.Text("screenshot_text", canvas);
            scene.ScreenshotText.gameObject.SetActive(false);
            scene.ScreenshotButton = Ui.Button("screenshot_button", canvas, scene.MakeScreenshot);
            // back goes through the SceneNavAdapter added to this same canvas
            scene.BackButton = Ui.Button("back_button", canvas, nav.BackFromBonusScene);
            // the canvas is activated only after every field above is set
            canvas.SetActive(true);
        }

        // an award's place: its icon, dark until it is won, and its hint under the pointer
        private static void BuildAwardScene()
        {
            var canvas = Ui.Canvas();
            var scene = canvas.AddComponent<AwardScene>();
            // one hint object with a title and a text is shared by every award place
            var hint = Ui.Object("hint", canvas, false);
            Ui.Text("title", hint);
            Ui.Text("text", hint);
            Host.SetField(scene, "_awardHint", hint);
            var awards = new AwardObjectToInfoDict();
            foreach (var award in AwardList)
            {
                // each award gets an object named by its key in lower case, e.g. award_gold, with
                // a PointerInterface and an icon child; the dictionary maps that object back to
                // its AwardInfo
                var place = Ui.Object(award.TranslationKey.ToLower(), canvas);
                place.AddComponent<PointerInterface>();
                Ui.Add<Image>("icon", place);
                awards[place] = award;
            }
            Host.SetField(scene, "_awardObjectToInfoDict", awards);
            canvas.SetActive(true);
        }

        // a page for each character: its button with the name, which opens the character's text
        private static void BuildCharactersScene()
        {
            var canvas = Ui.Canvas();
            var scene = canvas.AddComponent<CharactersScene>();
            // one overview panel serves both characters; its close button calls Panel.Close
            scene.CharacterOverviewPanel = Ui.Panel<Panel>("overview_panel", canvas, canvas.AddComponent<Panel>());
            scene.CharacterOverviewText = Ui.Text("text", scene.CharacterOverviewPanel.gameObject);
            Ui.Button("close_button", scene.CharacterOverviewPanel.gameObject, scene.CharacterOverviewPanel.Close);
            // the name feeds every key: John gives the object john, the name key John and the
            // description key John_desc
            foreach (var name in new[] { "John", "Olivia" })
            {
                var holder = Ui.Add<CharacterItemHolder>(name.ToLower(), canvas);
                var character = ScriptableObject.CreateInstance<CharacterItem>();
                character.NameKey = name;
                character.DescKey = name + "_desc";
                Host.SetField(holder, "_characterItem", character);
                Host.SetField(holder, "_characterParentRect", Ui.Object("character", holder.gameObject).GetComponent<RectTransform>());
                // the button gets no click callback here; its Text is looked up with
                // includeInactive true, so an inactive label is still found
                Host.SetField(holder, "_buttonText", Ui.Button("button", holder.gameObject, null).GetComponentInChildren<Text>(true));
            }
            canvas.SetActive(true);
        }

        // a cartoon: its animation, and a frame for each text, the first with a bubble on the left, the others on the right
        private static CartoonSO Cartoon(string name, params string[] texts)
        {
            var cartoon = ScriptableObject.CreateInstance<CartoonSO>();
            // the animation prefab comes from Host.NewPrefab with a RectTransform and is given an
            // Animator
            cartoon.AnimationPrefab = Host.NewPrefab(name, typeof(RectTransform));
            cartoon.AnimationPrefab.AddComponent<Animator>();
            cartoon.Frames = new List<CartoonFrame>();
            // Cartoon("cartoon_1", "Cartoon_1_1", "Cartoon_1_2") adds two frames: Cartoon_1_1 with
            // a DEFAULT_LEFT bubble and Cartoon_1_2 with an EXCLAMATION_RIGHT bubble, each at
            // (0.25, 0.25); with no texts, Frames stays empty
            for (int i = 0; i < texts.Length; i++)
            {
                var type = i == 0 ? CCartoonScene.BubbleType.DEFAULT_LEFT : CCartoonScene.BubbleType.EXCLAMATION_RIGHT;
                cartoon.Frames.Add(new CartoonFrame { TranslationKey = texts[i], Bubbles = new List<BubbleData> { new BubbleData { Type = type, BubblePos = new Vector2(0.25f, 0.25f) } } });
            }
            return cartoon;
        }

        private static void BuildCartoonScene(params CartoonSO[] cartoons)
        {
            var canvas = Ui.Canvas();
            var scene = canvas.AddComponent<CCartoonScene>();
            // the cartoons are handed to the scene in the order passed, with level_theme_1 as its
            // music clip
            scene.Cartoons = new List<CartoonSO>(cartoons);
            scene.MusicClip = "level_theme_1";
            // the cartoon area is 1920 by 1080; the cast below requires the transform to be a
            // RectTransform
            scene.CartoonTransform = Ui.Object("cartoon", canvas).transform;
            ((RectTransform)scene.CartoonTransform).sizeDelta = new Vector2(1920f, 1080f);
            scene.Text = Ui.Text("text", canvas);
            // one bubble prefab for each of the two types Cartoon uses, so every frame's bubble
            // type has an entry in BubbleDict
            foreach (var type in new[] { CCartoonScene.BubbleType.DEFAULT_LEFT, CCartoonScene.BubbleType.EXCLAMATION_RIGHT })
                scene.BubbleDict[type] = Host.NewPrefab("bubble_" + type.ToString().ToLower(), typeof(RectTransform));
            Ui.Button("next_button", canvas, scene.Skip);
            Ui.Button("skip_button", canvas, scene.SkipAll);
            canvas.SetActive(true);
        }

        // the wallpapers' previews and the view that saves one, the music list, and the puzzle of the pieces found
        // in the levels; the canvas is laid over the camera's view
        private static void BuildCollectorsContent()
        {
            var canvas = Ui.Canvas();
            // a scale of 10/1080, about 0.00926, makes 1080 canvas units span 10 world units
            canvas.transform.localScale = Vector3.one * (10f / 1080f);
            // this Panel on the canvas is passed to both the wallpaper view and the error panel
            // below
            var hud = canvas.AddComponent<Panel>();
            var nav = canvas.AddComponent<SceneNavAdapter>();
            Ui.Button("back_button", canvas, nav.MoveToMainMenuSceneExtras);

            var viewPanel = Ui.Panel<Panel>("wallpaper_view", canvas, hud);
            // one WallpaperView serves every preview; each preview's click calls OpenWallpaperView
            // with the view and item set on it
            var view = viewPanel.gameObject.AddComponent<WallpaperView>();
            Host.SetField(view, "_wallpaperImage", Ui.Add<Image>("image", viewPanel.gameObject));
            Host.SetField(view, "_toggle16X9", Ui.Add<Toggle>("toggle_16x9", viewPanel.gameObject));
            Host.SetField(view, "_toggle5X4", Ui.Add<Toggle>("toggle_5x4", viewPanel.gameObject));
            Host.SetField(view, "_text", Ui.Text("text", viewPanel.gameObject));
            Host.SetField(view, "_setWallpaperButton", Ui.Button("set_button", viewPanel.gameObject, view.SetWallpaper));
            Ui.Button("folder_button", viewPanel.gameObject, view.GoToFolder);
            Ui.Button("close_button", viewPanel.gameObject, viewPanel.Close);
            // two wallpapers, each with a preview sprite and two paths, e.g. wallpaper 1 at
            // wallpapers/16x9/wallpaper_1.png and wallpapers/5x4/wallpaper_1.png
            for (int i = 1; i <= 2; i++)
            {
                var item = ScriptableObject.CreateInstance<WallpaperItem>();
                item.Preview = MapScene.MakeSprite("wallpaper_preview_" + i);
                item.Path16X9 = $"wallpapers/16x9/wallpaper_{i}.png";
                item.Path5X4 = $"wallpapers/5x4/wallpaper_{i}.png";
                // the button gets no callback when created; its click listener is added below
                var button = Ui.Button("wallpaper_" + i, canvas, null);
                button.gameObject.AddComponent<Image>().sprite = item.Preview;
                var preview = button.gameObject.AddComponent<WallpaperPreview>();
                preview.WallpaperView = view;
                preview.WallpaperItem = item;
                button.onClick.AddListener(preview.OpenWallpaperView);
            }

            // the music list has its own AudioSource, while its error panel is placed on the
            // canvas rather than inside the list
            var music = Ui.Object("music", canvas);
            music.AddComponent<AudioSource>();
            var list = music.AddComponent<MusicListCe>();
            list.ErrorPanel = Ui.Panel<Panel>("error_panel", canvas, hud);
            Ui.Button("ok_button", list.ErrorPanel.gameObject, list.ErrorPanel.Close);
            Ui.Button("folder_button", music, list.GoToFolder);
            // two tracks, e.g. track 1 with title key Track_1 and streaming path music/track_1.mp3
            for (int i = 1; i <= 2; i++)
            {
                var item = Ui.Add<MusicListItem>("track_" + i, music);
                item.TrackDataItem = ScriptableObject.CreateInstance<MusicTrackItem>();
                item.TrackDataItem.MusicTrack = StartScenes.Clip("track_" + i, 3f);
                item.TrackDataItem.TitleKey = "Track_" + i;
                item.TrackDataItem.StreamingAssetsPath = $"music/track_{i}.mp3";
                Ui.Text("title", item.gameObject);
                var toggle = Ui.Add<Toggle>("play_toggle", item.gameObject);
                toggle.gameObject.AddComponent<Image>();
                Host.SetField(item, "_toggle", toggle);
                // the toggle's on sprite is pause and its off sprite is play
                Host.SetField(item, "_toggleOnSprite", MapScene.MakeSprite("pause"));
                Host.SetField(item, "_toggleOffSprite", MapScene.MakeSprite("play"));
                Host.SetField(item, "_uploadMarker", Ui.Object("saved", item.gameObject, false));
                Ui.Button("save_button", item.gameObject, null);
            }

            var puzzle = Ui.Object("puzzle", canvas);
            // the board is 800 by 600, spanning -400 to 400 across; the spawn zone, centred at x
            // -750 and 200 wide, spans -850 to -650, to the left of the board, and the 1900 by
            // 1000 move zone covers both
            var board = Ui.Object("board", puzzle);
            ((RectTransform)board.transform).sizeDelta = new Vector2(800f, 600f);
            var spawn = Ui.Object("spawn_zone", puzzle).GetComponent<RectTransform>();
            spawn.anchoredPosition = new Vector2(-750f, 0f);
            spawn.sizeDelta = new Vector2(200f, 600f);
            var move = Ui.Object("move_zone", puzzle).GetComponent<RectTransform>();
            move.sizeDelta = new Vector2(1900f, 1000f);
            var particles = Ui.Add<ParticleSystem>("placed_particles", puzzle);
            // one piece per entry of PuzzleSpots, named by its level: piece 1 at (-200, 0) and
            // piece 2 at (200, 0); they share one spawn zone, one move zone and one particle
            // system
            for (int level = 1; level <= PuzzleSpots.Length; level++)
            {
                var piece = Ui.Object(level.ToString(), board);
                piece.AddComponent<Image>();
                piece.transform.localPosition = PuzzleSpots[level - 1];
                var ui = piece.AddComponent<PuzzlePieceUI>();
                ui.PuzzleSpawnZone = spawn;
                ui.PuzzleMoveZone = move;
                ui.SetInPlaceParticles = particles;
            }
            canvas.SetActive(true);
        }
    }
}
