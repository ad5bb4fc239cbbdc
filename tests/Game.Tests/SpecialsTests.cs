/*
 * Play-through tests on level 5 for its special objects. These are flying workers that bring bags
 * back, a well drawn a fixed number of times, a workshop and a tent that hold a worker until
 * clicked again, a pig to be caught, a bridge built in stages, lamps that drive duck objectives
 * and an inventory count. Each test starts the level, clicks or hovers named level objects, then
 * steps the host with RunUntil until a resource count or state is reached. RunUntil's result is
 * asserted, so a condition not met within its step limit fails the test.
 */
using System.Linq;
using Example;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SpecialsTests : LevelTest
    {
        [Fact]
        public void TheCarpetAndTheRavenFlyToTheirWorkAndBringTheirBagsBack()
        {
            StartLevel(5);
            StartPlaying();
            ClickObject("far_field");
            Host.Frame();
            var carpet = Object.FindObjectOfType<CarpetWorker>();
            // Checked only one frame after the click, so the carpet is already flying to its work
            // by then.
            Assert.IsType<FlyingToWork>(carpet.StateMachine.CurrentState);
            Assert.True(Host.RunUntil(() => Count(LevelScene.Food) == 14, 600, 0.1f));
            // Once food reaches 14 the carpet has delivered: it is free again and holds no bag.
            Assert.True(carpet.IsFree());
            Assert.Null(carpet.Bag);

            ClickObject("crystal");
            Assert.True(Host.RunUntil(() => Count(LevelScene.Mana) == 2, 600, 0.1f));
            var raven = Object.FindObjectOfType<RavenWorker>();
            // The raven's trip ends with it back home and idle after the mana has arrived.
            Assert.True(Host.RunUntil(() => raven.StateMachine.CurrentState is HomeIdleState, 600, 0.1f));
        }

        [Fact]
        public void TheWellIsDrawnTwiceAndTheWorkshopIsWorkedInUntilCalledOff()
        {
            StartLevel(5);
            StartPlaying();
            Assert.Same(LevelScene.Food, Find<SpriteRenderer>("Level/well/image").sprite);
            Hover("well");
            Assert.Equal("Well", Find<Text>("Level/bubble/title").text);
            // "2/2" is the draw count shown before any draw; the well is drawn twice below.
            Assert.Equal("2/2", Find<Text>("Level/bubble/additional").text);
            ClickObject("well");
            Assert.True(Host.RunUntil(() => Count(LevelScene.Food) == 11, 600, 0.1f));
            // The second click waits until the well has a worker controller, accepts clicks again
            // and some worker is free.
            Assert.True(Host.RunUntil(() => LevelObject("well").GetComponent<WorkerController>() != null && !LevelObject("well").MouseEvents.IsInteractionDisabled && Object.FindObjectsOfType<Worker>().Any(w => w.IsFree()), 600, 0.1f));
            ClickObject("well");
            Assert.True(Host.RunUntil(() => Count(LevelScene.Food) == 12, 600, 0.1f));
            // After the second draw the well has no state left and takes no more clicks, so two
            // draws are all it gives.
            Assert.Null(LevelObject("well").CurrentStateData);
            Assert.True(LevelObject("well").MouseEvents.IsInteractionDisabled);

            var icon = Find<BuildingIcon>("Level/workshop/icon");
            Hover("workshop");
            Assert.Equal("Add a worker", Find<Text>("Level/bubble/title").text);
            ClickObject("workshop");
            Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<Worker>().Any(w => w.StateMachine.CurrentState is BuildingWorkingState), 600, 0.1f));
            // The icon is light while a worker is inside and turns dark again when the second
            // click calls the worker off.
            Assert.Equal(icon.LightenColor, icon.GetComponent<SpriteRenderer>().color);
            ClickObject("workshop");
            Assert.Equal(icon.DarkenColor, icon.GetComponent<SpriteRenderer>().color);
            Assert.DoesNotContain(Object.FindObjectsOfType<Worker>(), w => w.StateMachine.CurrentState is BuildingWorkingState);
        }

        [Fact]
        public void APigIsCaughtAndCarriedHomeAndABirdFliesItsWay()
        {
            StartLevel(5);
            StartPlaying();
            var bird = Find<Transform>("Level/bird");
            var start = bird.position;
            var pig = Find<Transform>("Level/pig");
            var seen = pig.position;
            Assert.True(Host.RunUntil(() => pig.position != seen, 100, 0.1f));
            ClickObject("pig");
            // The pig stops on the click itself, before any worker reaches it.
            Assert.IsType<StandIdleState>(Find<Pig>("Level/pig").StateMachine.CurrentState);
            Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<Worker>().Any(w => w.StateMachine.CurrentState is WorkerCarryPigState), 600, 0.1f));
            Assert.True(Host.RunUntil(() => Count(LevelScene.Food) == 16, 600, 0.1f));
            Assert.Null(LevelObject("pig").CurrentStateData);
            // The bird is never clicked, so its changed position shows it moves by itself during
            // the run.
            Assert.NotEqual(start, bird.position);
        }

        [Fact]
        public void TheBridgeIsLaidForFoodStageByStageAndThenSettlesInItsOwnTime()
        {
            StartLevel(5);
            StartPlaying();
            Hover("bridge");
            Assert.Equal("Stage 1", Find<Text>("Level/bubble/additional").text);
            ClickObject("bridge");
            Assert.True(Host.RunUntil(() => LevelObject("bridge").CurrentStateData.StateName == "settle", 600, 0.1f));
            // Settling begins without further clicks, and the food count is read at that moment,
            // before the bridge is finished.
            Assert.Equal(6, Count(LevelScene.Food));

            Host.Run(1f, 0.1f);
            // One second into settling, its progress reads 0.5; a precision of 1 compares both
            // values rounded to one decimal place.
            Assert.Equal(0.5f, LevelObject("bridge").CurrentStateData.Transition.Progress, 1);
            // Settling then ends on its own, clearing the bridge's state within 20 steps.
            Assert.True(Host.RunUntil(() => LevelObject("bridge").CurrentStateData == null, 20, 0.1f));
        }

        [Fact]
        public void AWorkerMansTheMilitaryTentAndItsMilitiaRelievesHim()
        {
            StartLevel(5);
            StartPlaying();
            // the empty tent's icon is dark, lit while a worker mans it
            var icon = Find<BuildingIcon>("Level/tent/icon");
            Assert.Equal(icon.DarkenColor, icon.GetComponent<SpriteRenderer>().color);
            ClickObject("tent");
            // The militia shows up only after the worker has reached the tent, so the test waits
            // for it instead of checking right after the click.
            Assert.True(Host.RunUntil(() => IsActive("Level/tent/militia"), 600, 0.1f));
            Assert.Contains(Object.FindObjectsOfType<Worker>(), w => w.StateMachine.CurrentState is BuildingWorkingState);
            Assert.Equal(icon.LightenColor, icon.GetComponent<SpriteRenderer>().color);

            Host.Run(2f, 0.1f);
            // Clicking the manned tent again releases the worker: the militia goes, the icon
            // darkens and no worker is left working in a building.
            ClickObject("tent");
            Assert.True(Host.RunUntil(() => !IsActive("Level/tent/militia"), 600, 0.1f));
            Assert.Equal(icon.DarkenColor, icon.GetComponent<SpriteRenderer>().color);
            Assert.DoesNotContain(Object.FindObjectsOfType<Worker>(), w => w.StateMachine.CurrentState is BuildingWorkingState);
        }

        [Fact]
        public void TheLampTurnsItsDucksTheSawmillRunsDryAndItemsShowTheirCount()
        {
            StartLevel(5);
            StartPlaying();
            // Wood reads 3 at both 4 and 6 seconds, so the sawmill no longer produces by then.
            Host.Run(4f, 0.1f);
            Assert.Equal(3, Count(LevelScene.Wood));
            Host.Run(2f, 0.1f);
            Assert.Equal(3, Count(LevelScene.Wood));

            ClickObject("lamp_red");
            Assert.True(Host.RunUntil(() => LevelObject("duck_red").CurrentStateData.StateName == "done", 600, 0.1f));
            // The red lamp finishes only the red duck; the green duck keeps its state until its
            // own lamp is clicked.
            Assert.Equal("green", LevelObject("duck_green").CurrentStateData.StateName);
            var ducks = Find<CObjective>("Level/objective_ducks");
            // With one duck done the objective is not ready, and it becomes ready only after the
            // green lamp.
            Assert.False(ducks.IsReady);
            ClickObject("lamp_green");
            Assert.True(Host.RunUntil(() => ducks.IsReady, 600, 0.1f));

            CLevelController.Instance.AddResources(LevelScene.Resources((LevelScene.Key, 2)));
            // Single requires exactly one inventory entry showing the key sprite, so adding keys
            // must not add a second entry.
            var keys = Find<Transform>("Level/resources_panel/inventory").GetComponentsInChildren<InventoryObject>().Single(i => i.GetComponentInChildren<Image>().sprite == LevelScene.Key);
            Assert.Equal("2", keys.transform.Find("count").GetComponent<Text>().text);
        }
    }
}
