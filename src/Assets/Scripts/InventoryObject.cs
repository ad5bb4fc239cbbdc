/*
 * A UI slot for one inventory item. Init takes its count, icon, type and the name of a
 * level-controller method to call on click. Hovering shows the shared bubble with a title key
 * built from the icon sprite's name, and leaving hides it. Awake must run before Init, which uses
 * the button and text found there.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    [Serializable]
    public class InventoryObjectSettings
    {
        public int Count;
        public Sprite Image;
        public string OnClickFunction;
        public InventoryObjectType Type;
    }

    public class InventoryObject : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private InventoryObjectSettings Settings { get; set; }
        [SerializeField]
        private Image _icon;
        private Button _button;
        private Text _text;
        private string _title;

        public void UpdateCount(int count)
        {
            _text.text = count.ToString();

            // Items other than base resources disappear at a count of zero; base resources stay
            // visible showing 0.
            if (Settings.Type != InventoryObjectType.BaseResource)
            {
                gameObject.SetActive(count != 0);
            }
        }

        public void Init(InventoryObjectSettings settings)
        {
            Settings = settings;

            if (string.IsNullOrEmpty(Settings.OnClickFunction))
            {
                _button.enabled = false;
            }

            _text.text = Settings.Count.ToString();
            _icon.sprite = Settings.Image;
            // The title is a lookup key that the bubble translates; a sprite named "wood" gives
            // "inventory_wood".
            _title = "inventory_" + _icon.sprite.name;
        }

        public void OnClickHandler()
        {
            if (string.IsNullOrEmpty(Settings.OnClickFunction))
            {
                return;
            }

            // The click handler is looked up by name at run time, and Unity's SendMessage reports
            // an error if the level controller has no such method; the icon sprite is passed as
            // the argument.
            CLevelController.Instance.SendMessage(Settings.OnClickFunction, _icon.sprite);
        }

        private void Awake()
        {
            _button = GetComponent<Button>();
            _text = GetComponentInChildren<Text>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The bubble is placed at this slot's position, with no need or income resources.
            CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo(_title, transform.position));
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            CLevelController.Instance.Bubble.HideBubble();
        }
    }
}
