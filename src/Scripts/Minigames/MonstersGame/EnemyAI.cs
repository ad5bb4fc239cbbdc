/*
 * Holds the enemy's targeting logic and the 10 by 10 board that both sides play on. EnemyAi shoots
 * at random valid cells until a hit damages a ship. It then collects the damaged cells and picks
 * only from neighbours in line with them until the ship is destroyed. Grid maps its child GridCell
 * components to coordinates in Awake and answers placement and attack queries: a ship may not
 * touch another, even diagonally, and cells next to a destroyed ship are never offered as targets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Minigames.BattleShips
{
    public class EnemyAi
    {
        private Grid _playerGrid;
        private Mode _currentMode;
        /// <summary>
        /// Damaged cells of the ship being hunted, in hit order; cleared when a ship is destroyed.
        /// </summary>
        private readonly List<GridCell> _huntedShipDamagedCells = new List<GridCell>();

        public EnemyAi(Grid playerGrid)
        {
            _playerGrid = playerGrid;
            _currentMode = Mode.MODE_RANDOM;
        }

        public void ApplyLastShotResult(GridCell cell, GridCell.HitResult res)
        {
            if (res == GridCell.HitResult.DAMAGED)
            {
                _huntedShipDamagedCells.Add(cell);
                _currentMode = Mode.MODE_HUNT;
            }
            else if (res == GridCell.HitResult.MISS && _currentMode == Mode.MODE_HUNT)
            {
                // A miss while hunting keeps the hunt going, so the next shot tries another
                // neighbour of the same hits.
                return;
            }
            else
            {
                // Reached on DESTROYED or on a miss in random mode: the hunt ends and targeting
                // goes back to any valid cell.
                _huntedShipDamagedCells.Clear();
                _currentMode = Mode.MODE_RANDOM;
            }
        }

        public GridCell GetShotTarget()
        {
            var cells = _currentMode == Mode.MODE_HUNT
                ? _playerGrid.GetPossibleHuntTargets(_huntedShipDamagedCells)
                : _playerGrid.ValidToAttackCells;

            // The int overload of Random.Range excludes the upper bound, so every index it returns
            // is valid for a non-empty list.
            return cells[Random.Range(0, cells.Count)];
        }

        private enum Mode
        {
            MODE_RANDOM, MODE_HUNT
        }
    }

    public class Grid : MonoBehaviour
    {
        /// <summary>
        /// Both properties build a fresh filtered list on every access.
        /// </summary>
        public List<GridCell> FreeCells => _gridCells.Cast<GridCell>().Where(IsValidToPlaceShip).ToList();
        public List<GridCell> ValidToAttackCells => _gridCells.Cast<GridCell>().Where(IsValidToAttack).ToList();
        private readonly GridCell[,] _gridCells = new GridCell[10, 10];

        public bool IsValidToAttack(GridCell cell)
        {
            if (cell.IsHitted || cell.IsLocked)
                return false;
            // Adjacency here includes diagonals and the cell itself. Because placement keeps ships
            // apart, cells around a destroyed ship cannot hold another ship.
            if (GetAdjacentCells(cell).Any(c => c.IsOccupied && c.Ship.IsDestroyed))
                return false;

            return true;
        }

        /// <summary>
        /// Passing true turns mouse events off on all 100 cells; passing false turns them back on.
        /// </summary>
        public void DisableMouseEvents(bool mod)
        {
            var grid = _gridCells;
            for (var x = grid.GetLowerBound(0); x <= grid.GetUpperBound(0); x++)
            {
                for (var y = grid.GetLowerBound(1); y <= grid.GetUpperBound(1); y++)
                {
                    _gridCells[x, y].MouseEventsEnabled = !mod;
                }
            }
        }

        public bool CanPlaceShip(GridCell cell, int length, bool isHorizontal)
        {
            if (cell.IsOccupied)
            {
                return false;
            }

            var shipCells = GetShipCells(cell, length, isHorizontal);

            // GetShipCells clips at the board edge. For example, a horizontal ship from X 8 with
            // length 3 yields only X 8 and 9, so this returns false.
            if (shipCells.Count < length)
            {
                return false;
            }

            return shipCells.All(IsValidToPlaceShip);
        }

        public bool IsValidToPlaceShip(GridCell cell)
        {
            if (cell.IsOccupied || cell.IsLocked)
                return false;
            // Neighbours include diagonals, so two ships never touch, even at a corner.
            if (GetAdjacentCells(cell).Any(c => c.IsOccupied))
                return false;

            return true;
        }

        public void HighlightBlocked()
        {
            var grid = _gridCells;
            for (var x = grid.GetLowerBound(0); x <= grid.GetUpperBound(0); x++)
            {
                for (var y = grid.GetLowerBound(1); y <= grid.GetUpperBound(1); y++)
                {
                    var c = grid[x, y];
                    if (!IsValidToPlaceShip(c))
                        c.Highlight(true, GridCell.HighlightColor.RED);
                }
            }
        }

        public void DisableAllHighlight()
        {
            var grid = _gridCells;
            for (var x = grid.GetLowerBound(0); x <= grid.GetUpperBound(0); x++)
            {
                for (var y = grid.GetLowerBound(1); y <= grid.GetUpperBound(1); y++)
                {
                    grid[x, y].Highlight(false, GridCell.HighlightColor.GREEN);
                }
            }
        }

        public List<GridCell> GetShipCells(GridCell cell, int length, bool isHorizontal)
        {
            var cells = new List<GridCell>();
            if (isHorizontal)
            {
                var endX = Mathf.Min(cell.X + length, 10);
                for (int x = cell.X; x < endX; x++)
                {
                    cells.Add(_gridCells[x, cell.Y]);
                }
            }
            else
            {
                var endY = Mathf.Min(cell.Y + length, 10);
                for (int y = cell.Y; y < endY; y++)
                {
                    cells.Add(_gridCells[cell.X, y]);
                }
            }

            return cells;
        }

        public void HighlightShipPosition(GridCell gridCell, bool b)
        {
            // The preview uses the ship being dragged; with nothing dragged, this does nothing.
            var ship = BattleShipsController.Instance.DraggedShip;
            if (ship == null)
            {
                return;
            }

            if (!b)
            {
                GetShipCells(gridCell, ship.Length, ship.IsHorizontal).ForEach(c => c.Highlight(false, GridCell.HighlightColor.GREEN));
            }
            else
            {
                var cells = GetShipCells(gridCell, ship.Length, ship.IsHorizontal);
                // The preview is shown only for a full-length valid placement; the clear branch
                // above removes highlights without checking.
                if (cells.Count == ship.Length && cells.All(IsValidToPlaceShip))
                {
                    cells.ForEach(c => c.Highlight(true));
                }
            }
        }

        public List<GridCell> GetAdjacentCells(GridCell cell)
        {
            var cells = new List<GridCell>();
            // Covers the 3 by 3 block around the cell, clamped to the board and including the cell
            // itself; a corner cell such as (0,0) yields 4 cells.
            var startX = Mathf.Max(cell.X - 1, 0);
            var endX = Mathf.Min(cell.X + 1, 9);
            var startY = Mathf.Max(cell.Y - 1, 0);
            var endY = Mathf.Min(cell.Y + 1, 9);
            for (int x = startX; x <= endX; x++)
            {
                for (int y = startY; y <= endY; y++)
                {
                    cells.Add(_gridCells[x, y]);
                }
            }
            return cells;
        }

        public List<GridCell> GetPossibleHuntTargets(List<GridCell> huntedShipDamagedCells)
        {
            if (huntedShipDamagedCells.Count == 1)
            {
                var cell = huntedShipDamagedCells.First();
                // With one hit, only neighbours that share its X or Y pass, so diagonal cells are
                // never tried.
                return GetAdjacentCells(cell).Where(IsValidToAttack).ToList().Where(c => c.X == cell.X || c.Y == cell.Y).ToList();
            }
            else
            {
                var firstCell = huntedShipDamagedCells.First();
                // isHorizontal is true when every hit shares the first cell's X; candidates are
                // then limited to that X, and otherwise to the first cell's Y. For example, hits
                // at (3,4) and (3,5) leave (3,3) and (3,6) as candidates if they are still
                // attackable.
                bool isHorizontal = huntedShipDamagedCells.All(c => c.X == firstCell.X);
                var result = new List<GridCell>();
                // Neighbours of several hits overlap, so the result can hold duplicates, which
                // only weight the random pick.
                huntedShipDamagedCells.ForEach(c => result.AddRange(GetAdjacentCells(c)));
                result = result.Where(c => (isHorizontal ? c.X == firstCell.X : c.Y == firstCell.Y) && IsValidToAttack(c)).ToList();
                return result;
            }
        }

        private void Awake()
        {
            InitGrid();
        }

        private void InitGrid()
        {
            // Depends on hierarchy order: child i * 10 + j becomes cell (i, j), so the grid needs
            // at least 100 GridCell children in that order.
            var cells = GetComponentsInChildren<GridCell>();
            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    int index = i * 10 + j;
                    var cell = cells[index];
                    cell.Init(i, j, this);
                    _gridCells[i, j] = cell;
                }
            }
        }
    }
}
