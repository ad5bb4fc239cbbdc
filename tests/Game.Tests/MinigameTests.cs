/*
 * Plays each minigame scene through Host as a player would, then checks what the screen shows and
 * what the profile stores. Every class here derives from MinigameTest, whose StartMinigame
 * prepares a saved profile, builds the game controller, loads the level and runs one frame.
 * Helpers turn player actions (clicks, drags, mouse positions, held buttons) into events or input,
 * then advance time with Host.Run, Host.Frame or Host.RunUntil. The order of these calls and the
 * time steps chosen decide how far the game has got when an assertion runs. MinigameRuleTests
 * calls game methods directly to check single rules without playing a round.
 */
using System.Linq;
using CardGame;
using Example;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // a minigame's scene started as the map starts it
    public abstract class MinigameTest : GameTest
    {
        /// <summary>
        /// A saved profile and the registered start scenes must exist before the controller is
        /// built. The one frame after LoadScene lets the level's objects start before a test looks
        /// them up. The controller is returned so a test can read gc.Profile once the level ends.
        /// </summary>
        protected static GameController StartMinigame(int level)
        {
            SavedProfiles("Anna");
            StartScenes.Register();
            var gc = StartScenes.BuildGameController().GetComponent<GameController>();
            // The number is joined into the scene name; level 3, for example, loads "Level_3".
            Host.LoadScene("Level_" + level);
            Host.Frame();
            return gc;
        }
    }

    public class CardsTests : MinigameTest
    {
        /// <summary>
        /// Two cards match when their Photo sprites are the same object, which is how the test
        /// finds pairs and a wrong pick.
        /// </summary>
        private static Sprite Picture(Card card) => card.transform.Find("Photo").GetComponent<Image>().sprite;

        [Fact]
        public void CardsAreShownHiddenThenOpenedInPairsAndTheLastPairEndsTheGame()
        {
            var gc = StartMinigame(MinigameScenes.Cards);
            var cards = Object.FindObjectsOfType<Card>().ToList();
            // Six cards make three pairs.
            Assert.Equal(6, cards.Count);
            // Half a second in, every face is still shown; by three seconds in total, all are
            // hidden again.
            Host.Run(0.5f, 0.1f);
            Assert.True(cards.All(c => c.transform.Find("Photo").GetComponent<Image>().enabled));
            Host.Run(2.5f, 0.1f);
            Assert.True(cards.All(c => !c.transform.Find("Photo").GetComponent<Image>().enabled));

            var first = cards[0];
            // Any card with a different picture, so these two clicks cannot match.
            var wrong = cards.First(c => Picture(c) != Picture(first));
            first.SendMessage("OnMouseUp");
            wrong.SendMessage("OnMouseUp");
            Host.Run(1f, 0.1f);
            // A second after a mismatch, the first card is turned face down again.
            Assert.False(first.transform.Find("Photo").GetComponent<Image>().enabled);

            // The distinct pictures are taken with ToList before any click; each loop opens both
            // cards of one pair and waits a second.
            foreach (var picture in cards.Select(Picture).Distinct().ToList())
            {
                foreach (var card in cards.Where(c => Picture(c) == picture))
                    card.SendMessage("OnMouseUp");
                Host.Run(1f, 0.1f);
            }
            // The extra three seconds let the last pair end the game and bring up the result
            // panel.
            Host.Run(3f, 0.1f);

            Assert.True(IsActive("Canvas/result_panel"));
            // The earlier wrong try still leaves a total of 3000 for the three pairs, stored with
            // medal 3.
            Assert.Equal("Total: 3000", Find<Text>("Canvas/result_panel/score").text);
            var stats = gc.Profile.GetLevelStats(MinigameScenes.Cards);
            Assert.Equal(3000, stats.BestScore);
            Assert.Equal(3, stats.Medal);

            // Continue leaves the level for the map scene.
            Click("Canvas/result_panel/continue_button");
            WaitFor(MapScene.Name);
        }
    }
}

namespace Game.Tests
{
    public class ShootingTests : MinigameTest
    {
        // the player points at a spot of the world in the zone, the staff turns there, and a click shoots
        private static float ShootAt(Vector3 world)
        {
            // The mouse is put on the screen point of the world spot, so the click on the zone
            // aims there.
            Input.mousePosition = Camera.main.WorldToScreenPoint(world);
            Click("Canvas/zone");
            // The angle is read right after the click; the one second run in 0.01 s steps then
            // plays the shot out before the caller checks the bat.
            float aim = Find<Transform>("Canvas/staff").eulerAngles.z;
            Host.Run(1f, 0.01f);
            return aim;
        }

