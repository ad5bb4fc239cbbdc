/*
 * One square of a battleships board: it records its grid coordinates, the ship occupying it, and
 * whether it has been hit or locked, and shows its state through a child "highlight" image.
 * Pointer handlers read the shared BattleShipsController state: while a ship is dragged they ask
 * the owning Grid to preview placement, and while a target is being selected they highlight green
 * and forward clicks as the player's shot. HitCell marks the cell hit and reports a miss, damage
 * or destruction. Init must set the grid before drag previews reach the pointer handlers.
 */
using Assets.Scripts.Minigames.BattleShips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Minigames.BattleShips
{
    public class GridCell : MonoBehaviour, 
        IPointerEnterHandler
        , IPointerExitHandler
        , IPointerClickHandler
    {
        public enum HighlightColor
        {
            GREEN,
            RED,
            BLUE
        }

        public enum HitResult
        {
            MISS,
            DAMAGED,
            DESTROYED
        }

        /// <summary>
        /// Coordinates on the owning grid, set by Init.
        /// </summary>
        public int X;
        public int Y;
        /// <summary>
        /// Either flag blocks target highlighting and clicks in GAME_SELECT_TARGET; HitCell sets
        /// IsHitted, and Ship.ProcessDestroy also sets it on adjacent cells so they can no longer
        /// be chosen.
        /// </summary>
        public bool IsLocked;
        public bool IsHitted;

        private Ship _ship;
        private Image _highlight;
        private Grid _grid;
        public Ship Ship => _ship;

        /// <summary>
        /// Occupied exactly while a Ship reference is held; Ship calls Occupy and DeOccupy whenever
        /// its cells change.
        /// </summary>
        public bool IsOccupied => _ship != null;

        public bool MouseEventsEnabled { get; set; } = true;

        public void Occupy(Ship ship)
        {
            _ship = ship;
        }

        public void DeOccupy()
        {
            _ship = null;
        }

        public Grid Grid => _grid;

        public void Init(int x, int y, Grid grid)
        {
            X = x;
            Y = y;
            _grid = grid;
        }

        void Awake()
        {
            // Requires a child named highlight carrying an Image; if it is absent, Find returns
            // null and the GetComponent call throws.
            _highlight = transform.Find("highlight").GetComponent<Image>();
        }

        public void Highlight(bool isOn, HighlightColor type = HighlightColor.GREEN)
        {
            // Turning off hides the overlay and ignores the colour argument.
            if (!isOn)
            {
                _highlight.gameObject.SetActive(false);
                return;
            }

            // Color.clear is only a fallback; every defined HighlightColor maps to red, green or
            // blue below.
            var color = Color.clear;
            switch (type)
            {
                case HighlightColor.RED:
                    color = Color.red;
                    break;
                case HighlightColor.GREEN:
                    color = Color.green;
                    break;
                case HighlightColor.BLUE:
                    color = Color.blue;
                    break;
            }

            _highlight.gameObject.SetActive(true);
            _highlight.color = color;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // MouseEventsEnabled gates all three pointer handlers, so a board can be made inert
            // without removing its cells.
            if (!MouseEventsEnabled) return;
            if (BattleShipsController.Instance.GameState is BattleShipsController.GameStates.DEPLOY_SHIP_DRAG)
            {
                var draggedShip = BattleShipsController.Instance.DraggedShip;
                // Previews only if the dragged ship fits when starting at this cell with its
                // current length and orientation; the Grid decides which cells to light.
                if (_grid.CanPlaceShip(this, draggedShip.Length, draggedShip.IsHorizontal))
                {
                    _grid.HighlightShipPosition(this, true);
                }
            }
            else if (BattleShipsController.Instance.GameState
                is BattleShipsController.GameStates.GAME_SELECT_TARGET
                && !IsHitted
                && !IsLocked) {
                
                Highlight(true, HighlightColor.GREEN);
            }

        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!MouseEventsEnabled) return;

            if (BattleShipsController.Instance.GameState is BattleShipsController.GameStates.DEPLOY_SHIP_DRAG)
            {
                var draggedShip = BattleShipsController.Instance.DraggedShip;
                // Same check as on enter, so the preview cleared on exit matches the one drawn on
                // enter; where the ship could not be placed nothing was lit and nothing is
                // cleared.
                if (_grid.CanPlaceShip(this, draggedShip.Length, draggedShip.IsHorizontal))
                {
                    _grid.HighlightShipPosition(this, false);
                }
            }
            else if (BattleShipsController.Instance.GameState is BattleShipsController.GameStates.GAME_SELECT_TARGET
                     && !IsHitted
                     && !IsLocked)
            {
                // Hit or locked cells keep their red or blue mark because this branch skips them.
                Highlight(false, HighlightColor.GREEN);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!MouseEventsEnabled) return;
            if (BattleShipsController.Instance.GameState is BattleShipsController.GameStates.GAME_SELECT_TARGET
                && !IsHitted
                && !IsLocked)
            {
                // The controller decides what follows a shot; only unhit, unlocked cells reach
                // this call.
                BattleShipsController.Instance.ProcessPlayerShot(this);
            }
        }

        public HitResult HitCell()
        {
            // Marked hit before the ship is checked, so IsDestroyed, which needs every ship cell
            // hit, already counts this cell: for a 2-cell ship with one cell hit, hitting the
            // second returns DESTROYED without the red mark or fire effect.
            IsHitted = true;
            if (IsOccupied && _ship.IsDestroyed)
            {
                _ship.ProcessDestroy();
                return HitResult.DESTROYED;
            }

            // Ship present but not yet destroyed: the fire effect is spawned and the cell marked
            // red.
            if (IsOccupied)
            {
                _ship.ProcessDamage(this);
                Highlight(true, HighlightColor.RED);
                return HitResult.DAMAGED;
            }
            else
            {
                Highlight(true, HighlightColor.BLUE);
                return HitResult.MISS;
            }
        }
    }
}
