/*
 * Main menu actions that quit the game or send the player to the map, cartoon and collector
 * content scenes through the scene manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace game
{
    public class CMainMenuScene : MonoBehaviour
    {
        /// <summary>
        /// Static so it survives scene loads; other scenes set it before returning here, and Start
        /// clears it once it has opened the extras panel.
        /// </summary>
        public static bool OpenExtrasOnLoad;

        public Panel ExtrasPanel;

        private void Start()
        {
            if(OpenExtrasOnLoad)
            {
                OpenExtrasOnLoad = false;
                ExtrasPanel.Open();
            }
        }
        
        public void QuitGame()
        {
            Application.Quit();
        }
        
        public void MoveToMapSceneStandart()
        {
            MoveToMapScene();
        }
        
        public void MoveToMapScene()
        {
            GameController.Instance.GetSceneManager().MoveToScene("MapScene");
        }
        
        public void MoveToMapSceneCE()
        {
            // The CE map scene is chosen by the scene manager rather than by a name given here.
            GameController.Instance.GetSceneManager().MoveToCeMapScene();
        }

        public void MoveToAllCartoonScene()
        {
            GameController.Instance.GetSceneManager().MoveToScene("AllCartoons");
        }

        public void MoveToCollectorContentScene()
        {
            GameController.Instance.GetSceneManager().MoveToScene("CollectorsContent");
        }
    }
}
