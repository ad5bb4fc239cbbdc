/*
 * Map button that replays a cartoon named by its GameObject. On Awake it stays active only if the
 * profile marks that cartoon as shown, and a click moves to the scene of that name. Hovering shows
 * the shared map bubble with the "map_cartoon" text at the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    public class MapCartoonButton :  MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private string _cartoonName;
        private Button _button;
        private CSceneManager _sceneManager;
        
        void Awake()
        {
            // The GameObject name is used both as the profile key and as the scene name for
            // MoveToScene.
            _cartoonName = gameObject.name;
            _button = GetComponent<Button>();
            _sceneManager = GameController.Instance.GetSceneManager();
            
            var isShown = GameController.Instance.Profile.IsCartoonShown(_cartoonName);
            gameObject.SetActive(isShown);
            if (isShown)
                _button.onClick.AddListener(ShowCartoon);
        }

        private void ShowCartoon()
        {
            _sceneManager.MoveToScene(_cartoonName, true);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            var tip = GameController.Instance.GetTextReplaceController().GetTextByKey("map_cartoon");
            MapSceneBubble.Instance.Show(tip, transform.position);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            MapSceneBubble.Instance.Hide();
        }
    }
}