        [Fact]
        public void AShotThatHitsABatScoresAMissDoesNotAndTheTimeEndsTheGame()
        {
            var gc = StartMinigame(MinigameScenes.Shooting);
            var bat = Find<Bat>("Canvas/bat_left");
            var head = bat.body.transform.Find("head");
            // Waits up to 600 steps of 0.05 s for the bat's head to come below y = 4.
            Assert.True(Host.RunUntil(() => head.position.y < 4f, 600, 0.05f));
            // The pointer enters the zone before the first click on it.
            PointerEnter("Canvas/zone");

            // A shot at (0, 2) hits nothing, so no bat is counted down.
            float up = ShootAt(new Vector3(0f, 2f));
            Assert.Equal(0, bat.down_bat_count);
            // the bat comes down at 1.5 a second: the shot aims where its head will be; its wings, below, take it
            float flight = Vector3.Distance(new Vector3(0f, -4f), head.position) / 30f;
            // Differing angles show that the staff turned for the second aim.
            Assert.NotEqual(up, ShootAt(head.position - new Vector3(0f, 1.5f * flight)));
            Assert.Equal(1, bat.down_bat_count);
            // One bat down shows 150.
            Assert.Equal("150", Find<Text>("Canvas/score").text);

            // Sixteen more seconds run the time out and end the game.
            Host.Run(16f, 0.1f);
            Assert.True(IsActive("Canvas/result_panel"));
            Assert.Equal("Level complete", Find<Text>("Canvas/result_panel/title").text);
            Assert.Equal(150, gc.Profile.GetLevelStats(MinigameScenes.Shooting).BestScore);
            // Counter1 holds the single bat brought down.
            Assert.Equal(1, gc.Profile.GetLevelStats(MinigameScenes.Shooting).Counter1);
        }
    }
}

namespace Game.Tests
{
    using Assets.Scripts.Minigames.BattleShips;
    using UnityEngine.EventSystems;

    public class BattleshipsTests : MinigameTest
    {
        // where the ten ships go: length, column, row (each lies along its row)
        private static readonly (int length, int x, int y)[] Fleet =
        {
            (4, 0, 0), (3, 5, 0), (3, 0, 2), (2, 4, 2), (2, 7, 2), (2, 0, 4), (1, 3, 4), (1, 5, 4), (1, 7, 4), (1, 0, 6)
        };

        private static BattleShipsController Game => BattleShipsController.Instance;

        /// <summary>
        /// Cells are named by grid, column and row, as in cell_4_2.
        /// </summary>
        private static GridCell Cell(string grid, int x, int y) => Find<GridCell>($"Canvas/{grid}/cell_{x}_{y}");

