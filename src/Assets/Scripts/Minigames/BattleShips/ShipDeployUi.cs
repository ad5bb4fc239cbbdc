/*
 * A panel holding a count of undeployed ships; starting a drag on it spends one, spawns a Ship
 * under the BattleShipsController and hands the ongoing drag to that ship. Ships dropped back on
 * it, or dropped nowhere valid before ever being placed, are destroyed and counted back in. The
 * counter text and panel sprite show whether any ships remain.
 */
using Assets.Scripts.Minigames.BattleShips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Minigames.BattleShips
{

    public class ShipDeployUi : MonoBehaviour, 
        IBeginDragHandler, 
        IDragHandler, 
        IEndDragHandler
    {
        public int ShipsCount;
        public Text ShipsCounterText;
        public Ship ShipPrefab;
        public Sprite EnabledSprite;
        public Sprite DisabledSprite;

        private Image _image;
        
        void Awake()
        {
            // A zero alpha threshold lets every pixel of the drop zone, transparent ones included,
            // receive raycasts.
            transform.Find("DragAndDropZone").GetComponent<Image>().alphaHitTestMinimumThreshold = 0f;
            _image = transform.Find("ShipImage").GetComponent<Image>();
            UpdateShipsCounter();
        }

        public void ReturnShipToPool(Ship ship)
        {
            Destroy(ship.gameObject);
            ShipsCount++;
            UpdateShipsCounter();
        }

        private void UpdateShipsCounter()
        {
            ShipsCounterText.text = ShipsCount.ToString();
            _image.sprite = ShipsCount > 0 ? EnabledSprite : DisabledSprite;
        }
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            // With no ships left, starting a drag does nothing.
            if (ShipsCount > 0)
            {
                ShipsCount--;
                var ship = Instantiate(ShipPrefab, BattleShipsController.Instance.transform);

                ship.Init(this);
                // The handoff ends this panel's drag, points pointerDrag at the new ship and sends
                // it begin-drag, so the later drag and end-drag events go to the ship.
                ExecuteEvents.Execute(gameObject, eventData, ExecuteEvents.endDragHandler);
                eventData.pointerDrag = ship.gameObject;
                ExecuteEvents.Execute(ship.gameObject, eventData, ExecuteEvents.beginDragHandler);

                UpdateShipsCounter();
            }
        }

        /// <summary>
        /// Empty, but implementing IDragHandler is what lets the event system pick this object for
        /// drags at all.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {

        }

        public void OnEndDrag(PointerEventData eventData)
        {

        }
    }
}
