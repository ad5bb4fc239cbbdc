/*
 * Builds a level's whole object tree in code for the scene Level_N, registered through Register.
 * Build makes the root with its road graph, config and controllers, then the interface,
 * objectives, result panel and menu, then the tree, house, hidden stone and puzzle piece every
 * level has, and last the parts that only levels 2 to 6 add; levels 46 and 61 get just the shared
 * parts. Objects with states come from Workplace, which goes through InteractableParts; the pig
 * calls InteractableParts directly, and State supplies each StateData. BuildResultAndMenu needs
 * the result panel BuildInterface made, and BuildHint and BuildEnemies find the tree by name, so
 * the order of these calls matters.
 */
using System.Collections.Generic;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    // A level as Level_N holds it: the level's root with its controllers and road, the interface (resources, bubble,
    // timer, result), the door the workers come out of, a tree to chop, a house to build, a stone on the road and a
    // hidden puzzle piece.
    public static class LevelScene
    {
        /// <summary>
        /// sprites made once and shared by every level built; the resource lists, bonuses and
        /// panels below pair these sprites with counts
        /// </summary>
        public static readonly Sprite Food = MapScene.MakeSprite("food");
        public static readonly Sprite Wood = MapScene.MakeSprite("wood");
        public static readonly Sprite Gold = MapScene.MakeSprite("gold");
        public static readonly Sprite Mana = MapScene.MakeSprite("mana");
        public static readonly Sprite Sandwatch = MapScene.MakeSprite("sandwatch");

        // the road: the door (0), a crossing (2), the tree's end (3), the stone's point (4) and the house (5)
        public static readonly Vector3[] RoadPoints =
        {
            new Vector3(0f, 0f), new Vector3(2f, 0f), new Vector3(4f, 0f), new Vector3(6f, 0f), new Vector3(4f, 2f), new Vector3(4f, 4f)
        };

        // the level scenes the example holds: the standard levels, the collector's level 46 and the bonus level 61
        public static readonly int[] Numbers = { 1, 2, 3, 4, 5, 6, 46, 61 };

        // level 2 opens and closes with a dialog and has a hint; level 3 has enemies and a hero, level 4 defences
        public static void Register(int levelNumber)
        {
            // the lambda captures the number, so Register(3) makes Level_3 call Build(3) each time
            // that scene is built
            Host.RegisterScene("Level_" + levelNumber, () => Build(levelNumber));
        }

        public static ResourceList Resources(params (Sprite sprite, int count)[] items)
        {
            // items are added in the order given; Resources() with no items returns an empty list,
            // as used for the goblin's price
            var list = new ResourceList();
            foreach (var (sprite, count) in items)
                list.AddResource(sprite, count);
            return list;
        }

        // a state as the inspector leaves it: every list and resource list there, if empty
        public static StateData State(string name, float workTime, E_PEOPLE_TYPE worker, string animation = "",
            ResourceList price = null, ResourceList income = null, bool incomeAtOnce = false)
        {
            // each state gets exactly one required worker of the given kind; a null price or
            // income becomes an empty list, and both interaction events are created so callers can
            // add listeners, as the lamps, altars and drought do
            return new StateData
            {
                StateName = name,
                WorkTime = workTime,
                RequiredWorkers = new List<RequiredWorker> { new RequiredWorker { WorkerType = worker, Animation = animation } },
                Price = new StatePrice { Resources = price ?? new ResourceList() },
                Income = new StateIncome { Resources = income ?? new ResourceList(), AddImmediately = incomeAtOnce },
                Interaction = new Interaction { StartInteraction = new UnityEvent(), EndInteraction = new UnityEvent() }
            };
        }

        public static GameObject Build(int number = 1)
        {
            // the root is activated only at the end of Build, after every part is added
            var level = Ui.Object("Level", null, false);
            level.AddComponent<Canvas>();
            ((RectTransform)level.transform).sizeDelta = new Vector2(1920f, 1080f);
            // road points are added in RoadPoints order, with edges 0-1, 1-2, 2-3, 2-4 and 4-5, so
            // the door at (0, 0) reaches the house at (4, 4) by 0, 1, 2, 4, 5 and the tree's end
            // by 0, 1, 2, 3
            var graph = level.AddComponent<Graph>();
            foreach (var p in RoadPoints)
                graph.Points.Add(new GraphPoint { Point = p, Property = "" });
            foreach (var (start, end) in new[] { (0, 1), (1, 2), (2, 3), (2, 4), (4, 5) })
                graph.Edges.Add(new Edge { Start = start, End = end });
            level.AddComponent<CWaypoints>();
            var config = level.AddComponent<CLevelConfig>();
            // medal times of 60 for gold, 90 for silver and 150 for bronze; the level starts with
            // two workers, 10 food and one sandwatch
            config.Timing = new LevelTimingData { goldTime = 60f, silverTime = 90f, bronzeTime = 150f };
            config.InitialWorkersCount = 2;
            config.StartResources = Resources((Food, 10), (Sandwatch, 1));
            config.WeatherCycles = new List<WeatherData>();
            config.StartLevelEvent = new UnityEvent();
            config.EndLevelEvent = new UnityEvent();
            var units = level.AddComponent<CUnitController>();
            // a new worker prefab is built for each level
            Host.SetField(units, "_workerPrefab", WorkerPrefab());
            new GameObject("waypoint").transform.SetParent(level.transform, false);
            // the lumber camp bonus halves the chopping
            level.AddComponent<BonusesController>().ObjectBonuses.Add(new BonusesController.ObjectBonus
                { Type = BonusTypes.LUMBERCAMP_SPEED_UP, ObjectTag = "tree", StateName = "chop", WorkTimePercent = -50f });
            // the fields bonus halves a field's cooldown
            level.GetComponent<BonusesController>().ObjectBonuses.Add(new BonusesController.ObjectBonus
                { Type = BonusTypes.FIELDS_COOLDOWN_DOWN, ObjectTag = "Field", StateName = "cooldown", WorkTimePercent = -50f });
            // the controller's base resources are the four sprites above, and the cheats get the
            // same four
            var controller = level.AddComponent<CLevelController>();
            controller.BaseResources = new[] { Food, Wood, Gold, Mana };
            controller.IncomeTextPrefab = IncomeTextPrefab();
            controller.IncomeParent = Ui.Object("income", level).transform;
            controller.DefaultCheckMark = Host.NewPrefab("check_mark");
            controller.SkipCutsceneButton = Ui.Object("skip_cutscene", level, false);
            level.AddComponent<CLevelCheats>().cheatsResources = new[] { Food, Wood, Gold, Mana };
            // the background camera sits on a child at the world origin
            Child(level, "BG Camera", Vector3.zero).AddComponent<Camera>();

            // BuildInterface must come first, because BuildResultAndMenu looks up the CLevelResult
            // it creates
            BuildInterface(level);
            BuildObjectives(level);
            BuildResultAndMenu(level);
            // the tree stands at (6.5, 0), just past the road's end, with a chop work time of 2,
            // or 30 on level 3, giving 5 wood; its tag tree and state chop are the ones the lumber
            // camp bonus above names
            Workplace(level, "tree", "tree", RoadPoints[3] + new Vector3(0.5f, 0f),
                State("chop", number == 3 ? 30f : 2f, E_PEOPLE_TYPE.E_WORKER, "chop", income: Resources((Wood, 5))));
            // the house at (4, 4.5) costs the 5 wood one chop gives; once built, its ready state,
            // run by time, adds 3 gold at once, the 3 gold the objective asks for
            Workplace(level, "house", "house", RoadPoints[5] + new Vector3(0f, 0.5f),
                State("build", 3f, E_PEOPLE_TYPE.E_WORKER, "build", price: Resources((Wood, 5))),
                State("ready", 0f, E_PEOPLE_TYPE.E_TIME, income: Resources((Gold, 3)), incomeAtOnce: true));
            // the stone stands on road point 4 and starts inactive
            var stone = Workplace(level, "stone", "stone", RoadPoints[4],
                State("clear", 1f, E_PEOPLE_TYPE.E_WORKER, "dig"));
            stone.gameObject.SetActive(false);
            // the puzzle piece sits at (-3, 3), off the road, with its own click area
            var piece = Child(level, "puzzle_piece", new Vector3(-3f, 3f));
            piece.AddComponent<BoxCollider2D>();
            piece.AddComponent<InteractionController>();
            piece.AddComponent<Animator>();
            piece.AddComponent<PuzzlePiece>();
            // at most one of these branches runs, chosen by the number; any other number, such as
            // 46 or 61, adds nothing here
            if (number == 3)
                BuildEnemies(level);
            if (number == 4)
                BuildDefences(level);
            if (number == 5)
                BuildSpecials(level);
            if (number == 6)
                BuildSpellsAndWeather(level, config);
            // level 2's dialogs use the keys olivia and john, which BuildDialog registers;
            // BuildHint runs after the tree exists
            if (number == 2)
            {
                BuildDialog(level);
                // olivia speaks from the left, then john from the right; the end dialog has olivia
                // alone
                config.StartDialog = Dialog(("olivia", "Dialog_start_1", false), ("john", "Dialog_start_2", true));
                config.EndDialog = Dialog(("olivia", "Dialog_end_1", false));
                BuildHint(level);
            }

            level.SetActive(true);
            return level;
        }

        private static void BuildInterface(GameObject level)
        {
            // the bubble gets a title, two more texts, need and income rows, and a holder for
            // pictures
            var bubble = Ui.Add<CBubble>("bubble", level);
            bubble.Title = Ui.Text("title", bubble.gameObject);
            bubble.AdditionalText = Ui.Text("additional", bubble.gameObject);
            bubble.PostfixText = Ui.Text("postfix", bubble.gameObject);
            bubble.NeedRow = ResourceRow("need_row", bubble.gameObject);
            bubble.IncomeRow = ResourceRow("income_row", bubble.gameObject);
            bubble.Pictures = Ui.Object("pictures", bubble.gameObject);

            var panel = Ui.Add<ResourcesPanel>("resources_panel", level);
            // the inventory cell prefab has an icon, a button and a count text; the panel is given
            // the cell's InventoryObject component rather than its GameObject
            var cell = Host.NewPrefab("inventory_object", typeof(RectTransform));
            Host.SetField(cell.AddComponent<InventoryObject>(), "_icon", Ui.Add<Image>("icon", cell));
            cell.AddComponent<Button>();
            Ui.Text("count", cell);
            Host.SetField(panel, "_inventoryObjectPrefab", cell.GetComponent<InventoryObject>());
            Host.SetField(panel, "_baseResourcesTransform", Ui.Object("base", panel.gameObject).transform);
            Host.SetField(panel, "_inventoryTransform", Ui.Object("inventory", panel.gameObject).transform);
            Host.SetField(panel, "_heroesTransform", Ui.Object("heroes", panel.gameObject).transform);
            // the three dictionaries start empty
            panel.PeopleTypesToShow = new PeopleTypeToSpriteDict();
            panel.ApplicableResources = new SpriteToActionDict();
            panel.NonSpendableResources = new SpriteToActionDict();

            var timer = Ui.Add<LevelTimer>("timer", level);
            // medal images go in the order bronze, silver, gold, with no medal animators
            timer.MedalImages = new[] { Ui.Add<Image>("bronze", timer.gameObject), Ui.Add<Image>("silver", timer.gameObject), Ui.Add<Image>("gold", timer.gameObject) };
            timer.MedalAnimator = new Animator[0];
            timer.FreezeAnimation = Ui.Object("freeze", timer.gameObject, false);
            Ui.Add<CurrentLevelText>("level_name", level).gameObject.AddComponent<Text>();
            // the sandwatch stops the clock for a sandwatch of the player's
            Ui.Button("sandwatch_button", level, () => level.GetComponent<CLevelController>().ApplyTimeFreeze(Sandwatch));

            // the result panel gets five texts and a medals holder; BuildResultAndMenu adds the
            // rest
            var result = Ui.Add<CLevelResult>("result_panel", level, false);
            result.TitleText = Ui.Text("title", result.gameObject);
            result.TimeText = Ui.Text("time", result.gameObject);
            result.ScoreText = Ui.Text("score", result.gameObject);
            result.ResourcesText = Ui.Text("resources", result.gameObject);
            result.BuildingsText = Ui.Text("buildings", result.gameObject);
            result.MedalTransform = Ui.Object("medals", result.gameObject).transform;
        }

        // the level's goal: 3 gold, listed on the objectives panel
        private static void BuildObjectives(GameObject level)
        {
            // the objective and its one sub-objective, 3 gold, are plain children of the root
            var objective = new GameObject("objective_gold").AddComponent<CObjective>();
            objective.transform.SetParent(level.transform, false);
            objective.TranslationKey = "Goal_gold";
            var gold = new GameObject("gold").AddComponent<CSubObjectiveResource>();
            gold.transform.SetParent(objective.transform, false);
            gold.ResourceSprite = Gold;
            gold.ResourceCount = 3;

            // tasks are laid out on the objectives panel's own transform, each made from a prefab
            // with a Text, with task_ready as the sound clip
            var panel = Ui.Add<CObjectivesController>("objectives", level);
            panel.TasksLayout = panel.transform;
            panel.TaskPrefab = Host.NewPrefab("task", typeof(RectTransform));
            panel.TaskPrefab.AddComponent<Text>();
            panel.TaskReady = StartScenes.Clip("task_ready", 1f);
        }

        // the result panel with its way on, and the in-game menu the menu button or Esc opens
        private static void BuildResultAndMenu(GameObject level)
        {
            // one SceneNavAdapter on the root serves both the result buttons and the menu
            var nav = level.AddComponent<SceneNavAdapter>();
            // passing true lets the lookup find the result panel even while it is inactive
            var result = level.GetComponentInChildren<CLevelResult>(true);
            result.gameObject.AddComponent<Panel>();
            // three medal images, medal_1 to medal_3, start disabled
            for (int medal = 1; medal <= 3; medal++)
                Ui.Add<Image>("medal_" + medal, result.MedalTransform.gameObject).enabled = false;
            Ui.ResultButtons(result.gameObject, nav);

            // the menu button first: its Esc check runs before the open menu's own, which closes it
            var menuButton = Ui.Button("menu_button", level, null);
            // the root's Panel is passed to the menu panel
            var hud = level.AddComponent<Panel>();
            var menu = Ui.Panel<Panel>("menu_panel", level, hud);
            menu.PauseTimeWhileOpened = true;
            menu.gameObject.AddComponent<InGameMenu>();
            Ui.Button("resume_button", menu.gameObject, menu.Close);
            // restart and exit also close the menu, through a listener added after their own
            // action
            Ui.Button("restart_button", menu.gameObject, nav.RestartCurrentScene).onClick.AddListener(menu.Close);
            Ui.Button("exit_button", menu.gameObject, nav.MoveToLatestMapScene).onClick.AddListener(menu.Close);
            menuButton.onClick.AddListener(menu.Open);
            // InGameMenuButton is given the menu panel it opens
            menuButton.gameObject.AddComponent<InGameMenuButton>().InGameMenuPanel = menu;
        }

        public static ScriptableObjects.DialogSO Dialog(params (string character, string key, bool right)[] statements)
        {
            var dialog = ScriptableObject.CreateInstance<ScriptableObjects.DialogSO>();
            // statements keep the order given, e.g. ("john", "Dialog_start_2", true) becomes
            // john's line shown from the right
            foreach (var (character, key, right) in statements)
                dialog.Statements.Add(new ScriptableObjects.DialogStatement { CharacterAssetKey = character, ReplicaTranslationKey = key, ShowFromRight = right });
            return dialog;
        }

        // the dialog panel: a side for each speaker, with the speaker's picture and words
        private static void BuildDialog(GameObject level)
        {
            var dialog = Ui.Add<CDialog>("dialog", level);
            var panel = Ui.Object("panel", dialog.gameObject);
            Ui.Button("next_button", panel, dialog.Next);
            // the field names are built from the side: _leftPanel, _textLeft and
            // _characterLeftTransform for left, and the same with Right for right
            foreach (var side in new[] { "left", "right" })
            {
                var sidePanel = Ui.Object(side + "_panel", panel);
                Host.SetField(dialog, "_" + side + "Panel", sidePanel);
                Host.SetField(dialog, "_text" + (side == "left" ? "Left" : "Right"), Ui.Text("text", sidePanel));
                Host.SetField(dialog, "_character" + (side == "left" ? "Left" : "Right") + "Transform", Ui.Object("character", sidePanel).transform);
            }
            var characters = ScriptableObject.CreateInstance<ScriptableObjects.DialogCharactersSO>();
            // the keys olivia and john match the CharacterAssetKey values Dialog writes; john
            // defaults to the right side
            foreach (var name in new[] { "olivia", "john" })
            {
                var picture = Host.NewPrefab(name, typeof(RectTransform));
                picture.AddComponent<Image>();
                characters.Characters[name] = new ScriptableObjects.DialogCharacterData { DialogPrefab = picture, RightSidePosDefault = name == "john" };
            }
            Host.SetField(dialog, "_charactersDataSo", characters);
        }

        // a hint shown a second after the level starts, pointing at the tree, and hidden once the chopping starts
        private static void BuildHint(GameObject level)
        {
            // the tutorial has its own Canvas and no start delay, and the hint's bubble is created
            // with false passed
            var tutorial = Ui.Object("tutorial", level);
            tutorial.AddComponent<Canvas>();
            tutorial.AddComponent<CTutorialControl>().TutorialStartDelay = 0f;
            var hint = Ui.Add<CTutorialHint>("hint", tutorial);
            Ui.Text("text", Ui.Object("bubble", hint.gameObject, false));
            // Find searches only the root's direct children, so the tree must already be built, or
            // the lookup returns null
            hint.ObjectsToPoint.Add(level.transform.Find("tree").gameObject);
            var arrow = Host.NewPrefab("arrow", typeof(RectTransform));
            hint.TutorialArrowPrefab = arrow.AddComponent<CTutorialArrow>();
            hint.gameObject.AddComponent<TimeoutEventTrigger>().Timeout = 1f;
            var chopping = hint.gameObject.AddComponent<StateStartedEventTrigger>();
            chopping.HideTrigger = true;
            chopping.Object = level.transform.Find("tree").GetComponent<InteractableObject>();
            chopping.StateName = "chop";
        }

        // a character of the level: its model (with its animator) under "image", the sphere it takes up, its road
        private static GameObject Character(GameObject go)
        {
            // returns the same object so calls can chain it, as Character(Child(...)) does; the
            // 0.3 sphere sits on the object, and the Animator and SpriteRenderer sit on its image
            // child
            go.AddComponent<CharacterStateMachine>();
            go.AddComponent<game.CharacterController>();
            go.AddComponent<SphereCollider>().radius = 0.3f;
            var image = new GameObject("image");
            image.transform.SetParent(go.transform, false);
            image.AddComponent<Animator>();
            image.AddComponent<SpriteRenderer>();
            return go;
        }

        private static GameObject Child(GameObject parent, string name, Vector3 position)
        {
            // SetParent keeps local values, then position sets the world position, so the given
            // position is in world space wherever the parent is
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.position = position;
            return go;
        }

        private static SphereCollider Zone(GameObject go, string name, float radius)
        {
            // the zone sits at its owner's origin with the given radius
            var zone = new GameObject(name);
            zone.transform.SetParent(go.transform, false);
            var sphere = zone.AddComponent<SphereCollider>();
            sphere.radius = radius;
            return sphere;
        }

        // an enemy the player clicks, with the circle that shows whether a click would do
        private static T Enemy<T>(GameObject go, EnemyType type, float hp, ResourceList price, float threat, float vision) where T : CEnemy
        {
            Character(go);
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<InteractionController>();
            // the circle's red and green children exist before HitCircle is added to it
            var circle = new GameObject("hit_circle");
            circle.transform.SetParent(go.transform, false);
            new GameObject("red").transform.SetParent(circle.transform, false);
            new GameObject("green").transform.SetParent(circle.transform, false);
            circle.AddComponent<HitCircle>();
            var enemy = go.AddComponent<T>();
            // CanBeTargetedBy is the hero, setting the enemy as a target costs price, and the
            // threat and vision zones are child spheres with the given radii
            Host.SetField(enemy, "_config", new EnemyConfig
            {
                Type = type, CanBeTargetedBy = E_PEOPLE_TYPE.E_HERO, BaseHp = hp, SetTargetPrice = price,
                ThreatZoneCollider = Zone(go, "threat", threat), VisionZoneCollider = Zone(go, "vision", vision)
            });
            return enemy;
        }

        // where an enemy comes from and goes back to, with the road points it patrols
        private static void SpawnPoint(GameObject level, string name, Vector3 position, GameObject enemy, params Vector3[] patrol)
        {
            // patrol points are stored relative to the spawn point, e.g. the lair at (4, 4) with
            // patrol point (4, 2) stores (0, -2); with no points the graph stays empty, as for the
            // goblin
            var lair = Child(level, name, position);
            var graph = lair.AddComponent<Graph>();
            foreach (var point in patrol)
                graph.Points.Add(new GraphPoint { Point = point - position });
            var spawn = lair.AddComponent<EnemySpawnPoint>();
            spawn.MovingGraph = graph;
            spawn.EnemyPrefab = enemy;
        }

        private static void BuildWolfLair(GameObject level)
        {
            // levels 3 and 4 both use this lair; the wolf has 10 hp, costs 5 food to target, and
            // has a threat sphere of 0.2 and a vision sphere of 20
            var wolf = Enemy<Wolf>(Host.NewPrefab("wolf"), EnemyType.WOLF, 10f, Resources((Food, 5)), 0.2f, 20f);
            SpawnPoint(level, "wolf_lair", RoadPoints[5], wolf.gameObject, RoadPoints[4]);
        }

        // a wolf that comes from its lair at the road's end and hunts working workers, a goblin thief living by the
        // crossing who steals the tree's wood, and the hero who beats them
        private static void BuildEnemies(GameObject level)
        {
            BuildWolfLair(level);
            // the goblin has no price and zero-radius zones, and its home is just below the
            // crossing, at (2, -1)
            var goblin = Enemy<GoblinThief>(Host.NewPrefab("goblin_thief"), EnemyType.GOBLIN_THIEF, 10f, Resources(), 0f, 0f);
            SpawnPoint(level, "goblin_home", RoadPoints[1] + new Vector3(0f, -1f), goblin.gameObject);
            goblin.InitialDelay = 20f;
            goblin.CycleCooldown = 1f;
            goblin.DetentionTime = 2f;
            // its only target is the tree, found by name, so the tree must be built first
            goblin.Targets = new List<InteractableObject> { level.transform.Find("tree").GetComponent<InteractableObject>() };

            // the hero starts at the door with a damage of 5, while the wolf and the goblin each
            // have 10 hp
            var hero = Character(Child(level, "hero", RoadPoints[0]));
            hero.AddComponent<FightingWeapon>().Damage = 5f;
            Host.SetField(hero.AddComponent<BaseHero>(), "_workerType", E_PEOPLE_TYPE.E_HERO);
        }

        // a tower by the wolf's lair that shoots enemies in its range, and a trap on the road to the house
        private static void BuildDefences(GameObject level)
        {
            BuildWolfLair(level);
            // the tower stands at (5, 2), one step right of the stone's point; its 3.5 attack
            // radius covers the lair at (4, 4), about 2.24 away, and the patrol point (4, 2), 1
            // away
            var tower = Workplace(level, "tower", "tower", RoadPoints[4] + new Vector3(1f, 0f), State("guard", 0f, E_PEOPLE_TYPE.E_TIME_MANUAL));
            Host.SetField(tower, "_dangerWeight", 0);
            var weapon = new GameObject("weapon");
            weapon.transform.SetParent(tower.transform, false);
            var radar = new GameObject("radar_image");
            radar.transform.SetParent(weapon.transform, false);
            // the radar image uses the food sprite
            radar.AddComponent<SpriteRenderer>().sprite = Food;
            new GameObject("bullet").transform.SetParent(weapon.transform, false);
            weapon.AddComponent<ParticleSystem>();
            var gun = weapon.AddComponent<TowerWeapon>();
            gun.AttackRadius = 3.5f;
            gun.ReloadTime = 1f;

            // the trap sits halfway between the crossing's branch (4, 0) and the stone's point (4,
            // 2), at (4, 1)
            var trap = Child(level, "trap", (RoadPoints[2] + RoadPoints[4]) / 2f);
            var release = Workplace(level, "trap_release", "trap", trap.transform.position, State("release", 2f, E_PEOPLE_TYPE.E_WORKER, "dig"));
            // true keeps the world position, so the release stays at (4, 1) under the trap; it
            // starts inactive, and the trap gets it as TrapInteractable
            release.transform.SetParent(trap.transform, true);
            release.gameObject.SetActive(false);
            Host.SetField(release, "_dangerWeight", 0);
            Host.SetField(trap.AddComponent<Trap>(), "TrapInteractable", release);
        }

        public static readonly Sprite Key = MapScene.MakeSprite("key");

        // two flying workers with their work, two workplaces of their own kind, a pig and a bird, two quests, a
        // bridge built in stages and a military tent
        private static void BuildSpecials(GameObject level)
        {
            // the flying carpet lives on its base and brings what it gathers there
            var carpetBase = Workplace<CarpetWorkplaceController>(level, "carpet_base", "carpet_base", RoadPoints[1] + new Vector3(0f, -2f));
            // the carpet is a child of its base, placed at the base's position (2, -2); the base
            // has no states
            var carpet = Character(Child(carpetBase.gameObject, "carpet", carpetBase.transform.position));
            var carpetWorker = carpet.AddComponent<CarpetWorker>();
            Host.SetField(carpetWorker, "_workerType", E_PEOPLE_TYPE.E_FLYING_CARPET);
            // the bag is a child at the carpet's position and starts hidden
            carpetWorker.BagObject = Child(carpet, "bag", carpet.transform.position);
            carpetWorker.BagObject.SetActive(false);
            // the far field at (6, -2) is worked by the E_FLYING_CARPET kind and gives 4 food
            Workplace(level, "far_field", "field", RoadPoints[3] + new Vector3(0f, -2f),
                State("harvest", 2f, E_PEOPLE_TYPE.E_FLYING_CARPET, income: Resources((Food, 4))));

            // the raven flies from its nest, and back to the door with its bag
            var raven = Character(Child(level, "raven", RoadPoints[4] + new Vector3(1f, 0f)));
            // the raven starts at (5, 2); the crystal at (5, 4) is worked by the E_RAVEN kind and
            // gives 2 mana
            Host.SetField(raven.AddComponent<RavenWorker>(), "_workerType", E_PEOPLE_TYPE.E_RAVEN);
            Workplace(level, "crystal", "crystal", RoadPoints[5] + new Vector3(1f, 0f),
                State("pick", 1f, E_PEOPLE_TYPE.E_RAVEN, income: Resources((Mana, 2))));

            // a well drawn twice, its sprite following its state, and a workshop worked in until called off
            var well = Workplace<RepeatWorkerController>(level, "well", "well", RoadPoints[1] + new Vector3(0f, 1f),
                State("draw", 1f, E_PEOPLE_TYPE.E_WORKER, "pick", income: Resources((Food, 1)), incomeAtOnce: true));
            // image is the child InteractableParts created, which Find relies on; the map gives
            // the draw state the food sprite, applied on start
            well.GetComponent<RepeatWorkerController>().RepeatCount = 2;
            var sprites = well.transform.Find("image").gameObject.AddComponent<StatesSpritesMap>();
            sprites.Map = new StateNameToSpriteDict { { "draw", Food } };
            sprites.ExecOnStart = true;
            // the workshop's work state has no work time, and its icon child gets a SpriteRenderer
            // and a BuildingIcon
            var workshop = Workplace<BuildingWorkerController>(level, "workshop", "factory", RoadPoints[2] + new Vector3(1f, -1f), State("work", 0f, E_PEOPLE_TYPE.E_WORKER));
            Child(workshop.gameObject, "icon", workshop.transform.position).AddComponent<SpriteRenderer>().gameObject.AddComponent<BuildingIcon>();

            // a pig that wanders in its pen, a path with points half a step apart off the house's end of the road,
            // until a worker carries it home
            var road = level.GetComponent<Graph>();
            // adds four points left of the house, (3.5, 4), (3, 4), (2.5, 4) and (2, 4), at
            // indices 6 to 9; the first edge joins the house (5) to 6 and each later edge joins
            // the previous new point, e.g. for i = 2 the count is 8, so the edge is 6-7
            for (int i = 1; i <= 4; i++)
            {
                road.Points.Add(new GraphPoint { Point = RoadPoints[5] - new Vector3(0.5f * i, 0f), Property = "" });
                road.Edges.Add(new Edge { Start = i == 1 ? 5 : road.Points.Count - 2, End = road.Points.Count - 1 });
            }
            // the pen is the last of those points, (2, 4); the pig's own graph is relative to it,
            // running from (0, 0) to (2, 0), which is the house
            var pen = RoadPoints[5] - new Vector3(2f, 0f);
            var pigObject = Child(level, "pig", pen);
            var pigGraph = pigObject.AddComponent<Graph>();
            pigGraph.Points.Add(new GraphPoint { Point = Vector3.zero });
            pigGraph.Points.Add(new GraphPoint { Point = RoadPoints[5] - pen });
            // the pig is not built through Workplace: InteractableParts gives it catch, done by a
            // worker, and then home, which adds 6 food at once, and WorkerController is added
            // afterwards
            InteractableParts(pigObject, "pig", State("catch", 1f, E_PEOPLE_TYPE.E_WORKER, "pick"),
                State("home", 0f, E_PEOPLE_TYPE.E_TIME_MANUAL, income: Resources((Food, 6)), incomeAtOnce: true));
            pigObject.AddComponent<WorkerController>();
            pigObject.AddComponent<SphereCollider>().radius = 0.3f;
            pigObject.transform.Find("image").gameObject.AddComponent<Animator>();
            // the pig moves in a loop, pausing 0.5 between points
            pigObject.AddComponent<Pig>().MoveSettings = new NpcMoveSettings { MoveType = NpcMoveType.LOOP, PauseTimer = 0.5f };

            // the bird is a CBird3D at the origin with nothing else set
            Child(level, "bird", Vector3.zero).AddComponent<CBird3D>();

            // the ducks turn as the lamp of their colour says, and an objective waits for both; the sawmill gives a
            // plank a second, three in all
            var ducks = Child(level, "ducks_quest", Vector3.zero).AddComponent<DucksQuest>();
            // the ducks stand at (-1, 1) and (-1, -1); each starts in its colour's state, with
            // done as its second state
            ducks.Ducks = new List<InteractableObject>
            {
                Workplace(level, "duck_red", "duck", RoadPoints[0] + new Vector3(-1f, 1f), State("red", 0f, E_PEOPLE_TYPE.E_TIME_MANUAL), State("done", 0f, E_PEOPLE_TYPE.E_TIME_MANUAL)),
                Workplace(level, "duck_green", "duck", RoadPoints[0] + new Vector3(-1f, -1f), State("green", 0f, E_PEOPLE_TYPE.E_TIME_MANUAL), State("done", 0f, E_PEOPLE_TYPE.E_TIME_MANUAL))
            };
            // the lamps stand at (1.5, 2) and (2.5, 2); foreach gives each pass its own colour, so
            // each lamp's listener passes its own colour
            foreach (var (colour, x) in new[] { ("red", -0.5f), ("green", 0.5f) })
            {
                var lamp = Workplace(level, "lamp_" + colour, "lamp", RoadPoints[1] + new Vector3(x, 2f), State("light", 1f, E_PEOPLE_TYPE.E_WORKER, "magic"));
                // GetStates[0] is the light state, so ducks.Activate is called on that state's end
                // interaction
                lamp.StatesApi.GetStates[0].Interaction.EndInteraction.AddListener(() => ducks.Activate(colour));
            }
            var objective = Child(level, "objective_ducks", Vector3.zero).AddComponent<CObjective>();
            objective.TranslationKey = "Goal_ducks";
            // the sub-objective reads the same list that DucksQuest holds
            var turned = Child(objective.gameObject, "ducks", Vector3.zero).AddComponent<CSubObjectiveCurrentState>();
            turned.TargetStateName = "done";
            turned.TargetObjects = ducks.Ducks;
            var mine = Child(level, "sawmill", RoadPoints[3] + new Vector3(0f, 1f)).AddComponent<ResourcesPerSecond>();
            mine.Period = 1f;
            mine.ResSprite = Wood;
            mine.ResCount = 1;
            mine.ResLimit = 3;
            mine.IsLimited = true;
            mine.ActiveOnStart = true;
            mine.OnResExhausted = new UnityEvent();
            // the progress bar runs in manual mode, with back and fill images
            var bar = Ui.Add<CProgressBar>("progress", mine.gameObject);
            bar.ManualMode = true;
            Ui.Add<Image>("back", bar.gameObject);
            Ui.Add<Image>("fill", bar.gameObject);

            // the bridge: a worker lays it for a food a second, then it settles for two seconds by itself
            var bridge = Workplace<QuestWorkerController>(level, "bridge", "bridge", new Vector3(0.5f, -1.5f),
                State("lay", 0f, E_PEOPLE_TYPE.E_WORKER, "build", price: Resources((Food, 4))),
                State("settle", 2f, E_PEOPLE_TYPE.E_TIME, price: Resources((Food, 4))));
            // the offset child sits half a step above the bridge at (0.5, -1.5); each of its two
            // states costs 4 food
            Child(bridge.gameObject, "offset1", bridge.transform.position + new Vector3(0f, 0.5f));
            var icon = Host.NewPrefab("workplace_icon");
            Child(icon, "image", Vector3.zero).AddComponent<SpriteRenderer>();
            // the quest controller gets the icon prefab's WorkplaceIcon, which has an image child
            // with a SpriteRenderer
            bridge.GetComponent<QuestWorkerController>().WorkplaceIconPrefab = icon.AddComponent<WorkplaceIcon>();

            // the military tent: a worker mans it, and its militia fights the enemies in its reach until called back
            var tent = Workplace<MilitaryTent>(level, "tent", "tent", new Vector3(3f, -1.5f), State("guard", 0f, E_PEOPLE_TYPE.E_WORKER));
            // the tent's icon starts darkened
            Child(tent.gameObject, "icon", tent.transform.position).AddComponent<SpriteRenderer>().gameObject.AddComponent<BuildingIcon>().Darken();
            var border = Child(tent.gameObject, "border", tent.transform.position).AddComponent<SpriteRenderer>();
            border.sprite = Food;
            // the militia is a Worker of kind E_MILITIA under the tent, with a damage of 5
            var militia = Character(Child(tent.gameObject, "militia", tent.transform.position));
            militia.AddComponent<FightingWeapon>().Damage = 5f;
            var militiaWorker = militia.AddComponent<Worker>();
            Host.SetField(militiaWorker, "_workerType", E_PEOPLE_TYPE.E_MILITIA);
            Host.SetField(militiaWorker, "_config", new WorkerConfig { IdleWaitTime = 1f });
            // the militia wakes with the level, and goes into the tent as the level starts
            level.GetComponent<CLevelConfig>().StartLevelEvent.AddListener(() => militia.SetActive(false));
            // the tent attacks within radius 3, its border renderer uses the food sprite, and its
            // own object is its hotspot
            var military = tent.GetComponent<MilitaryTent>();
            military.AttackRadius = 3f;
            military.BorderRenderer = border;
            military.TentHotspotGameObject = tent.gameObject;
        }

        // an altar: the worker casts, then the spell lasts its time (the "cast_duration" state's)
        private static InteractableObject Altar(GameObject level, string name, Vector3 position, float duration)
        {
            // cast is state 0 and cast_duration is state 1; the indicator and its two children sit
            // at the altar's position
            var altar = Workplace(level, name, "altar", position, State("cast", 1f, E_PEOPLE_TYPE.E_WORKER, "magic"),
                State("cast_duration", duration, E_PEOPLE_TYPE.E_TIME));
            var indicator = Child(altar.gameObject, "indicator", position).AddComponent<AltarIndicator>();
            indicator.BlockedIndicator = Child(indicator.gameObject, "blocked", position);
            indicator.BrokenIndicator = Child(indicator.gameObject, "broken", position);
            indicator.BlockedIndicator.SetActive(false);
            // both indicators start hidden
            indicator.BrokenIndicator.SetActive(false);
            return altar;
        }

        // two altars (a spell that speeds workers up, one that breaks the stones), stones, a field the drought
        // dries, and the weather: day, night (the altars fall silent) and drought
        private static void BuildSpellsAndWeather(GameObject level, CLevelConfig config)
        {
            // the speed altar stands at (2, 1) and lasts 3; its spell, with a speed-up percent of
            // 50, starts on the cast state's end interaction
            var speed = Altar(level, "speed_altar", RoadPoints[1] + new Vector3(0f, 1f), 3f);
            var speedUp = speed.gameObject.AddComponent<SpeedUpSpell>();
            speedUp.SpeedUpPercent = 50f;
            speed.StatesApi.GetStates[0].Interaction.EndInteraction.AddListener(speedUp.Activate);
            // the break altar stands at (5, -1) and lasts 1
            var breaking = Altar(level, "break_altar", RoadPoints[2] + new Vector3(1f, -1f), 1f);
            var breakStones = breaking.gameObject.AddComponent<BreakStonesSpell>();
            breakStones.DustPrefab = Host.NewPrefab("dust");
            breaking.StatesApi.GetStates[0].Interaction.EndInteraction.AddListener(breakStones.Activate);
            // two stones at (7, 1) and (8, 1); their GameObject tag is Stone, while their
            // InteractableObject tag is stone
            for (int i = 1; i <= 2; i++)
                Workplace(level, "stone_" + i, "stone", RoadPoints[3] + new Vector3(i, 1f), State("rock", 5f, E_PEOPLE_TYPE.E_WORKER, "dig"))
                    .gameObject.tag = "Stone";

            // the field at (0, -2) has the tag Field and a cooldown state of 10, the same tag and
            // state the fields bonus in Build names
            var field = Workplace(level, "field", "Field", RoadPoints[0] + new Vector3(0f, -2f), State("cooldown", 10f, E_PEOPLE_TYPE.E_TIME_MANUAL));
            field.gameObject.tag = "Field";
            // the drought is built under a holder child of the field, so its parent is the holder
            // rather than the root; state 0 is init and state 1 is dry
            var drought = Workplace(Child(field.gameObject, "drought_holder", field.transform.position), "drought", "drought",
                field.transform.position, State("init", 0f, E_PEOPLE_TYPE.E_TIME), State("dry", 2f, E_PEOPLE_TYPE.E_WORKER, "dig"));
            var dry = drought.gameObject.AddComponent<Drought>();
            // the drought dries the field as it comes, and can be clicked; dug out, it gives the cooldown back
            drought.StatesApi.GetStates[0].Interaction.EndInteraction.AddListener(dry.Activate);
            drought.StatesApi.GetStates[0].Interaction.EndInteraction.AddListener(drought.EnableInteracation);
            drought.StatesApi.GetStates[1].Interaction.EndInteraction.AddListener(dry.Deactivate);

            // three weather cycles of length 5 each, in the order day, night, drought
            level.AddComponent<WeatherController>();
            config.WeatherCycles = new List<WeatherData>
            {
                new WeatherData { Type = WeatherTypes.DAY, WeatherCycleLength = 5, ActivationEvents = new WeatherActivationEvents() },
                new WeatherData { Type = WeatherTypes.NIGHT, WeatherCycleLength = 5, ActivationEvents = new WeatherActivationEvents() },
                new WeatherData { Type = WeatherTypes.DROUGHT, WeatherCycleLength = 5, ActivationEvents = new WeatherActivationEvents() }
            };
            var silence = level.AddComponent<SilenceSpell>();
            // the night processor targets NIGHT; its events call silence.Enable on OnEnable and
            // silence.Disable on OnDisable
            var night = Child(level, "night", Vector3.zero).AddComponent<WeatherActivationProcessor>();
            var events = new WeatherActivationEvents();
            events.OnEnable.AddListener(silence.Enable);
            events.OnDisable.AddListener(silence.Disable);
            Host.SetField(night, "TargetWeather", WeatherTypes.NIGHT);
            Host.SetField(night, "_activationEvents", events);
        }

        // a label, then cells with an icon and a count
        private static GameObject ResourceRow(string name, GameObject parent)
        {
            // four cells, cell_0 to cell_3, follow the label
            var row = Ui.Object(name, parent);
            Ui.Text("label", row);
            for (int i = 0; i < 4; i++)
            {
                var cell = Ui.Object("cell_" + i, row);
                Ui.Add<Image>("icon", cell);
                Ui.Text("count", cell);
            }
            return row;
        }

        private static CIncomeText IncomeTextPrefab()
        {
            // the income text prefab has a Text on its object and an icon child, and its
            // CIncomeText is returned
            var text = Host.NewPrefab("income_text", typeof(RectTransform));
            text.AddComponent<Text>();
            Ui.Add<Image>("icon", text);
            return text.AddComponent<CIncomeText>();
        }

        public static GameObject WorkerPrefab()
        {
            // the image child made by Character gets an AnimationHelper; the Worker is of kind
            // E_WORKER with an idle wait of 1
            var worker = Character(Host.NewPrefab("worker"));
            worker.transform.Find("image").gameObject.AddComponent<AnimationHelper>();
            var w = worker.AddComponent<Worker>();
            Host.SetField(w, "_workerType", E_PEOPLE_TYPE.E_WORKER);
            Host.SetField(w, "_config", new WorkerConfig { IdleWaitTime = 1f });
            return worker;
        }

        // an object the player clicks: its states, its click area, its image that lights up, its workplace
        public static InteractableObject Workplace(GameObject level, string name, string tag, Vector3 position, params StateData[] states) =>
            Workplace<WorkerController>(level, name, tag, position, states);

        // the same with a workplace of its own kind
        private static InteractableObject Workplace<T>(GameObject level, string name, string tag, Vector3 position, params StateData[] states) where T : WorkerController
        {
            // the object is made with Child at the given world position and given its parts, and T
            // is added last
            var io = InteractableParts(Child(level, name, position), tag, states);
            io.gameObject.AddComponent<T>();
            return io;
        }

        // what makes an object one the player clicks: its states, its click area, its image that lights up
        private static InteractableObject InteractableParts(GameObject go, string tag, params StateData[] states)
        {
            // the object's name becomes its title, e.g. duck_red
            string name = go.name;
            var io = go.AddComponent<InteractableObject>();
            // it does not block the road it stands by
            Host.SetField(io, "_dangerWeight", 0);
            Host.SetField(io, "_tag", tag);
            Host.SetField(io, "_nameTitle", name);
            // states keep the order passed, so GetStates[0] is the first StateData given, which
            // the lamps, altars and drought depend on
            go.AddComponent<StateController>().GetStates.AddRange(states);
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<InteractionController>();
            var image = new GameObject("image");
            image.transform.SetParent(go.transform, false);
            // the image child holds the SpriteRenderer, with a material named hit_material, and
            // the HitImage; other code finds this child by the name image
            image.AddComponent<SpriteRenderer>().material = new Material((Shader)null) { name = "hit_material" };
            image.AddComponent<HitImage>();
            return io;
        }
    }
}