        // the player drags a ship from its dock and lets it go over a cell, or over nothing
        private static void DragShip(int length, GridCell onto)
        {
            var dock = Find<ShipDeployUi>("Canvas/dock_" + length);
            // The drag starts with the pointer over the dock itself.
            var data = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = dock.gameObject } };
            ExecuteEvents.Execute(dock.gameObject, data, ExecuteEvents.beginDragHandler);
            // Before the drop, the raycast is swapped to the target cell and its position, or to
            // an empty result for a drop over nothing.
            data.pointerCurrentRaycast = onto == null ? new RaycastResult() : new RaycastResult { gameObject = onto.gameObject, worldPosition = onto.transform.position };
            // End-drag goes to whatever the begin-drag handling left in data.pointerDrag.
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            // One frame lets the drop take effect before the caller checks counts.
            Host.Frame();
        }

        private static void Shoot(GridCell cell)
        {
            // Waits up to 1000 steps of 0.1 s until it is the player's turn to pick a target, so
            // shots alternate with the enemy's.
            Assert.True(Host.RunUntil(() => Game.GameState == BattleShipsController.GameStates.GAME_SELECT_TARGET, 1000, 0.1f));
            ExecuteEvents.Execute(cell.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Host.Frame();
        }

        private static void DeployTheFleet()
        {
            // A drop over nothing must leave all four single ships in the dock.
            DragShip(1, null);
            Assert.Equal("4", Find<Text>("Canvas/dock_1/count").text);
            foreach (var (length, x, y) in Fleet)
            {
                DragShip(length, Cell("player_grid", x, y));
                // Only after the four-long ship at (0,0) to (3,0) is a single ship tried at (2,1).
                // That cell touches the ship, so the dock count stays 4.
                if (length != 4)
                    continue;
                DragShip(1, Cell("player_grid", 2, 1));
                Assert.Equal("4", Find<Text>("Canvas/dock_1/count").text);
            }
            // All ten ships placed enable the start button.
            Assert.Equal(10, Game.PlayerShips.Count);
            Assert.True(Find<Button>("Canvas/start_button").interactable);
            Click("Canvas/start_button");
        }

        [Fact]
        public void TheFleetIsDeployedTheShotsAlternateAndSinkingEveryShipWins()
        {
            var gc = StartMinigame(MinigameScenes.Battleships);
            DeployTheFleet();
            var enemyCells = Object.FindObjectsOfType<GridCell>().Where(c => c.Grid == Game.EnemyGrid).ToList();
            // The enemy fleet also fills 20 cells.
            Assert.Equal(20, enemyCells.Count(c => c.IsOccupied));

            // A miss on a free, valid cell passes the turn; the enemy's reply shows as some hit
            // player cell.
            Shoot(enemyCells.First(c => !c.IsOccupied && Game.EnemyGrid.IsValidToAttack(c)));
            Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<GridCell>().Any(c => c.Grid == Game.PlayerGrid && c.IsHitted), 1000, 0.1f));

            // The occupied cells are fixed with ToList before shooting; each Shoot waits for the
            // player's turn again.
            foreach (var cell in enemyCells.Where(c => c.IsOccupied).ToList())
                Shoot(cell);
            Assert.True(Host.RunUntil(() => Game.EnemyShips.All(s => s.IsDestroyed), 600, 0.1f));
            // The two extra seconds let the result panel come up after the last ship sinks.
            Host.Run(2f, 0.1f);

            Assert.True(IsActive("Canvas/result_panel"));
            Assert.Equal("10", Find<Text>("Canvas/result_panel/info_1").text);
            // The best score is only bounded from below here.
            Assert.True(gc.Profile.GetLevelStats(MinigameScenes.Battleships).BestScore >= 10000);
        }
    }
}

namespace Game.Tests
{
    public class RaceTests : MinigameTest
    {
        [Fact]
        public void StarsRocksAClockAndAShieldMeetTheCarTheTimerEndsTheRaceAndTheCarFollowsTheMouse()
        {
            var gc = StartMinigame(MinigameScenes.Race);
            var score = Find<Text>("race/score");
            var timer = Find<CountDownTimer>("race/timer");

            // a thing sets off every two seconds and takes two (and a little) to reach the car
            Host.Run(6.8f, 0.05f);
            // At 6.8 s two stars have reached the car: score 2, star count 2 and a full silver
            // star.
            Assert.Equal("2", score.text);
            Assert.Equal("2", Find<Text>("race/stars/count").text);
            Assert.Equal(1f, Find<Image>("race/stars/silver_star").fillAmount);
            Host.Run(2f, 0.05f);
            // Two seconds later a rock takes a point off.
            Assert.Equal("1", score.text);
            Host.Run(2f, 0.05f);
            float paused = timer.TimeLeft;
            Host.Run(1f, 0.05f);
            // After the clock is taken, the timer stands still for a second (compared to two
            // decimals).
            Assert.Equal(paused, timer.TimeLeft, 2);
            Host.Run(1.2f, 0.05f);
            // The next thing met gives the car a shield.
            Assert.True(Find<CarController>("race/car").Shield);
            Host.Run(1.6f, 0.05f);
            // With the shield up, the rock that follows leaves the score at 1.
            Assert.Equal("1", score.text);
            // the hammer breaks the rock behind it
            var borders = Find<Transform>("race/Borders");
            // Waits up to 60 steps for a negative border to be switched off.
            Assert.True(Host.RunUntil(() => borders.GetComponentsInChildren<CarGame.Border>(true).Any(b => b.isNegative && !b.gameObject.activeSelf), 60, 0.05f));

            // The mouse is held at world (0, -4) for 1.2 s, and the car's body must end within 0.2
            // of CarLine * 2.
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0f, -4f));
            Host.SetMouseButton(0, true);
            Host.Run(1.2f, 0.05f);
            Host.SetMouseButton(0, false);
            Assert.True(Vector3.Distance(MinigameScenes.CarLine * 2f, Find<Transform>("race/car/body").position) < 0.2f);

