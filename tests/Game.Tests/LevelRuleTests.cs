/*
 * checks the state machine of a single object and the rules of a running level.
 * StateTransitionTests builds a StateController on a fresh GameObject and drives its transitions
 * directly, checking progress, pausing, the order of events, reset and editing of states.
 * LevelRuleTests starts level 1 through LevelTest.StartLevel and plays it with clicks. It checks
 * that a price is charged once, that a right click calls the worker off, that the nearest free
 * worker is chosen, and that a dangerous road blocks work. It also covers the arithmetic of
 * resource lists.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using game;
using Interactable;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StateTransitionTests : GameTest
    {
        /// <summary>
        /// builds one object holding the given states in order and returns its controller.
        /// </summary>
        private static StateController Object(params StateData[] states)
        {
            var go = new GameObject("object");
            // the object is inactive while the states are added, so Unity defers the controller's
            // Awake until SetActive(true), and the controller starts with the full list.
            go.SetActive(false);
            go.AddComponent<StateController>().GetStates.AddRange(states);
            go.SetActive(true);
            return go.GetComponent<StateController>();
        }

        [Fact]
        public void ATransitionRunsOverTheWorkTimePausesGoesOnAndLeadsToTheNextState()
        {
            var build = LevelScene.State("build", 2f, E_PEOPLE_TYPE.E_WORKER);
            var states = Object(build, LevelScene.State("ready", 1f, E_PEOPLE_TYPE.E_WORKER));
            var events = new List<string>();
            states.OnStateTransitionStarted.AddListener(t => events.Add("started " + t.State.StateName));
            states.OnNewCurrentState.AddListener(i => events.Add("new " + i.StateIndex + " " + i.State.StateName));
            build.Interaction.EndInteraction.AddListener(() => events.Add("end build"));
            var transition = build.Transition;
            transition.OnTransitionPaused.AddListener(t => events.Add("paused"));

            // build has a work time of 2, so adding 1 of work gives 1 / 2 = 0.5 progress, and the
            // first progress raises the started event.
            transition.AddProgress(1f);
            Assert.Equal(0.5f, transition.Progress);
            Assert.True(transition.InProgress);
            transition.Pause();
            Assert.False(transition.InProgress);
            // the current state is still build after this add, whatever a paused transition does
            // with it.
            transition.AddProgress(0.5f);
            Assert.Equal("build", states.CurrentStateData.StateName);
            // normalized progress is added without dividing by the work time, and 0.5 + 0.5
            // already reaches 1, so build finishes here.
            transition.AddNormalizedProgress(0.5f);

            Assert.True(transition.Finished);
            // the finished state ends its interaction before the controller announces the next
            // state, index 1, ready.
            Assert.Equal(new[] { "started build", "paused", "end build", "new 1 ready" }, events);
            // the next state starts with no progress of its own.
            Assert.Equal(0f, states.CurrentStateData.Transition.Progress);
        }

        [Fact]
        public void AfterTheLastStateThereIsNoneAndResetStartsOver()
        {
            var states = Object(LevelScene.State("grow", 1f, E_PEOPLE_TYPE.E_WORKER));
            int finished = 0;
            var newStates = new List<int>();
            states.OnAllStatesFinished.AddListener(() => finished++);
            states.OnNewCurrentState.AddListener(i => newStates.Add(i.StateIndex));

            // 1000 is far past the work time of 1, so the only state finishes at once, the current
            // state becomes null and the all-finished event fires once.
            states.AddCurrentTransitionProgress(1000f);
            Assert.Null(states.CurrentStateData);
            Assert.Equal(1, finished);

            states.ResetMe();
            Assert.Equal("grow", states.CurrentStateData.StateName);
            Assert.Equal(0f, states.CurrentStateData.Transition.Progress);
            // only the reset raised a new-state event; the state running out raised none.
            Assert.Equal(new[] { 0 }, newStates);
        }

        [Fact]
        public void StatesAreFoundByNameChangedAndAdded()
        {
            var states = Object(LevelScene.State("chop", 2f, E_PEOPLE_TYPE.E_WORKER), LevelScene.State("cooldown", 10f, E_PEOPLE_TYPE.E_TIME));

            // the change is relative, so cooldown goes from 10 to 10 - 4 = 6.
            states.ChangeStateDuration("cooldown", -4f);
            states.ForwardToState("cooldown");
            // the copy of chop is appended as a third state and gets index 2.
            states.AddState(states.GetStateByName("chop").GetCopy());

            Assert.Equal(6f, states.CurrentStateData.WorkTime);
            Assert.Equal(1, states.CurrentStateData.Index);
            Assert.Equal(3, states.StatesCount);
            Assert.Equal(2, states.GetStates[2].Index);
            // the copy has its own list of required workers, not the original's.
            Assert.NotSame(states.GetStates[0].RequiredWorkers, states.GetStates[2].RequiredWorkers);
        }
    }

    public class LevelRuleTests : LevelTest
    {
        /// <summary>
        /// the worker whose current target is the named object, or null if no worker is heading
        /// there.
        /// </summary>
        private static IWorker WorkerGoingTo(string target) =>
            CLevelController.Instance.GetUnitController().GetWorkers().FirstOrDefault(w => w.CurrentTarget?.gameObject == LevelObject(target).gameObject);

        /// <summary>
        /// read from the unit controller again on each use, so it reflects the latest worker list.
        /// </summary>
        private static List<IWorker> Workers => CLevelController.Instance.GetUnitController().GetWorkers();

        [Fact]
        public void APriceIsPaidOnceAndARightClickCallsTheWorkerOff()
        {
            StartLevel();
            // the house costs 5 wood and level 1 starts with none, so 8 - 5 = 3 is left after the
            // first click.
            CLevelController.Instance.AddResources(LevelScene.Resources((LevelScene.Wood, 8)));
            ClickObject("house");
            Host.Frame();
            Assert.Equal(3, Count(LevelScene.Wood));
            Assert.NotNull(WorkerGoingTo("house"));

            // button 1 is the right mouse button; the worker is called off, and the wood already
            // paid is not returned.
            ClickObject("house", 1);
            Host.Frame();
            Assert.Null(WorkerGoingTo("house"));
            Assert.Equal(3, Count(LevelScene.Wood));

            // clicking again sends a worker without charging the price a second time.
            ClickObject("house");
            Host.Frame();
            Assert.Equal(3, Count(LevelScene.Wood));
            Assert.True(Host.RunUntil(() => LevelObject("house").CurrentStateData?.StateName != "build", 600, 0.05f));
        }

        [Fact]
        public void AnObjectThatKeepsItsBubbleWhenFinishedTakesClicksAgainOnceReset()
        {
            StartLevel();
            var tree = LevelObject("tree");
            // sets the private field so the tree keeps its bubble and clicks after its states run
            // out.
            Host.SetField(tree, "_keepTooltipAfterStatesFinished", true);
            ClickObject("tree");
            Assert.True(Host.RunUntil(() => tree.CurrentStateData == null && Workers.All(w => w.IsFree()), 600, 0.05f));
            // with the bubble kept, interaction stays enabled, unlike the plain tree in
            // LevelTests.
            Assert.False(tree.MouseEvents.IsInteractionDisabled);

            tree.ResetMe();
            ClickObject("tree");
            Host.Frame();
            Assert.NotNull(WorkerGoingTo("tree"));
        }

        [Fact]
        public void TheNearestFreeWorkerTakesTheWork()
        {
            StartLevel();
            // the workers must first settle at home so that each one counts as free.
            Assert.True(Host.RunUntil(() => Workers.All(w => w.StateMachine.CurrentState is HomeIdleState), 600, 0.05f));
            var near = Workers[1];
            // moves the second worker onto road point 3, making it the nearer of the two.
            near.CharacterController.SetCurrentPosition(LevelScene.RoadPoints[3]);

            ClickObject("tree");
            Host.Frame();

            Assert.Same(near, WorkerGoingTo("tree"));
            // of the two workers in level 1, only the one not chosen stays free.
            Assert.Equal(1, Workers.Count(w => w.IsFree()));
        }

        [Fact]
        public void ADangerousRoadKeepsWorkersFromTheWorkAndCallsOffThoseOnTheWay()
        {
            StartLevel();
            // 10 wood, of which the house click takes 5.
            CLevelController.Instance.AddResources(LevelScene.Resources((LevelScene.Wood, 10)));
            var stone = LevelObject("stone");
            ClickObject("house");
            Host.Run(0.2f, 0.05f);
            Assert.NotNull(WorkerGoingTo("house"));

            stone.gameObject.SetActive(true);
            // activating the stone with a danger weight of 1 makes the house's road point
            // unreachable and calls off the worker already on the way.
            stone.DangerWeight = 1;
            Host.Frame();
            Assert.Null(WorkerGoingTo("house"));
            Assert.False(CLevelController.Instance.GetUnitController().IsPointReachable(LevelObject("house").RoadPoint));

            ClickObject("house");
            Host.Run(1f, 0.05f);
            Assert.Null(WorkerGoingTo("house"));
            // the second click neither sends a worker nor charges again, so 10 - 5 = 5 wood stays.
            Assert.Equal(5, Count(LevelScene.Wood));
        }

        [Fact]
        public void ResourcesArePaidOnlyWhenEnoughAndIncomeBonusesGiveANewList()
        {
            StartLevel();
            var level = CLevelController.Instance;
            // the level starts with 10 food and no wood, so only the 3 wood is lacking.
            var price = LevelScene.Resources((LevelScene.Food, 4), (LevelScene.Wood, 3));

            // a failed payment takes nothing, not even the food that was enough.
            Assert.False(level.PayPrice(price));
            Assert.Equal(10, Count(LevelScene.Food));
            Assert.Equal(3, level.LackingResources(price)[LevelScene.Wood]);
            Assert.False(level.LackingResources(price).ContainsKey(LevelScene.Food));

            level.AddResources(LevelScene.Resources((LevelScene.Wood, 3)));
            // with 3 wood added, both parts are paid: 10 - 4 = 6 food and 3 - 3 = 0 wood.
            Assert.True(level.PayPrice(price));
            Assert.Equal(6, Count(LevelScene.Food));
            Assert.Equal(0, Count(LevelScene.Wood));

            var income = LevelScene.Resources((LevelScene.Gold, 2));
            var earned = level.ApplyAllResourceBonuses(income);
            // the bonus result is a new list, so writing to it leaves the income at 2.
            earned[LevelScene.Gold] = 9;
            Assert.Equal(2, income[LevelScene.Gold]);
            Assert.Empty(level.ApplyAllResourceBonuses(null));
        }

        [Fact]
        public void AResourceListCountsWhatIsMissingAsNoneAndIgnoresHiddenResources()
        {
            StartLevel();
            // a sprite that is not one of the level's resources.
            var hidden = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            var list = LevelScene.Resources((LevelScene.Food, 3), (hidden, 5));

            // a resource missing from the list reads as 0.
            Assert.Equal(0, list[LevelScene.Gold]);
            Assert.False(list.IsEmpty());
            list.RemResourceList(LevelScene.Resources((LevelScene.Food, 3)));
            // after the 3 food is removed, only the hidden 5 is left, and IsEmpty ignores it.
            Assert.True(list.IsEmpty());
            // + returns a new list and leaves the left operand unchanged.
            var sum = list + LevelScene.Resources((LevelScene.Wood, 2));
            Assert.Equal(2, sum[LevelScene.Wood]);
            Assert.Equal(0, list[LevelScene.Wood]);
            // subtraction can go below zero: 0 - 2 = -2.
            Assert.Equal(-2, (list - LevelScene.Resources((LevelScene.Wood, 2)))[LevelScene.Wood]);
        }
    }
}
