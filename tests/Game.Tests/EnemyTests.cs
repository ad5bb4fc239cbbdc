/*
 * Tests a level scene through the LevelTest helpers: each test starts a level, often starts play,
 * then advances the game with Host.Run or Host.RunUntil and asserts on the resulting state.
 * Assertions on Host.RunUntil expect it to return true once its condition has held. The tests
 * cover a wolf scaring a worker and being beaten for a food price, a goblin thief being detained,
 * a tower and trap, timed effects, which workers can be scared, which road points count as
 * dangerous, and paying and refunding the price of targeting an enemy.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EnemyTests : LevelTest
    {
        /// <summary>
        /// Asks the unit controller again on every read, so each use sees the current worker list.
        /// </summary>
        private static List<IWorker> Workers => CLevelController.Instance.GetUnitController().GetWorkers();

        [Fact]
        public void AWolfScaresTheWorkingWorkerAndTheHeroBeatsItForItsPriceAndItCounts()
        {
            StartLevel(3);
            StartPlaying();
            bool scared = false;
            // The listeners go on before the tree is clicked so no scare is missed. The |= keeps
            // the flag true once any worker has been in ScaredState, even after he leaves it.
            Workers.ForEach(w => w.StateMachine.OnStateChanged.AddListener(() => scared |= w.StateMachine.CurrentState is ScaredState));
            ClickObject("tree");
            Wolf wolf = null;
            // Assigning inside the condition keeps the wolf found on the frame it appears.
            Assert.True(Host.RunUntil(() => (wolf = Object.FindObjectOfType<Wolf>()) != null, 600, 0.1f));
            // the bubble of the hovered wolf goes where it goes
            Host.Frame();
            PointerEnter(wolf.name);
            // The extra frame after the wolf settles lets the bubble catch up before the
            // comparison. Only x and y are compared.
            Assert.True(Host.RunUntil(() => wolf.transform.position.y < 0.1f, 600, 0.1f));
            Host.Frame();
            Assert.Equal((Vector2)wolf.transform.position, (Vector2)Find<Transform>("Level/bubble").position);

            Assert.True(Host.RunUntil(() => scared, 600, 0.1f));
            // The scare pauses the tree's work without undoing it: the transition has stopped but
            // keeps the progress it made.
            Assert.False(LevelObject("tree").CurrentStateData.Transition.InProgress);
            Assert.True(LevelObject("tree").CurrentStateData.Transition.Progress > 0f);

            IEnemy defeated = null;
            CLevelController.Instance.OnEnemyDefeated.AddListener(e => defeated = e);
            ClickObject(wolf.gameObject);
            // Beating the wolf costs 5 food. Play evidently starts with 10, as the price test
            // below shows: 10 - 8 = 2.
            Assert.Equal(5, Count(LevelScene.Food));
            Assert.True(wolf.IsWorkTarget);

            Assert.True(Host.RunUntil(() => defeated != null, 600, 0.1f));
            Assert.Same(wolf, defeated);
            // Food is still 5 after the wolf is defeated, so its price is not returned on a kill.
            Assert.Equal(5, Count(LevelScene.Food));
            Assert.Equal(1, GameController.Instance.Profile.GetCollectable(AwardCollectableType.KILL_X_WOLFS));
            Assert.DoesNotContain(wolf, CLevelController.Instance.GetUnitController().GetActiveEnemies());
        }

        [Fact]
        public void TheGoblinThiefTakesTheTreesWoodUnlessTheHeroHoldsItBack()
        {
            StartLevel(3);
            StartPlaying();
            var goblin = Object.FindObjectOfType<GoblinThief>();
            // The goblin has to be working before it can be clicked.
            Assert.True(Host.RunUntil(() => goblin.StateMachine.CurrentState is GoblinThiefWorkState, 600, 0.1f));

            ClickObject(goblin.gameObject);
            Assert.True(Host.RunUntil(() => goblin.StateMachine.CurrentState is GoblinDetainedState, 600, 0.1f));
            Assert.True(Host.RunUntil(() => goblin.StateMachine.CurrentState is GoblinThiefWaitState, 600, 0.1f));
            Assert.Equal("chop", LevelObject("tree").CurrentStateData.StateName);

            // The tree gets a longer limit here. Once its state data is gone, no wood has reached
            // the store.
            Assert.True(Host.RunUntil(() => LevelObject("tree").CurrentStateData == null, 1200, 0.1f));
            Assert.Equal(0, Count(LevelScene.Wood));
        }

        [Fact]
        public void TheGoblinThiefComesFromItsHomeAndABeatenOneGoesBackThere()
        {
            StartLevel(3);
            StartPlaying();
            var goblin = Object.FindObjectOfType<GoblinThief>();
            var hero = Find<BaseHero>("Level/hero");

            // what the hero's idle state does with an enemy in reach
            hero.StateMachine.SetState(new FightingState(hero, goblin));
            // The precision of 1 compares the distance to one decimal place.
            Assert.True(Host.RunUntil(() => !goblin.gameObject.activeSelf, 600, 0.1f));
            Assert.Equal(0f, Vector2.Distance(goblin.transform.position, Find<Transform>("Level/goblin_home").position), 1);
        }
    }

    public class DefenceTests : LevelTest
    {
        [Fact]
        public void TheTowerShootsTheWolfAndTheTrapCatchesAWorkerUntilAnotherFreesHim()
        {
            StartLevel(4);
            StartPlaying();
            IEnemy defeated = null;
            CLevelController.Instance.OnEnemyDefeated.AddListener(e => defeated = e);
            // In level 4 a wolf is defeated with no click at all.
            Assert.True(Host.RunUntil(() => defeated != null, 600, 0.1f));
            Assert.IsType<Wolf>(defeated);

            var units = CLevelController.Instance.GetUnitController();
            Assert.False(IsActive("Level/trap/trap_release"));
            ClickObject("tree");
            // The result is not asserted; this only gives the workers time to gather 5 wood before
            // the house is ordered.
            Host.RunUntil(() => Count(LevelScene.Wood) == 5, 600, 0.1f);
            ClickObject("house");
            Assert.True(Host.RunUntil(() => IsActive("Level/trap/trap_release"), 600, 0.1f));
            // A trapped worker drops out of the unit controller's worker list, leaving one.
            Assert.Single(units.GetWorkers());
            var trapped = Object.FindObjectsOfType<Worker>().Single(w => w.StateMachine.CurrentState is WorkerTrappedState);
            Hover("trap/trap_release");
            Assert.Equal("Trap", Find<Text>("Level/bubble/title").text);

            ClickObject(Find<Transform>("Level/trap/trap_release").gameObject);
            Assert.True(Host.RunUntil(() => !(trapped.StateMachine.CurrentState is WorkerTrappedState), 600, 0.1f));
            // Freeing the worker brings the list back to two.
            Assert.Equal(2, units.GetWorkers().Count);
        }

        [Fact]
        public void AnEffectChangesSpeedAndShieldForItsTime()
        {
            StartLevel();
            var worker = Object.FindObjectsOfType<Worker>().First();
            var character = worker.CharacterController;
            float speed = character.Speed;

            character.ApplyEffect(new SlowEffect(character, 2f));
            character.ApplyEffect(new ShieldEffect(character, 2f));
            // With both effects applied, the slow halves the speed, for example 4 to 2. The shield
            // leaves the speed unchanged.
            Assert.Equal(speed / 2f, character.Speed);
            Assert.True(character.HasActiveEffect(typeof(ShieldEffect)));
            // 2.5 runs past the 2-second length of both effects.
            Host.Run(2.5f, 0.1f);

            Assert.Equal(speed, character.Speed);
            Assert.False(character.HasActiveEffect(typeof(SlowEffect)));
        }
    }
}

namespace Game.Tests
{
    public class EnemyRuleTests : LevelTest
    {
        [Fact]
        public void OnlyAWorkerOnHisWayOrAtWorkCanBeScaredAndAShieldKeepsHimSafe()
        {
            StartLevel();
            var workers = Object.FindObjectsOfType<Worker>();
            Assert.True(Host.RunUntil(() => workers.All(w => w.StateMachine.CurrentState is HomeIdleState), 600, 0.1f));
            // A worker idling at home is not scareable.
            Assert.False(workers[0].CanBeScared);

            ClickObject("tree");
            Host.Run(0.5f, 0.1f);
            // After half a second, exactly one worker is walking to the tree.
            var busy = workers.Single(w => w.StateMachine.CurrentState is MovingToWorkState);
            Assert.True(busy.CanBeScared);
            busy.CharacterController.ApplyEffect(new ShieldEffect(busy.CharacterController, 5f));
            Assert.False(busy.CanBeScared);
            // While shielded, ScareMe refuses and returns false.
            Assert.False(busy.ScareMe());
            busy.WorkerType = E_PEOPLE_TYPE.E_HERO;
            busy.CharacterController.ClearEffectByType(typeof(ShieldEffect));
            // Once the type is set to hero, clearing the shield still leaves him unscareable.
            Assert.False(busy.CanBeScared);
        }

        [Fact]
        public void ARoadIsDangerousOnlyBetweenItsEndsAndPortalsStopOnlyEnemies()
        {
            StartLevel();
            var road = CWaypoints.Instance;
            var stone = LevelObject("stone");
            stone.gameObject.SetActive(true);
            stone.DangerWeight = 1;

            // With the stone active, the road from 0 to 5 finds point 4 as dangerous. Ending the
            // route at 4 or 3 finds nothing, so an end point does not count.
            Assert.Same(road.Points[4], road.GetRoadDangerousPoint(road.Points[0], road.Points[5]));
            Assert.Null(road.GetRoadDangerousPoint(road.Points[0], road.Points[4]));
            Assert.Null(road.GetRoadDangerousPoint(road.Points[0], road.Points[3]));
            road.Points[2].Property = "portal_point";
            // A portal point does not count by default. Passing true makes point 2 the reported
            // point.
            Assert.Null(road.GetRoadDangerousPoint(road.Points[0], road.Points[3]));
            Assert.Same(road.Points[2], road.GetRoadDangerousPoint(road.Points[0], road.Points[3], true));

            // a point the road no longer reaches is no safe way either
            road.Points[2].Neighbours.Remove(road.Points[4]);
            road.Points[4].Neighbours.Remove(road.Points[2]);
            // With 2 and 4 unlinked both ways, the target point 5 itself is reported.
            Assert.Same(road.Points[5], road.GetRoadDangerousPoint(road.Points[0], road.Points[5]));
        }

        [Fact]
        public void AnEnemyIsTargetedOnlyForItsPriceAndCallingTheHeroOffGivesThePriceBack()
        {
            StartLevel(3);
            // Paying 8 leaves 2 food.
            CLevelController.Instance.PayPrice(LevelScene.Resources((LevelScene.Food, 8)));
            StartPlaying();
            Wolf wolf = null;
            Assert.True(Host.RunUntil(() => (wolf = Object.FindObjectOfType<Wolf>()) != null && wolf.CanBeTarget(), 300, 0.1f));

            ClickObject(wolf.gameObject);
            Assert.False(wolf.IsWorkTarget);
            // 2 is below the price of 5, so the click neither targets the wolf nor takes any food.
            Assert.Equal(2, Count(LevelScene.Food));

            CLevelController.Instance.AddResources(LevelScene.Resources((LevelScene.Food, 3)));
            ClickObject(wolf.gameObject);
            Assert.True(wolf.IsWorkTarget);
            // After adding 3, the 5 food covers the price, and all 5 are paid.
            Assert.Equal(0, Count(LevelScene.Food));
            ClickObject(wolf.gameObject, 1);
            Assert.False(wolf.IsWorkTarget);
            // The click with argument 1 calls the target off and refunds the full 5.
            Assert.Equal(5, Count(LevelScene.Food));
        }
    }
}