            // Waits up to 1000 steps of 0.1 s for the timer to end the race; the best score stored
            // is 500.
            Assert.True(Host.RunUntil(() => IsActive("race/result_panel"), 1000, 0.1f));
            Assert.Equal(500, gc.Profile.GetLevelStats(MinigameScenes.Race).BestScore);
        }
    }
}

namespace Game.Tests
{
    public class PotionTests : MinigameTest
    {
        // the player clicks a falling ingredient of the given kind, if one is on the screen and no other covers it
        private static bool ClickIngredient(System.Func<Sprite, bool> wanted)
        {
            // A candidate must show the wanted sprite, be below y = 4.5, and be the first collider
            // that a 2D raycast at its own position meets; otherwise another sprite covers it.
            var ingredient = Find<Transform>("Canvas/ingredients").GetComponentsInChildren<SpriteRenderer>()
                .FirstOrDefault(i => wanted(i.sprite) && i.transform.position.y < 4.5f
                    && Physics2D.Raycast(i.transform.position, Vector2.zero).collider?.gameObject == i.gameObject);
            // Returning false lets RunUntil keep stepping until a matching ingredient falls into
            // reach.
            if (ingredient == null)
                return false;
            Input.mousePosition = Camera.main.WorldToScreenPoint(ingredient.transform.position);
            // Press and release span one frame; the 0.6 s after that lets the ingredient land
            // before the next pick.
            Host.SetMouseButton(0, true);
            Host.Frame();
            Host.SetMouseButton(0, false);
            Host.Run(0.6f, 0.05f);
            return true;
        }

        [Fact]
        public void IngredientsDroppedInTheRecipesOrderBrewEachPotionAndAWrongOneStartsItOver()
        {
            var gc = StartMinigame(MinigameScenes.Potions);
            // The help panel is closed first so the game starts.
            Click("Canvas/help_panel/close_button");
            var recipe = new[] { Find<Image>("Canvas/recipe/slot_1/image"), Find<Image>("Canvas/recipe/slot_2/image") };

            // An ingredient other than the recipe's first is picked on purpose, and afterwards
            // both slot images are white.
            Assert.True(Host.RunUntil(() => ClickIngredient(s => s != recipe[0].sprite), 400, 0.05f));
            Assert.True(recipe.All(r => r.color == Color.white));

            // Each of two potions is brewed by picking the slot sprites in order; the potion's
            // image turns white once it is done.
            for (int potion = 0; potion < 2; potion++)
            {
                foreach (var slot in recipe)
                {
                    Assert.True(Host.RunUntil(() => ClickIngredient(s => s == slot.sprite), 400, 0.05f));
                }
                Assert.True(Host.RunUntil(() => Find<Image>($"Canvas/potions/potion_{potion + 1}/image").color == Color.white, 400, 0.05f));
            }

            Assert.True(Host.RunUntil(() => IsActive("Canvas/result_panel"), 400, 0.05f));
            var stats = gc.Profile.GetLevelStats(MinigameScenes.Potions);
            // Two potions give 2000, Counter1 2 and medal 3.
            Assert.Equal(2000, stats.BestScore);
            Assert.Equal(2, stats.Counter1);
            Assert.Equal(3, stats.Medal);
        }
    }
}

namespace Game.Tests
{
    using tournament;
    using UnityEngine.EventSystems;

    public class TournamentTests : MinigameTest
    {
        /// <summary>
        /// Looked up on every use, so each round sees the controller of the current scene.
        /// </summary>
        private static TournamentController Game => Object.FindObjectOfType<TournamentController>();

