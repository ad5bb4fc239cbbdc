/*
 * Builds the map scene on a 1920 by 1080 canvas driven by a MapSceneController. Level creates
 * every map button with its number, position and medal sprites. Minigame places one 300 units
 * below the level it follows and makes it unlock on that level. After both content objects are
 * filled, the finger, the level bubble, completion texts, tutorials and navigation buttons are
 * attached, and the canvas is activated last.
 */
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // The map as MapScene holds it: the standard levels 1-6 with a bonus level (61) that shows once level 1 is won
    // and opens once level 2 is, a minigame after each of levels 1-5, a cartoon before level 1 and one after it, and
    // the collector's-edition view with level 46 and the tournament after it.
    public static class MapScene
    {
        public const string Name = "MapScene";
        public const string Cartoon = "Cartoon_1";
        public const string AfterLevelCartoon = "Cartoon_2";

        /// <summary>
        /// Shared by every level button, in the order none, bronze, silver, gold, so the array
        /// index is the medal index; index 0 also serves as the selection sprite.
        /// </summary>
        public static readonly Sprite[] MedalSprites =
        {
            MakeSprite("medal_none"), MakeSprite("medal_bronze"), MakeSprite("medal_silver"), MakeSprite("medal_gold")
        };

        /// <summary>
        /// A 64 by 64 texture named after the sprite, with the pivot at its centre.
        /// </summary>
        public static Sprite MakeSprite(string name) =>
            Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));

        public static void Build()
        {
            var canvas = Ui.Canvas();
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            canvas.AddComponent<AudioSource>().clip = StartScenes.Clip("level_opened", 1f);
            var map = canvas.AddComponent<MapSceneController>();

            map.MapRect = Ui.Object("map", canvas).GetComponent<RectTransform>();
            // The map rect is also the rect that moves, so both fields point at one object.
            map.MoveRect = map.MapRect;
            map.ContentSE = Ui.Object("content_se", map.MapRect.gameObject);
            map.ContentCE = Ui.Object("content_ce", map.MapRect.gameObject, false);

            Road(map.ContentSE, 11);
            var levels = new List<MapButton>();
            for (int number = 1; number <= 6; number++)
                levels.Add(Level(map.ContentSE, number, new Vector2(-700f + (number - 1) * 280f, 0f)));
            levels[0].CartoonName = Cartoon;
            levels[0].AfterLevelCartoonName = AfterLevelCartoon;
            var bonus = Level(map.ContentSE, 61, new Vector2(-560f, 300f));
            bonus.IsBonus = true;
            // levels[0] is level 1 and levels[1] is level 2; the bonus level's visibility tracks
            // the first and its unlocking the second.
            bonus.gameObject.AddComponent<LevelVisibilityCondition_TargetLevelUnlocked>().TargetLevel = levels[0];
            bonus.gameObject.AddComponent<LevelUnlockCondition_TargetLevelUnlocked>().TargetLevel = levels[1];
            // Each minigame takes its number from MinigameScenes and follows levels[0] to
            // levels[4], so level 6 has none.
            Minigame(map.ContentSE, MinigameScenes.Cards, MINIGAME_TYPE.MG_CARDS, levels[0]);
            Minigame(map.ContentSE, MinigameScenes.Shooting, MINIGAME_TYPE.MG_SHOOTING, levels[1]);
            Minigame(map.ContentSE, MinigameScenes.Battleships, MINIGAME_TYPE.MG_BATTLESHIPS, levels[2]);
            Minigame(map.ContentSE, MinigameScenes.Race, MINIGAME_TYPE.MG_RACE, levels[3]);
            Minigame(map.ContentSE, MinigameScenes.Potions, MINIGAME_TYPE.MG_POTIONCRAFT, levels[4]);
            Ui.Button(Cartoon, map.ContentSE, null).gameObject.AddComponent<MapCartoonButton>();
            // levels[5] is level 6, the last standard level.
            map.LastSeLevelButton = levels[5];

            Road(map.ContentCE, 4);
            var collectors = Level(map.ContentCE, 46, new Vector2(0f, 0f));
            collectors.IsStandardEdition = false;
            // Both the level and its tournament are marked as not standard edition.
            Minigame(map.ContentCE, MinigameScenes.Tournament, MINIGAME_TYPE.MG_TOURNAMENT, collectors).IsStandardEdition = false;

            map.Finger = Ui.Object("finger", map.MapRect.gameObject);
            Ui.Add<Image>("image", map.Finger);
            map.Bubble = Bubble(canvas);
            map.CompleteSeText = Ui.Text("complete_se", canvas);
            map.CompleteCeText = Ui.Text("complete_ce", canvas);
            map.CollectLevelsTutor = Ui.Object("collect_levels_tutor", canvas, false);
            var tutorial = Ui.Object("bonus_levels_tutorial", canvas, false);
            tutorial.AddComponent<Canvas>();
            // The tutorial object gets its own Canvas before the CTutorialControl is added.
            map.BonusLevelsTutorial = tutorial.AddComponent<CTutorialControl>();
            map.SwitchViewButton = Ui.Button("switch_view_button", canvas, map.SwitchLevels);
            Ui.Button("play_button", canvas, map.PlayLastAvailableLevel);

            var sceneBubble = Ui.Add<MapSceneBubble>("scene_bubble", canvas);
            Ui.Text("text", sceneBubble.gameObject);
            Ui.Add<Image>("image", sceneBubble.gameObject);

            var chapter = Ui.Button("bonus_chapter_button", canvas, null);
            chapter.gameObject.AddComponent<Image>();
            chapter.gameObject.AddComponent<BonusChapterButton>().BonusChapterRequirementsTooltip = Ui.Object("tooltip", chapter.gameObject, false);
            var nav = canvas.AddComponent<SceneNavAdapter>();
            Ui.Button("main_menu_button", canvas, nav.MoveToMainMenuScene);
            Ui.Button("awards_button", canvas, nav.MoveToAwardsScene);

            canvas.SetActive(true);
        }

        private static void Road(GameObject content, int marks)
        {
            var road = Ui.Add<MapRoad>("road", content);
            for (int i = 0; i < marks; i++)
                Ui.Add<Image>("mark_" + i, road.gameObject).rectTransform.anchoredPosition = new Vector2(-700f + i * 1400f / (marks - 1), 0f);
        }

        // a minigame below the level that opens it
        private static MapButton Minigame(GameObject content, int number, MINIGAME_TYPE type, MapButton after)
        {
            // Positioned from the followed level's anchored position; after level 1 at (-700, 0)
            // the minigame lands at (-700, -300).
            var minigame = Level(content, number, ((RectTransform)after.transform).anchoredPosition + new Vector2(0f, -300f));
            minigame.MiniGameType = type;
            // The minigame unlocks on the level it follows, the same condition type the bonus
            // level uses.
            minigame.gameObject.AddComponent<LevelUnlockCondition_TargetLevelUnlocked>().TargetLevel = after;
            return minigame;
        }

        private static MapButton Level(GameObject content, int number, Vector2 position)
        {
            var button = Ui.Button("level_" + number, content, null);
            button.gameObject.AddComponent<Image>();
            ((RectTransform)button.transform).anchoredPosition = position;
            var level = button.gameObject.AddComponent<MapButton>();
            level.LevelNumber = number;
            level.SelectionSprite = MedalSprites[0];
            // All four medal sprites are copied into MedalToSprite under their index.
            for (int medal = 0; medal < MedalSprites.Length; medal++)
                level.MedalToSprite[medal] = MedalSprites[medal];
            return level;
        }

        // the level bubble with the parts MapBubble looks up by name
        private static GameObject Bubble(GameObject canvas)
        {
            var bubble = Ui.Object("bubble", canvas, false);
            var holder = Ui.Object("holder", bubble);
            Ui.Text("level_text", Ui.Object("level_holder", holder));
            Ui.Object("ok", Ui.Object("puzzle", holder));
            var pieces = Ui.Object("map_pieces", holder);
            for (int i = 0; i < 3; i++)
                Ui.Add<Image>("piece_" + i, pieces);
            Ui.Object("first_time_text", holder);
            // Each holder is a named object with one Text per given name, grouping the text parts
            // of one bubble stat.
            Holder(holder, "complete_holder", "complete_prefix", "complete_count", "complete_postfix");
            Holder(holder, "last_time_holder", "time_text", "time_value", "total_text", "total_value");
            Holder(holder, "best_time_holder", "best_time_text", "best_time_value");
            Holder(holder, "best_total_holder", "best_total_text", "best_total_value");
            Ui.Text("mini_game_name", holder);
            Ui.Text("mini_best_title", holder);
            Holder(holder, "bats_holder", "bats_text", "bats_value");
            Holder(holder, "ships_holder", "ships_text", "ships_value");
            Holder(holder, "horses_holder", "horses_text", "horses_value");
            Holder(holder, "race_holder", "race_score_text", "race_score_value");
            Holder(holder, "potions_holder", "potions_text", "potions_value");
            return bubble;
        }

        private static void Holder(GameObject parent, string name, params string[] texts)
        {
            // Created under the parent first, so the Text children are made inside it.
            var holder = Ui.Object(name, parent);
            foreach (var text in texts)
                Ui.Text(text, holder);
        }
    }
}
