/*
 * Single tooltip bubble for the map scene. Awake stores the first instance in the static Instance,
 * and Show moves the bubble to a world position, sets its text and activates it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MapSceneBubble : MonoBehaviour
    {
        public static MapSceneBubble Instance;

        private Text _text;
        private Image _image;

        public void Show(string text, Vector3 pos)
        {
            transform.position = pos;
            _text.text = text;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject?.SetActive(false);
        }
        
        void Awake()
        {
            // A second bubble logs an error and leaves its fields unset, while Instance still
            // refers to the first one.
            if (Instance != null)
            {
                Debug.LogError("MapSceneBubble already instantiated");
                return;
            }

            Instance = this;

            _text = GetComponentInChildren<Text>();
            _image = GetComponentInChildren<Image>();
        }
    }
}