        // a round: the countdown, the spurs all through the gallop, then a click on the target when the sight is
        // at the given place (a zone's middle, or a gap between zones)
        private static void Ride(float aimAt)
        {
            // The countdown must first appear and then go away before the gallop.
            Assert.True(Host.RunUntil(() => IsActive("tournament/Canvas/Counter"), 2000, 0.05f));
            Assert.True(Host.RunUntil(() => !IsActive("tournament/Canvas/Counter"), 2000, 0.05f));
            // Seventy frames of 0.05 s alternate pressed and released, giving 35 presses over 3.5
            // s.
            for (int i = 0; i < 70; i++)
            {
                Host.SetMouseButton(0, i % 2 == 0);
                Host.Frame(0.05f);
            }
            Assert.True(Host.RunUntil(() => Game.LastHit == HitMenuState.TARGETING, 4000, 0.05f));
            var sight = Find<RectTransform>("tournament/Canvas/hit_panel/sight");
            // Steps of 0.005 s keep the moving sight from jumping past the aim point; it must come
            // within 5 units of aimAt.
            Assert.True(Host.RunUntil(() => Mathf.Abs(sight.anchoredPosition.x - aimAt) < 5f, 2000, 0.005f));
            // The click goes to the sight's parent, the panel that takes it.
            ExecuteEvents.Execute(sight.parent.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Host.Frame();
        }

        [Fact]
        public void ThreeRoundsAreRiddenAHitToTheHeadUnhorsesAMissLosesAndTwoWinsTakeTheTournament()
        {
            var gc = StartMinigame(MinigameScenes.Tournament);
            Assert.True(Host.RunUntil(() => IsActive("tournament/Canvas/Start"), 200, 0.05f));
            Assert.StartsWith("John against Sir ", Find<Text>("tournament/Canvas/Start/panel_background/panel_body/message/Head/Body").text);
            // At 105 the lance strikes the head, and the round's panel shows 7500 points.
            Ride(105f);
            Assert.Equal(HitMenuState.HIT_HEAD, Game.LastHit);
            Assert.True(Host.RunUntil(() => IsActive("tournament/Canvas/End"), 2000, 0.05f));
            Assert.Equal("Points: 7500", Find<Text>("tournament/Canvas/End/panel_background/panel_body/message/Body").text);
            Assert.Equal("A strong blow to the head!", Find<Text>("tournament/Canvas/bubble/text").text);

            // At 52 the lance misses, and the round's panel shows no points text.
            Ride(52f);
            Assert.Equal(HitMenuState.MISS, Game.LastHit);
            Assert.True(Host.RunUntil(() => IsActive("tournament/Canvas/End"), 2000, 0.05f));
            Assert.Equal("", Find<Text>("tournament/Canvas/End/panel_background/panel_body/message/Body").text);

            Ride(105f);
            Assert.True(Host.RunUntil(() => IsActive("tournament/Canvas/Final"), 4000, 0.05f));
            // Two head hits of 7500 make 15000, and Counter1 counts the two wins.
            Assert.Equal("Total points: 15000", Find<Text>("tournament/Canvas/Final/panel_background/panel_body/Final/TotalPoints").text);
            Assert.Equal(15000, gc.Profile.GetLevelStats(MinigameScenes.Tournament).BestScore);
            Assert.Equal(2, gc.Profile.GetLevelStats(MinigameScenes.Tournament).Counter1);

            // Restart reloads the same level, with the final panel hidden again.
            Click("tournament/Canvas/Final/restart_button");
            WaitFor("Level_" + MinigameScenes.Tournament);
            Assert.False(IsActive("tournament/Canvas/Final"));
        }
    }
}

namespace Game.Tests
{
    using Assets.Scripts.Minigames.BattleShips;

    public class MinigameRuleTests : MinigameTest
    {
        [Fact]
        public void TheResultKeepsTheBestScoreMedalAndCountAndTheShortestTime()
        {
            var gc = StartMinigame(MinigameScenes.Cards);
            var result = Find<CardGame.MinigameResult>("Canvas/result_panel");

            // Two results are shown one after the other: the first is better in score and medal,
            // the second in count and time.
            result.Show(new CardGame.MinigameGameData { Score = 3000, Medal = 3, Counter1 = 2, LevelTime = 50f, Type = MINIGAME_TYPE.MG_CARDS });
            result.Show(new CardGame.MinigameGameData { Score = 1500, Medal = 1, Counter1 = 4, LevelTime = 40f, Type = MINIGAME_TYPE.MG_CARDS });

            var stats = gc.Profile.GetLevelStats(MinigameScenes.Cards);
            // Stats keep the highest score and medal, the latest score, the higher Counter1, the
            // shorter time, and one completion per Show.
            Assert.Equal(3000, stats.BestScore);
            Assert.Equal(1500, stats.LastScore);
            Assert.Equal(3, stats.Medal);
            Assert.Equal(4, stats.Counter1);
            Assert.Equal(40f, stats.BestCompleteTime);
            Assert.Equal(2, stats.CompleteCount);
            // Forty seconds are shown as minutes and seconds, "0:40".
            Assert.Equal("0:40", Find<Text>("Canvas/result_panel/info_1").text);
        }

