/*
 * LevelTest gives level tests a saved profile, a level loaded through the game's scene manager,
 * and mouse clicks and hovers on objects under "Level/". LevelTests plays level 1 from first hover
 * to the built house. It also loads every level in turn and hovers each interactable object.
 * Counting resources and finding objects always go through the running CLevelController and the
 * named scene objects.
 */
using System.Linq;
using Example;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // a level started as the player reaches it, and the player's hand in it
    public abstract class LevelTest : GameTest
    {
        // the level loaded from the map's way in, through the loading scene, its start waited for
        protected static GameController StartLevel(int number = 1)
        {
            // a saved profile is in place before the level is loaded.
            SavedProfiles("Anna");
            return LoadLevel(number);
        }

        protected static GameController LoadLevel(int number)
        {
            // the start scenes are registered before the controller is built and asked to load.
            StartScenes.Register();
            return LoadLevel(StartScenes.BuildGameController().GetComponent<GameController>(), number);
        }

        // the level loaded through the game's scene manager, its start waited for
        protected static GameController LoadLevel(GameController gc, int number)
        {
            gc.GetSceneManager().LoadLevel(number);
            // waits up to 200 for the active scene to be named Level_N, then runs 3 seconds in
            // steps of 0.05 for the level's start.
            Host.RunUntil(() => SceneManager.GetActiveScene().name == "Level_" + number, 200);
            Host.Run(3f, 0.05f);
            return gc;
        }

        // chopping the tree, then building the house with its wood
        protected static void BuildTheHouse()
        {
            ClickObject("tree");
            // the tree yields 5 wood, which is exactly the house's price.
            Host.RunUntil(() => Count(LevelScene.Wood) == 5, 600, 0.05f);
            ClickObject("house");
            Host.RunUntil(() => LevelObject("house").CurrentStateData == null, 600, 0.05f);
        }

        protected static InteractableObject LevelObject(string name) => Find<InteractableObject>("Level/" + name);

        protected static int Count(Sprite resource) => CLevelController.Instance.GetResourceCount(resource);

        // the player presses and lets go of a mouse button over the object
        protected static void ClickObject(string name, int button = 0) => ClickObject(LevelObject(name).gameObject, button);

        /// <summary>
        /// presses and releases the button over two frames, then sends pointer-up straight to the
        /// target, so the target gets the click without any raycast.
        /// </summary>
        protected static void ClickObject(GameObject target, int button = 0)
        {
            Host.SetMouseButton(button, true);
            Host.Frame();
            Host.SetMouseButton(button, false);
            Host.Frame();
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
        }

        // the first click of the level, which starts it
        protected static void StartPlaying()
        {
            Host.SetMouseButton(0, true);
            Host.Frame();
            Host.SetMouseButton(0, false);
            Host.Frame();
        }

        /// <summary>
        /// sends only pointer enter, which is what opens an object's bubble.
        /// </summary>
        protected static void Hover(string name) =>
            ExecuteEvents.Execute(LevelObject(name).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);

    }

    public class LevelTests : LevelTest
    {
        [Fact]
        public void WorkersChopTheTreeCarryTheWoodHomeAndBuildTheHouseWithIt()
        {
            StartLevel();
            Assert.Equal("Level 1", Find<Text>("Level/level_name").text);
            Assert.Equal(10, Count(LevelScene.Food));
            Assert.Equal(2, CLevelController.Instance.GetUnitController().GetWorkers().Count);

            Hover("tree");
            Assert.Equal("Tree", Find<Text>("Level/bubble/title").text);
            // the bubble's first income cell shows the 5 wood the tree gives.
            Assert.Equal("5", Find<Text>("Level/bubble/income_row/cell_0/count").text);

            ClickObject("house");
            Host.Run(1f, 0.05f);
            // with no wood, the house click does not start building, so build stays at zero
            // progress.
            Assert.Equal("build", LevelObject("house").CurrentStateData.StateName);
            Assert.Equal(0f, LevelObject("house").CurrentStateData.Transition.Progress);

            ClickObject("tree");
            Assert.True(Host.RunUntil(() => Count(LevelScene.Wood) == 5, 600, 0.05f));
            Assert.Null(LevelObject("tree").CurrentStateData);
            // once its states are finished, the tree no longer takes clicks.
            Assert.True(LevelObject("tree").MouseEvents.IsInteractionDisabled);

            ClickObject("house");
            // the house's 5 wood is taken at the click itself.
            Assert.Equal(0, Count(LevelScene.Wood));
            Assert.True(Host.RunUntil(() => LevelObject("house").CurrentStateData == null, 600, 0.05f));
            // the finished house gives 3 gold.
            Assert.Equal(3, Count(LevelScene.Gold));
        }

        [Fact]
        public void EveryObjectAPlayerCanHoverInTheLevelsShowsItsNameInTheBubble()
        {
            // one controller from the first start loads every level in turn.
            var gc = StartLevel();
            foreach (int number in LevelScene.Numbers)
            {
                LoadLevel(gc, number);
                StartPlaying();
                foreach (var target in Object.FindObjectsOfType<InteractableObject>())
                {
                    // one pointer enter a frame reaches the objects
                    Host.Frame();
                    Hover(target.name);
                    // the bubble's title must be a display name, never the object's own scene
                    // name.
                    Assert.NotEqual(target.name, Find<Text>("Level/bubble/title").text);
                }
            }
        }
    }
}
