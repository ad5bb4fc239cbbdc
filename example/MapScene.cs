using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // The map as MapScene holds it: the standard levels 1-3 with a bonus level (61) that shows once level 1 is won
    // and opens once level 2 is, a minigame, a cartoon (shown before level 1), and the collector's-edition view with level 46.
    public static class MapScene
    {
        public const string Name = "MapScene";
        public const string Cartoon = "Cartoon_1";

        public static readonly Sprite[] MedalSprites =
        {
            MakeSprite("medal_none"), MakeSprite("medal_bronze"), MakeSprite("medal_silver"), MakeSprite("medal_gold")
        };

        public static Sprite MakeSprite(string name) =>
            Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));

        public static void Build()
        {
            var canvas = Ui.Canvas();
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            canvas.AddComponent<AudioSource>().clip = StartScenes.Clip("level_opened", 1f);
            var map = canvas.AddComponent<MapSceneController>();

            map.MapRect = Ui.Object("map", canvas).GetComponent<RectTransform>();
            map.MoveRect = map.MapRect;
            map.ContentSE = Ui.Object("content_se", map.MapRect.gameObject);
            map.ContentCE = Ui.Object("content_ce", map.MapRect.gameObject, false);

            Road(map.ContentSE, 8);
            var level1 = Level(map.ContentSE, 1, new Vector2(-600f, 0f));
            level1.CartoonName = Cartoon;
            var level2 = Level(map.ContentSE, 2, new Vector2(-200f, 0f));
            var level3 = Level(map.ContentSE, 3, new Vector2(200f, 0f));
            var bonus = Level(map.ContentSE, 61, new Vector2(-400f, 300f));
            bonus.IsBonus = true;
            bonus.gameObject.AddComponent<LevelVisibilityCondition_TargetLevelUnlocked>().TargetLevel = level1;
            bonus.gameObject.AddComponent<LevelUnlockCondition_TargetLevelUnlocked>().TargetLevel = level2;
            var minigame = Level(map.ContentSE, 62, new Vector2(600f, 300f));
            minigame.MiniGameType = MINIGAME_TYPE.MG_CARDS;
            minigame.gameObject.AddComponent<LevelUnlockCondition_TargetLevelUnlocked>().TargetLevel = level3;
            Ui.Button(Cartoon, map.ContentSE, null).gameObject.AddComponent<MapCartoonButton>();
            map.LastSeLevelButton = level3;

            Road(map.ContentCE, 4);
            Level(map.ContentCE, 46, new Vector2(0f, 0f)).IsStandardEdition = false;

            map.Finger = Ui.Object("finger", map.MapRect.gameObject);
            Ui.Add<Image>("image", map.Finger);
            map.Bubble = Bubble(canvas);
            map.CompleteSeText = Ui.Text("complete_se", canvas);
            map.CompleteCeText = Ui.Text("complete_ce", canvas);
            map.CollectLevelsTutor = Ui.Object("collect_levels_tutor", canvas, false);
            var tutorial = Ui.Object("bonus_levels_tutorial", canvas, false);
            tutorial.AddComponent<Canvas>();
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

        private static MapButton Level(GameObject content, int number, Vector2 position)
        {
            var button = Ui.Button("level_" + number, content, null);
            button.gameObject.AddComponent<Image>();
            ((RectTransform)button.transform).anchoredPosition = position;
            var level = button.gameObject.AddComponent<MapButton>();
            level.LevelNumber = number;
            level.SelectionSprite = MedalSprites[0];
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
            var holder = Ui.Object(name, parent);
            foreach (var text in texts)
                Ui.Text(text, holder);
        }
    }
}