        [Fact]
        public void AShipNeedsRoomAndFreeNeighboursAndASunkShipClosesTheCellsAroundIt()
        {
            StartMinigame(MinigameScenes.Battleships);
            var grid = BattleShipsController.Instance.PlayerGrid;
            GridCell Cell(int x, int y) => Find<GridCell>($"Canvas/player_grid/cell_{x}_{y}");
            var ship = Object.Instantiate(BattleShipsController.Instance.Ship2Prefab, BattleShipsController.Instance.transform);
            ship.Init();

            // A two-long ship along the row at column 9 would need column 10; at column 8 it takes
            // 8 and 9.
            Assert.False(grid.CanPlaceShip(Cell(9, 0), 2, true));
            Assert.True(grid.CanPlaceShip(Cell(8, 0), 2, true));
            // The ship covers (4,4) and (5,4).
            ship.SetCells(grid.GetShipCells(Cell(4, 4), 2, true));
            // (3,3) touches the ship diagonally and (5,4) is taken, so both are refused; (7,4)
            // leaves a free column and is allowed.
            Assert.False(grid.CanPlaceShip(Cell(3, 3), 1, true));
            Assert.False(grid.CanPlaceShip(Cell(5, 4), 1, true));
            Assert.True(grid.CanPlaceShip(Cell(7, 4), 1, true));

            Assert.Equal(GridCell.HitResult.MISS, Cell(0, 0).HitCell());
            Assert.Equal(GridCell.HitResult.DAMAGED, Cell(4, 4).HitCell());
            Assert.True(grid.IsValidToAttack(Cell(3, 4)));
            // Hitting (5,4) after (4,4) sinks the ship.
            Assert.Equal(GridCell.HitResult.DESTROYED, Cell(5, 4).HitCell());
            Assert.True(ship.IsDestroyed);
            // The sinking marks the cells around the ship, such as (3,3) and (6,5), as hit and
            // closes them to attack.
            Assert.True(Cell(3, 3).IsHitted);
            Assert.False(grid.IsValidToAttack(Cell(6, 5)));
        }

        [Fact]
        public void TheEnemyHuntsAlongsideAHitAndThenAlongTheShip()
        {
            StartMinigame(MinigameScenes.Battleships);
            var grid = BattleShipsController.Instance.PlayerGrid;
            GridCell Cell(int x, int y) => Find<GridCell>($"Canvas/player_grid/cell_{x}_{y}");
            var ship = Object.Instantiate(BattleShipsController.Instance.Ship3Prefab, BattleShipsController.Instance.transform);
            ship.Init();
            // A three-long ship on (4,4), (5,4) and (6,4).
            ship.SetCells(grid.GetShipCells(Cell(4, 4), 3, true));
            var ai = new EnemyAi(grid);

            ai.ApplyLastShotResult(Cell(5, 4), Cell(5, 4).HitCell());
            // After one hit at (5,4), every target over ten tries is one of its four direct
            // neighbours.
            for (int i = 0; i < 10; i++)
            {
                var target = ai.GetShotTarget();
                Assert.True((target.X == 5 && System.Math.Abs(target.Y - 4) == 1) || (target.Y == 4 && System.Math.Abs(target.X - 5) == 1));
            }
            ai.ApplyLastShotResult(Cell(4, 4), Cell(4, 4).HitCell());
            // A second hit at (4,4) shows the ship lies along row 4, so every target stays in that
            // row.
            Assert.All(Enumerable.Range(0, 10).Select(_ => ai.GetShotTarget()), t => Assert.Equal(4, t.Y));
        }

        [Fact]
        public void TheFinishCheatEndsTheRaceTheSeaBattleAndTheTournament()
        {
            // Each level gets a fresh host and the same start as StartMinigame, except that the
            // controller's _isGamePlayCheats field is set before the level loads.
            foreach (var level in new[] { MinigameScenes.Race, MinigameScenes.Battleships, MinigameScenes.Tournament })
            {
                Host.Reset();
                SavedProfiles("Anna");
                StartScenes.Register();
                Host.SetField(StartScenes.BuildGameController().GetComponent<GameController>(), "_isGamePlayCheats", true);
                Host.LoadScene("Level_" + level);
                Host.Frame();
                if (level == MinigameScenes.Battleships)
                    BattleShipsController.Instance.SetState(BattleShipsController.GameStates.GAME_SELECT_TARGET);
                PressKey(KeyCode.KeypadEnter);
                // Any active result panel counts; the message names the level that failed.
                Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<CardGame.MinigameResult>(true).Any(r => r.gameObject.activeInHierarchy), 400, 0.05f), "level " + level);
            }
        }
    }
}
