/*
 * Shows a text message in a child panel. Init caches that panel's Text once and is called both
 * from Awake and from ShowMessage, so a message can be set even before Awake has run on an
 * inactive object. Showing or hiding switches this object and the child panel together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MessagePanel : MonoBehaviour
    {
        public GameObject SimpleMessagePanel;
        private Text _simpleMessagePanelText;
        /// <summary>
        /// Guards Init so the Text lookup runs only once.
        /// </summary>
        private bool _isInitialized;
        
        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            if (!_isInitialized)
            {
                _simpleMessagePanelText = SimpleMessagePanel.GetComponentInChildren<Text>();
                _isInitialized = true;
            }
        }

        public void ShowSimpleMessagePanel()
        {
            gameObject.SetActive(true);
            SimpleMessagePanel.SetActive(true);
        }

        public void HideSimpleMessagePanel()
        {
            gameObject.SetActive(false);
            SimpleMessagePanel.SetActive(false);
        }

        public void ShowMessage(string message)
        {
            Init();
            _simpleMessagePanelText.text = message;
            ShowSimpleMessagePanel();
        }
    }
}
