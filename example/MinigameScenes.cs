/*
 * Builds each minigame scene in code and registers its builder with Host under a level name. Each
 * builder creates an inactive root or canvas, adds the game's controller and fills its fields.
 * Private fields are set through Host.SetField, and private nested types are made through
 * Serialized. Activating the root is always the last step, so the components' Awake and OnEnable
 * see a finished hierarchy. At and Box place objects and give them square colliders. ResultPanel
 * builds the result panel that five of the six games share; the tournament makes its own on its
 * Final message.
 */
using System.Collections.Generic;
using CardGame;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    // The minigames' scenes as they hold them: the game's controller, its prefabs, its interface and the result panel.
    public static class MinigameScenes
    {
        /// <summary>
        /// Register prefixes each id with "Level_" to make the scene name, so Cards is registered
        /// as "Level_101". The ids need not follow declaration order: Tournament (401) sits after
        /// Potions (601).
        /// </summary>
        public const int Cards = 101;
        public const int Shooting = 201;
        public const int Battleships = 301;
        public const int Race = 501;
        public const int Potions = 601;
        public const int Tournament = 401;

        public static void Register()
        {
            // The builder methods themselves are passed, not their results, so nothing is built
            // here.
            Host.RegisterScene("Level_" + Cards, BuildCards);
            Host.RegisterScene("Level_" + Shooting, BuildShooting);
            Host.RegisterScene("Level_" + Battleships, BuildBattleships);
            Host.RegisterScene("Level_" + Race, BuildRace);
            Host.RegisterScene("Level_" + Potions, BuildPotions);
            Host.RegisterScene("Level_" + Tournament, BuildTournament);
        }

        private static Sprite[] Sprites(string name, int count)
        {
            // One sprite per index, named name_0 to name_{count-1}. For ("horse_head", 3) that
            // gives horse_head_0, horse_head_1 and horse_head_2. A count of zero gives an empty
            // array.
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
                sprites[i] = MapScene.MakeSprite(name + "_" + i);
            return sprites;
        }

        // a panel found by its path, with the texts the tournament writes in it
        private static GameObject Message(GameObject canvas, string name, params string[] texts)
        {
            // The panel starts inactive, and its texts sit three levels down: panel, then
            // panel_background, then panel_body, then the holder.
            var panel = Ui.Object(name, canvas, false);
            var body = Ui.Object("panel_body", Ui.Object("panel_background", panel));
            // The holder takes the panel's own name only for Final; every other panel keeps its
            // texts in an object named message.
            var holder = Ui.Object(name == "Final" ? "Final" : "message", body);
            foreach (var text in texts)
                Ui.Text(text, text == "Body" && name == "Start" ? holder.transform.Find("Head").gameObject : holder);
            return panel;
        }

        // the lists, the knights on their horses, the panels of each round and the target the player aims at
        private static void BuildTournament()
        {
            // The root stays inactive while the fields are filled and is switched on only at the
            // end.
            var root = Ui.Object("tournament", null, false);
            root.AddComponent<InGameDialog>();
            var game = root.AddComponent<tournament.TournamentController>();
            root.AddComponent<CLevelCheats>().cheatsResources = new Sprite[0];
            game.StartDistance = 10f;
            game.GGName = "John";
            // Two multipliers, one for each of the two background layers (layer_0 and layer_1)
            // that every side gets below.
            game.multiplierLayerSpeed = new[] { 1f, 0.5f };
            foreach (var side in new[] { "left", "right" })
            {
                var layers = Ui.Object(side, root);
                for (int i = 0; i < 2; i++)
                    Ui.Add<SpriteRenderer>("layer_" + i, layers);
            }
            // Three variants of each horse and knight part, from the same naming scheme as
            // Sprites.
            game.HorseHeads = Sprites("horse_head", 3);
            game.HorseLeg = Sprites("horse_leg", 3);
            game.HorseReins = Sprites("horse_reins", 3);
            game.HorseTail = Sprites("horse_tail", 3);
            game.Blanket = Sprites("blanket", 3);
            game.KnightHeads = Sprites("knight_head", 3);
            game.KnightShild = Sprites("knight_shield", 3);
            game.KnightSpears = Sprites("knight_spear", 3);
            game.AudioClips = new AudioClip[9];
            // Nine clips, tournament_0 to tournament_8, all made with the same 0.5f argument.
            for (int i = 0; i < 9; i++)
                game.AudioClips[i] = StartScenes.Clip("tournament_" + i, 0.5f);
            foreach (var side in new[] { "Left", "Right" })
            {
                var rider = Ui.Object("rider_" + side, root);
                var knight = Ui.Add<Animator>("knight", rider);
                var horse = Ui.Add<Animator>("horse", rider);
                Ui.Add<SpriteRenderer>("head", knight.gameObject);
                Ui.Add<SpriteRenderer>("horse", horse.gameObject);
                // The field names are built from the side, so the loop fills knightLeft,
                // horseLeft, knightRight and horseRight by reflection.
                Host.SetField(game, "knight" + side, knight);
                Host.SetField(game, "horse" + side, horse);
            }

            var canvas = Ui.Object("Canvas", root);
            Ui.Object("Center", canvas);
            Ui.Text("text", Ui.Object("Counter", canvas, false));
            Message(canvas, "Start", "Head", "Body");
            Message(canvas, "End", "Head", "Body");
            var hint = Ui.Object("Hint", canvas, false);
            Ui.Text("text", hint);
            var mouse = Ui.Object("Mouse", hint);
            Ui.Object("Left", mouse);
            Ui.Object("Right", mouse);
            // The MinigameResult on Final gets its title, score and info texts as direct children
            // and no medal holder, unlike ResultPanel.
            var final = Message(canvas, "Final", "Winer", "WinCount", "LosersHead", "Losers", "TotalPoints");
            var result = final.AddComponent<MinigameResult>();
            final.AddComponent<Panel>();
            Ui.ResultButtons(final, final.AddComponent<SceneNavAdapter>());
            result.TitleText = Ui.Text("title", final);
            result.ScoreText = Ui.Text("score", final);
            result.InfoText1 = Ui.Text("info_1", final);
            result.InfoText2 = Ui.Text("info_2", final);
            game.powermeter = (RectTransform)Ui.Object("powermeter", canvas).transform;
            game.Bubble = Ui.Add<Animation>("bubble", canvas);
            Ui.Text("text", game.Bubble.gameObject);
            // The menu opens from the Panel added to the canvas itself.
            game.MenuPanel = Ui.Panel<Panel>("menu", canvas, canvas.AddComponent<Panel>());

            // the target: shield, body and head with gaps between, the sight running over them
            var panel = Ui.Add<HitPanelControl>("hit_panel", canvas, false);
            panel.Tournament = game;
            panel.Sight = (RectTransform)Ui.Object("sight", panel.gameObject).transform;
            // Each zone is 90 wide, centred at -105, 0 and 105 with the RectTransform's default
            // centred anchors and pivot. So the shield spans -150 to -60, the body -45 to 45 and
            // the head 60 to 150, leaving 15-unit gaps.
            foreach (var (zone, x, hit) in new[] { ("shield", -105f, tournament.HitMenuState.HIT_SHILD), ("body", 0f, tournament.HitMenuState.HIT_BODY), ("head", 105f, tournament.HitMenuState.HIT_HEAD) })
            {
                var area = (RectTransform)Ui.Object(zone, panel.gameObject).transform;
                area.anchoredPosition = new Vector2(x, 0f);
                area.sizeDelta = new Vector2(90f, 100f);
                // Each zone pairs its rect with the HitMenuState it stands for.
                panel.Zones.Add(new HitPanelControl.HitZone { Zone = area, Hit = hit });
            }
            game.HitPanel = panel;
            root.SetActive(true);
        }

        // an object of a serializable type the scene file holds though the type is private to its user
        private static object Serialized(System.Type owner, string type, params (string field, object value)[] values)
        {
            // The nested type is looked up among non-public members and built with a non-public
            // constructor allowed (the true argument). Its fields are then set by name, in the
            // order given. If no nested type has that name, GetNestedType returns null and
            // CreateInstance throws.
            var made = System.Activator.CreateInstance(owner.GetNestedType(type, System.Reflection.BindingFlags.NonPublic), true);
            foreach (var (field, value) in values)
                Host.SetField(made, field, value);
            return made;
        }

        /// <summary>
        /// Both potion stages use these two sprites, but each stage gets its own list holding them.
        /// </summary>
        public static readonly Sprite[] Ingredients = { MapScene.MakeSprite("herb"), MapScene.MakeSprite("mushroom") };

        // two potions of two ingredients each, from a pool of two; the ingredients fall from the top of the screen
        private static void BuildPotions()
        {
            var canvas = Ui.Canvas();
            var game = canvas.AddComponent<Minigames.PotionCraft.Scripts.PotionCraftController>();
            var owner = typeof(Minigames.PotionCraft.Scripts.PotionCraftController);
            var stageType = owner.GetNestedType("PotionCraftStage", System.Reflection.BindingFlags.NonPublic);
            // The stage type is private, so the list is made as List<PotionCraftStage> through
            // MakeGenericType. It is filled through the non-generic IList, which accepts the plain
            // objects Serialized returns.
            var stages = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(stageType));
            for (int i = 0; i < 2; i++)
                stages.Add(Serialized(owner, "PotionCraftStage", ("IngredientsPool", new List<Sprite>(Ingredients)), ("RecipeLength", 2),
                    ("IngredientsFallSpeed", 1f), ("IngredientsPerSec", 2f)));
            Host.SetField(game, "_settings", Serialized(owner, "PotionCraftGameSettings", ("GameDuration", 60),
                ("PotionsPool", new List<Sprite> { MapScene.MakeSprite("red_potion"), MapScene.MakeSprite("blue_potion") }), ("Stages", stages)));
            var recipe = Ui.Object("recipe", canvas);
            // Two recipe slots, as many as RecipeLength. The two potion images below match the two
            // sprites in PotionsPool.
            Host.SetField(game, "_recipeUImages", new List<Image> { Ui.Add<Image>("image", Ui.Object("slot_1", recipe)), Ui.Add<Image>("image", Ui.Object("slot_2", recipe)) });
            var potions = Ui.Object("potions", canvas);
            Host.SetField(game, "_potionsUImages", new List<Image> { Ui.Add<Image>("image", Ui.Object("potion_1", potions)), Ui.Add<Image>("image", Ui.Object("potion_2", potions)) });
            // The pot is placed in world space at (0, -4), below the canvas origin.
            Host.SetField(game, "_potTransform", At("pot", canvas, new Vector3(0f, -4f)).transform);
            Host.SetField(game, "_ingredientsTransform", Ui.Object("ingredients", canvas).transform);
            Host.SetField(game, "_completedPotionImage", Ui.Add<Image>("image", Ui.Object("completed_potion", canvas), false));
            Host.SetField(game, "_resultPanel", ResultPanel(canvas));
            Host.SetField(game, "_timerImage", Ui.Add<Image>("timer", canvas));
            foreach (var particles in new[] { "_potSuccessParticles", "_potFailParticles", "_potionSuccessParticles" })
                Host.SetField(game, particles, Ui.Add<ParticleSystem>(particles.Trim('_'), canvas));
            Host.SetField(game, "_inGameDialog", canvas.AddComponent<InGameDialog>());
            var menu = canvas.AddComponent<Panel>();
            // The help panel starts inactive with the canvas's Panel as its parent panel, and its
            // close button calls Close on it.
            var help = Ui.Panel<Panel>("help_panel", canvas, menu);
            Ui.Button("close_button", help.gameObject, help.Close);
            Host.SetField(game, "_helpPanel", help);
            Ui.Object("fireworks", canvas, false);
            canvas.SetActive(true);
        }

        private static GameObject At(string name, GameObject parent, Vector3 position)
        {
            // The object is parented first and placed second. SetParent keeps local values, so
            // position then sets the world point whatever the parent's position.
            var go = Ui.Object(name, parent);
            go.transform.position = position;
            return go;
        }

        private static BoxCollider2D Box(GameObject go, float size)
        {
            var box = go.AddComponent<BoxCollider2D>();
            // A square collider of side size, for example 0.4 by 0.4 for Box(go, 0.4f).
            box.size = new Vector2(size, size);
            return box;
        }

        // the way the things on the race's road come at the car, and the line across it the car moves along
        public static readonly Vector3 RoadDirection = new Vector3(-0.8788f, -0.477f);
        /// <summary>
        /// CarLine is RoadDirection turned a quarter turn. Their dot product, -0.8788·0.477 +
        /// -0.477·-0.8788, is 0 and both have length about 1, so moving along CarLine never moves
        /// the car along the road.
        /// </summary>
        public static readonly Vector3 CarLine = new Vector3(0.477f, -0.8788f);

        // the car moves across the road between its ends; one lane brings a star, a star, a rock, a clock, a shield,
        // a rock again, a hammer and a rock it breaks, two seconds apart, straight at the car's start; the star meter
        // fills with the stars the car takes
        private static void BuildRace()
        {
            // The root stays inactive until everything below is wired.
            var root = Ui.Object("race", null, false);
            root.AddComponent<RaceTutorial>().tutorials = new List<RaceTutorialEntry>();
            root.AddComponent<InGameDialog>();
            var game = root.AddComponent<CarGame.CarGameController>();
            root.AddComponent<CLevelCheats>().cheatsResources = new Sprite[0];
            Ui.Text("score", root);
            Ui.Object("Borders", root);
            Ui.Object("fireworks", root, false);
            var timer = Ui.Add<CountDownTimer>("timer", root);
            timer.TimerText = Ui.Text("time", timer.gameObject);
            game.LevelTime = 20f;
            // Eight entries, each from 1 to 5, one more than an index of the five BordersPrefab
            // entries below.
            game.Pattern = new List<int> { 1, 1, 2, 3, 4, 2, 5, 2 };
            game.PatternRoadLength = 2f;
            // left = -2·CarLine = (-0.954, 1.7576), the car's left end. Its right end -left lies 4
            // units away along CarLine.
            var left = -CarLine * 2f;
            // The lane starts 10 units up the road from the left end, at left - 10·RoadDirection =
            // (7.834, 6.5276).
            game.StartBordersPositions = new List<Transform> { At("lane", root, left - RoadDirection * 10f).transform };
            game.BordersPrefab = new List<CarGame.Border>
            {
                Thing("star", false, b => b.AddScore), Thing("rock", true, b => b.SubScore), Thing("clock", false, b => b.FreezeTimer),
                Thing("shield", false, b => b.ActivateShield), Thing("hammer", false, b => b.DestroyBorders)
            };
            // the hammer comes slower, and meets the car once the rock behind it is on the road
            game.BordersPrefab[4].speed = 4f;
            var stars = Ui.Object("stars", root);
            Ui.Add<Image>("silver_star", stars);
            Ui.Add<Image>("gold_star", stars);
            Ui.Text("count", stars);
            var meter = stars.AddComponent<CarGame.StarScore>();
            meter.NeedToGold = 12;
            // The star's Effect already holds AddScore from Thing; this second listener also adds
            // 1 to the meter, whose NeedToGold is 12.
            game.BordersPrefab[0].Effect.AddListener(() => meter.ChangeScore(1));
            // The car's root sits at the world origin, so the world points given to At under it
            // equal local positions.
            var car = At("car", root, Vector3.zero);
            game.Character = car.AddComponent<CarController>();
            game.Character.Speed = 4f;
            At("Left", car, left);
            At("Right", car, -left);
            At("target", car, left);
            // The body, dragon, shield and dust are all placed at left, the body's own point. Each
            // child therefore sits at its parent's origin, and the car starts at its left end.
            game.Character.CarTransform = At("body", car, left).transform;
            Box(game.Character.CarTransform.gameObject, 1f);
            game.Character.Character = At("dragon", game.Character.CarTransform.gameObject, left);
            game.Character.Character.AddComponent<Animator>();
            game.Character.ShieldObj = At("shield", game.Character.CarTransform.gameObject, left);
            game.Character.ShieldObj.SetActive(false);
            game.Character.DamageDust = At("dust", game.Character.CarTransform.gameObject, left).AddComponent<ParticleSystem>();
            // A 2 by 2 collider at left + 5·RoadDirection = (-5.348, -0.6274), five units past the
            // car's start along the road.
            game.RemoveCollider = Box(At("road_end", root, left + RoadDirection * 5f), 2f);
            game.LevelResultPanel = ResultPanel(root);
            // The in-game menu has no parent panel.
            game.InGameMenuPanel = Ui.Panel<Panel>("menu", root, null);
            root.SetActive(true);
        }

        // a thing on the road that acts on the car it meets
        private static CarGame.Border Thing(string name, bool negative, System.Func<CarGame.Border, UnityAction> effect)
        {
            var go = Host.NewPrefab(name, typeof(RectTransform));
            var border = go.AddComponent<CarGame.Border>();
            // Every thing starts at speed 5; the hammer is lowered to 4 afterwards.
            border.isNegative = negative;
            border.speed = 5f;
            border.Effect = new UnityEvent();
            // effect receives the Border just made and returns one of its methods, so b =>
            // b.AddScore binds AddScore on this border's own instance.
            border.Effect.AddListener(effect(border));
            return border;
        }

        // the two grids, the docks the player drags the ships from (4 of one cell, 3 of two, 2 of three, 1 of four)
        private static void BuildBattleships()
        {
            var canvas = Ui.Canvas();
            canvas.AddComponent<AudioSource>();
            var game = canvas.AddComponent<Assets.Scripts.Minigames.BattleShips.BattleShipsController>();
            canvas.AddComponent<CLevelCheats>().cheatsResources = new Sprite[0];
            // Cells are 0.5 apart, so the player grid spans x -6 to -1.5 and the enemy grid x 6 to
            // 10.5. Both grids cover y 0 to 4.5.
            game.PlayerGrid = Grid(canvas, "player_grid", -6f);
            game.EnemyGrid = Grid(canvas, "enemy_grid", 6f);
            // The start button ends deployment by calling FinishDeploy.
            game.StartButton = Ui.Button("start_button", canvas, game.FinishDeploy);
            game.BallistaArrow = Ui.Object("ballista_arrow", canvas);
            game.EnemyArrow = Ui.Object("enemy_arrow", canvas);
            game.AttackCursor = new Texture2D(32, 32) { name = "attack_cursor" };
            game.Ship1Prefab = ShipPrefab(1);
            game.Ship2Prefab = ShipPrefab(2);
            game.Ship3Prefab = ShipPrefab(3);
            game.Ship4Prefab = ShipPrefab(4);
            game.ResultPanel = ResultPanel(canvas);
            Ui.Object("fireworks", canvas, false);
            // ships[length - 1] holds the prefab for that length.
            var ships = new[] { game.Ship1Prefab, game.Ship2Prefab, game.Ship3Prefab, game.Ship4Prefab };
            for (int length = 1; length <= 4; length++)
            {
                var dock = Ui.Object("dock_" + length, canvas).AddComponent<Assets.Scripts.Minigames.BattleShips.ShipDeployUi>();
                // 5 - length gives 4, 3, 2 and 1 ships for lengths 1 to 4: ten ships covering 4 +
                // 6 + 6 + 4 = 20 cells.
                dock.ShipsCount = 5 - length;
                dock.ShipPrefab = ships[length - 1];
                dock.ShipsCounterText = Ui.Text("count", dock.gameObject);
                Ui.Add<Image>("DragAndDropZone", dock.gameObject);
                Ui.Add<Image>("ShipImage", dock.gameObject);
            }
            canvas.SetActive(true);
        }

        // ten columns of ten cells, each with its highlight
        private static Assets.Scripts.Minigames.BattleShips.Grid Grid(GameObject canvas, string name, float x)
        {
            var grid = Ui.Object(name, canvas);
            for (int column = 0; column < 10; column++)
                for (int row = 0; row < 10; row++)
                {
                    // Column 3, row 2 of the enemy grid, for example, lands at (6 + 1.5, 1) =
                    // (7.5, 1).
                    var cell = At($"cell_{column}_{row}", grid, new Vector3(x + column * 0.5f, row * 0.5f));
                    Ui.Add<Image>("highlight", cell, false);
                    cell.AddComponent<Assets.Scripts.Minigames.BattleShips.GridCell>();
                }
            // The Grid component is added only after all 100 cells are its children.
            return grid.AddComponent<Assets.Scripts.Minigames.BattleShips.Grid>();
        }

        private static Assets.Scripts.Minigames.BattleShips.Ship ShipPrefab(int length)
        {
            var go = Host.NewPrefab("ship_" + length, typeof(RectTransform));
            var ship = go.AddComponent<Assets.Scripts.Minigames.BattleShips.Ship>();
            ship.Length = length;
            Host.SetField(ship, "_imageHorizontal", Ui.Add<Image>("horizontal", go));
            // The horizontal image is active and the vertical one inactive.
            Host.SetField(ship, "_imageVertical", Ui.Add<Image>("vertical", go, false));
            Host.SetField(ship, "_firePrefab", Host.NewPrefab("fire"));
            // The sprites go in the order horizontal, horizontal sunk, vertical, vertical sunk.
            Host.SetField(ship, "_sprites", new List<Sprite> { MapScene.MakeSprite("h"), MapScene.MakeSprite("h_sunk"), MapScene.MakeSprite("v"), MapScene.MakeSprite("v_sunk") });
            return ship;
        }

        // two bats come down for the bags on the ground; the staff shoots where the mouse points
        private static void BuildShooting()
        {
            var canvas = Ui.Canvas();
            canvas.AddComponent<AudioSource>().clip = StartScenes.Clip("shot", 0.3f);
            var game = canvas.AddComponent<ShootingGameController>();
            game.Settings = new ShootingSettings { LevelTimer = 15 };
            game.BulletSpeed = 30f;
            game.TimerImage = Ui.Add<Image>("timer", canvas);
            game.ScoreText = Ui.Text("score", canvas);
            game.AttackCursor = new Texture2D(32, 32) { name = "attack_cursor" };
            var zone = Ui.Object("zone", canvas);
            // the zone's pointer events aim the staff while the mouse is over it, and a click shoots
            var pointer = zone.AddComponent<EventTrigger>();
            foreach (var (type, action) in new (EventTriggerType, UnityAction)[]
                { (EventTriggerType.PointerEnter, game.MouseEnterZone), (EventTriggerType.PointerExit, game.MouseExitZone), (EventTriggerType.PointerClick, game.Shot) })
            {
                var entry = new EventTrigger.Entry { eventID = type };
                // The listener drops the BaseEventData and calls the action. Each foreach
                // iteration has its own (type, action) variables, so each lambda calls its own
                // action.
                entry.callback.AddListener(_ => action());
                pointer.triggers.Add(entry);
            }
            game.ShootingZone = (RectTransform)zone.transform;
            game.ShootingZone.sizeDelta = new Vector2(20f, 20f);
            game.Staff = At("staff", canvas, new Vector3(0f, -4f));
            Ui.Object("aura", game.Staff, false);
            Ui.Object("stars", game.Staff, false);
            // The bullet starts from the staff's point, (0, -4).
            game.StartBulletPos = At("bullet_start", canvas, new Vector3(0f, -4f));
            // The bullet is a child of the zone, has a 0.2 collider and starts inactive.
            game.Bullet = At("bullet", zone, Vector3.zero);
            Box(game.Bullet, 0.2f);
            game.Bullet.SetActive(false);
            // The income text prefab has a Text on its root and an icon child.
            var income = Host.NewPrefab("income_text", typeof(RectTransform));
            income.AddComponent<Text>();
            Ui.Add<Image>("icon", income);
            game.IncomeTextPrefrab = income.AddComponent<CIncomeText>();
            game.IncomeParent = Ui.Object("income", canvas).transform;
            // Two bats, at x -3 and 3.
            game.Enemies = new List<Bat> { Bat(canvas, "bat_left", -3f), Bat(canvas, "bat_right", 3f) };
            game.MinigameResultPanel = ResultPanel(canvas);
            Ui.Object("fireworks", canvas, false);
            canvas.SetActive(true);
        }

        // a bat flies from above the screen down to its bag and back up
        private static Bat Bat(GameObject canvas, string name, float x)
        {
            var root = At(name, canvas, Vector3.zero);
            root.AddComponent<AudioSource>().clip = StartScenes.Clip("bat_down", 0.5f);
            var bat = root.AddComponent<Bat>();
            // Each bat's start point is 6 above its end point at y 0.
            bat.start_bat_position = (RectTransform)At("start", root, new Vector3(x, 6f)).transform;
            bat.end_bat_position = (RectTransform)At("end", root, new Vector3(x, 0f)).transform;
            // The body begins at the start point.
            bat.body = At("body", root, new Vector3(x, 6f));
            bat.body.AddComponent<Animator>();
            // The head (silver) sits 0.3 above the body and the wings (bronze) 0.2 below it; the
            // fly bag hangs 0.5 below. All are 0.4 squares, and as children of the body they move
            // with it.
            bat.silver_collider = new List<Collider2D> { Box(At("head", bat.body, new Vector3(x, 6.3f)), 0.4f) };
            bat.bronze_collider = new List<Collider2D> { Box(At("wings", bat.body, new Vector3(x, 5.8f)), 0.4f) };
            bat.fly_bag = At("fly_bag", bat.body, new Vector3(x, 5.5f));
            bat.bag_collider = Box(bat.fly_bag, 0.4f);
            bat.fly_bag.SetActive(false);
            // The ground bag and shadow hang from the root, not the body, so they stay on the
            // ground.
            bat.ground_bag = At("ground_bag", root, new Vector3(x, -0.5f));
            bat.shadow = At("shadow", root, new Vector3(x, -0.6f));
            bat.max_fly_timer = 4f;
            return bat;
        }

        public static MinigameResult ResultPanel(GameObject canvas)
        {
            // The panel is created inactive, with the texts the MinigameResult writes.
            var result = Ui.Add<MinigameResult>("result_panel", canvas, false);
            result.gameObject.AddComponent<Panel>();
            result.TitleText = Ui.Text("title", result.gameObject);
            result.ScoreText = Ui.Text("score", result.gameObject);
            result.InfoText1 = Ui.Text("info_1", result.gameObject);
            result.InfoText2 = Ui.Text("info_2", result.gameObject);
            result.MedalHolder = Ui.Object("medals", result.gameObject);
            for (int medal = 1; medal <= 3; medal++)
                Ui.Object("medal_" + medal, result.MedalHolder, false);
            Ui.ResultButtons(result.gameObject, result.gameObject.AddComponent<SceneNavAdapter>());
            return result;
        }

        // six cards, three pictures: each picture on a pair
        private static void BuildCards()
        {
            var canvas = Ui.Canvas();
            var game = canvas.AddComponent<CardGameController>();
            // DeskSize 3 by 2 gives six cards. ImagesInGameCount picks 3 of the 4 PossibleImages,
            // so each of the three pictures goes on two cards.
            game.Settings = new CardSettings
            {
                PossibleImages = new List<Sprite> { MapScene.MakeSprite("sun"), MapScene.MakeSprite("moon"), MapScene.MakeSprite("star"), MapScene.MakeSprite("cloud") },
                DeskSize = new Vector2(3f, 2f), LevelTimer = 60, ImagesInGameCount = 3, InitialShowTime = 2f
            };
            game.CardsLayout = Ui.Add<GridLayoutGroup>("cards", canvas).transform;
            game.FinPosition = Ui.Object("fin", canvas).transform;
            // The finish point is world (5, 5).
            game.FinPosition.position = new Vector3(5f, 5f);
            // The card prefab has an Image on its root and a child Photo image.
            var card = Host.NewPrefab("card", typeof(RectTransform));
            card.AddComponent<Image>();
            Ui.Add<Image>("Photo", card);
            game.CardPrefab = card.AddComponent<Card>();
            game.CardPrefab.RotationSpeed = 4f;
            game.CardFlySpeed = 10f;
            game.TimerImage = Ui.Add<Image>("timer", canvas);
            game.Fireworks = Ui.Object("fireworks", canvas, false);
            game.MinigameResultsPanel = ResultPanel(canvas);
            canvas.SetActive(true);
        }
    }
}
