/*
 * A draggable battleships ship that the player places on a Grid during deployment and that later
 * shows damage and destruction. Starting a drag frees its old cells and switches the shared
 * BattleShipsController into drag state; a drop on a valid cell occupies grid cells and records
 * the ship in the controller's PlayerShips, while any other drop returns it to the ShipDeployUi
 * pool or restores its previous cells. Init must run first: it sets the active image that
 * orientation, rotation and visibility rely on and subscribes to state changes, which OnDisable
 * undoes.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Minigames.BattleShips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Minigames.BattleShips
{

    public class Ship : MonoBehaviour, 
        IPointerClickHandler, 
        IBeginDragHandler, 
        IDragHandler, 
        IEndDragHandler
    {
        /// <summary>
        /// Number of cells covered; passed to the Grid for placement checks and cell lists.
        /// </summary>
        public int Length;
        
        [SerializeField] private Image _imageHorizontal;
        [SerializeField] private Image _imageVertical;
        [SerializeField] private GameObject _firePrefab;
        /// <summary>
        /// ProcessDestroy reads index 1 when horizontal and index 3 when vertical, so the list
        /// needs at least four sprites.
        /// </summary>
        [SerializeField] private List<Sprite> _sprites = new List<Sprite>();

        /// <summary>
        /// Orientation is held only by which of the two images is active; the setter hides the
        /// current image before showing the other and needs _activeImage set by Init.
        /// </summary>
        public bool IsHorizontal {
            get => _activeImage == _imageHorizontal;
            set {
                _activeImage.gameObject.SetActive(false);
                _activeImage = value ? _imageHorizontal : _imageVertical;
                _activeImage.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// True once every cell in _cells has IsHitted set; GridCell.HitCell sets the flag before
        /// reading this.
        /// </summary>
        public bool IsDestroyed => _cells.All(c => c.IsHitted);
        
        private List<GridCell> _cells;
        private ShipDeployUi _deployUi;
        private Image _activeImage;

        public void Init(ShipDeployUi deployUi = null)
        {
            _activeImage = _imageHorizontal;
            _deployUi = deployUi;
            // OnDisable removes this listener again.
            BattleShipsController.Instance.OnGameStateChange.AddListener(OnGameStateChanged);
        }

        private void SetPosition()
        {
            if (_cells != null)
            {
                // The ship is positioned at the first cell in its list, the starting cell passed
                // to GetShipCells.
                transform.position = (_cells[0].transform.position);
            }
        }
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            transform.position = eventData.pointerCurrentRaycast.worldPosition;
            // Cells are freed but the list is kept, so a failed drop can re-occupy them through
            // SetCells(_cells).
            _cells?.ForEach(c => c.DeOccupy());
            // In drag state, GridCell previews read this ship through the controller's
            // DraggedShip.
            BattleShipsController.Instance.SetDragState(this);
        }

        public void OnDrag(PointerEventData eventData)
        {
            transform.position = eventData.pointerCurrentRaycast.worldPosition;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Re-enables raycasts on the image, which OnGameStateChanged switches off in every
            // state except DEPLOY_SHIP_SELECT.
            _activeImage.raycastTarget = true;
            // The drop target is whatever the pointer raycast hit at release; the null-conditional
            // access covers a raycast that hit nothing.
            var gridCell = eventData.pointerCurrentRaycast.gameObject?.GetComponent<GridCell>();
            if (gridCell != null 
                && gridCell.MouseEventsEnabled
                && gridCell.Grid.CanPlaceShip(gridCell, Length, IsHorizontal))
            {
                SetCells(gridCell.Grid.GetShipCells(gridCell, Length, IsHorizontal));
                // Registered with the controller; OnDisable removes it.
                BattleShipsController.Instance.PlayerShips.Add(this);
                BattleShipsController.Instance.SetSelectState();
                game.GameController.Instance.GetSoundManager().PlayOneShotSound("place_ship");
            }
            else
            {
                //return to shipdeployui
                var deployUI = eventData.pointerCurrentRaycast.gameObject?.GetComponentInParent<ShipDeployUi>();
                // Dropped back on the same panel that created it: the ship is destroyed and that
                // panel's count goes up by one.
                if (deployUI != null 
                    && deployUI == _deployUi)
                {
                    _deployUi.ReturnShipToPool(this);
                    BattleShipsController.Instance.SetSelectState();
                    return;
                }
                
                // A ship already placed goes back to its previous cells; a new ship with no cells
                // is returned to the pool.
                if (_cells != null)
                {
                    SetCells(_cells);
                }
                else
                {
                    _deployUi.ReturnShipToPool(this);
                }
               
                BattleShipsController.Instance.SetSelectState();
            }
        }

        public void SwitchVisibility(bool mode)
        {
            _activeImage.enabled = mode;
        }

        /// <summary>
        /// Old cells are freed before the new list is stored, then the new cells are occupied,
        /// their highlight cleared and the ship moved; passing the current list simply re-occupies
        /// it.
        /// </summary>
        public void SetCells(List<GridCell> cells)
        {
            _cells?.ForEach(c => c.DeOccupy());
            _cells = cells;
            _cells?.ForEach(c => c.Occupy(this));
            _cells?.ForEach(c => c.Highlight(false, GridCell.HighlightColor.GREEN));
            SetPosition();
        }

        public void ProcessDestroy()
        {
            _activeImage.sprite = IsHorizontal ? _sprites[1] : _sprites[3];
            // A destroyed ship is shown even after SwitchVisibility(false).
            SwitchVisibility(true);
            foreach (var cell in _cells)
            {
                // Stops every particle system under each cell, including fire effects that
                // ProcessDamage placed under the cell's highlight child.
                cell.GetComponentsInChildren<ParticleSystem>().ToList().ForEach(ps => ps.Stop());
                // Neighbouring cells are marked hit and blue, which excludes them from target
                // selection because GridCell ignores hit cells.
                cell.Grid.GetAdjacentCells(cell).ForEach(c =>
                {
                    c.IsHitted = true;
                    c.Highlight(true, GridCell.HighlightColor.BLUE);
                });
            }
        }

        public void ProcessDamage(GridCell gridCell)
        {
            //play particle
            Instantiate(_firePrefab, gridCell.transform.Find("highlight"));
        }

        void OnGameStateChanged(BattleShipsController.GameStates state)
        {
            // The image takes raycasts only in DEPLOY_SHIP_SELECT, the state OnPointerClick also
            // requires for rotating.
            _activeImage.raycastTarget = state is BattleShipsController.GameStates.DEPLOY_SHIP_SELECT;
        }

        void OnDisable()
        {
            var controller = BattleShipsController.Instance;
            // Tolerates a null controller instance, then unregisters the ship and its state
            // listener.
            controller?.PlayerShips.Remove(this);
            controller?.OnGameStateChange.RemoveListener(OnGameStateChanged);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Rotation needs a placed ship and the select state; unplaced ships ignore clicks.
            if (_cells == null
                || BattleShipsController.Instance.GameState != BattleShipsController.GameStates.DEPLOY_SHIP_SELECT)
            {
                return;
            }
            TryRotate();
        }

        void TryRotate()
        {
            // The first cell stays the anchor, so a rotated ship tries the cells of the other
            // orientation starting from that same cell.
            var cell = _cells[0];
            // The ship's own cells are freed first so CanPlaceShip does not see the ship blocking
            // itself.
            _cells?.ForEach(c => c.DeOccupy());

            if (cell.Grid.CanPlaceShip(cell, Length, !IsHorizontal))
            {
                IsHorizontal = !IsHorizontal;
                SetCells(cell.Grid.GetShipCells(cell, Length, IsHorizontal));
            }
            else
            {
                // Rotation did not fit, so the unchanged cells are occupied again.
                _cells?.ForEach(c => c.Occupy(this));
            }
        }
    }
}
