/*
 * Exposes parameterless methods that each route to the scene manager, which is looked up from the
 * game controller on first use and then cached. The after-level flow picks in priority order: a
 * pending bonus, then a one-shot cartoon scene stored on the scene manager, then the related map
 * scene. The way back from the bonus scene depends on which scene came before it.
 */
using UnityEngine;

namespace game
{
    public class SceneNavAdapter : MonoBehaviour
    {
        private CSceneManager _sceneManager;

        /// <summary>
        /// Fetched on first access and reused after that; because of the ?? assignment, a null from
        /// the controller is fetched again on the next access.
        /// </summary>
        private CSceneManager SceneManager => _sceneManager ?? (_sceneManager = GameController.Instance.GetSceneManager());

        public void MoveToBonusesScene()
        {
            SceneManager.MoveToScene("BonusScene", true);
        }

        public void MoveToAwardsScene()
        {
            SceneManager.MoveToScene("AwardsScene", true);
        }

        public void MoveToMainMenuScene()
        {
            SceneManager.MoveToScene("MainMenuScene", true);
        }

        public void MoveToMainMenuSceneExtras()
        {
            // The static flag is set before the move begins, so it is already in place when the
            // main menu scene loads.
            CMainMenuScene.OpenExtrasOnLoad = true;
            SceneManager.MoveToScene("MainMenuScene", true);
        }

        public void MoveToCharactersScene()
        {
            SceneManager.MoveToScene("CharactersScene", true);
        }
        
        public void MoveToAllCartoonsScene()
        {
            SceneManager.MoveToScene("AllCartoons", true);
        }

        public void RestartCurrentScene()
        {
            SceneManager.ReloadCurrentScene();
        }

        public void MoveToLatestMapScene()
        {
            SceneManager.MoveToRelatedMapScene();
        }

        public void MoveToCeMapScene()
        {
            SceneManager.MoveToCeMapScene();
        }

        public void LevelResultContinue()
        {
            // A pending bonus wins, and AfterLevelCartoonScene is left untouched for a later call.
            if (GameController.Instance.Profile.HasPendingBonus())
            {
                SceneManager.MoveToScene("BonusScene", false);
                return;
            }

            if (!string.IsNullOrEmpty(SceneManager.AfterLevelCartoonScene))
            {
                string scene = SceneManager.AfterLevelCartoonScene;
                // Cleared before moving so the stored cartoon scene is used once; the next
                // continue falls through to the map.
                SceneManager.AfterLevelCartoonScene = null;
                SceneManager.MoveToScene(scene, false);
                return;
            }

            SceneManager.MoveToRelatedMapScene();
        }
        
        /// <summary>
        /// Перемещает на карту без учета сначала осмотра открытых бонусов
        /// </summary>
        public void ContinueToMapScene()
        {
            if (!string.IsNullOrEmpty(SceneManager.AfterLevelCartoonScene))
            {
                string scene = SceneManager.AfterLevelCartoonScene;
                SceneManager.AfterLevelCartoonScene = null;
                SceneManager.MoveToScene(scene, false);
                return;
            }

            SceneManager.MoveToRelatedMapScene();
        }

        public void BackFromBonusScene()
        {
            // При переходе в сцену бонусов из бонусной сцены уровня
            if (SceneManager.PreviousSceneName != "MainMenuScene")
            {
                ContinueToMapScene();
                return;
            }

            // При переходе из главного меню
            MoveToMainMenuScene();
        }
    }
}
