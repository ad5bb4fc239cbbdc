/*
 * Runs a round of ship placement and turn-based shooting between the player grid and an enemy
 * grid. GameState drives the flow: each SetState call fires OnGameStateChange, whose listener
 * enables mouse input on the grid that may act, toggles the start button and sets the cursor.
 * Deployment ends with FinishDeploy, which places the ten enemy ships at random. After that,
 * PlayerShot and EnemyTurn alternate: a hit gives the same side another shot and a miss hands over
 * the turn, until one side has no ships left and ShowResults fills the result panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CardGame;
using game;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Scripts.Minigames.BattleShips
{
    public class GameStateEvent : UnityEvent<BattleShipsController.GameStates> {}

    public class BattleShipsController : MonoBehaviour, ICheat
    {
        /// <summary>
        /// Set in Awake; Grid reads DraggedShip through it.
        /// </summary>
        public static BattleShipsController Instance;
        public Grid PlayerGrid;
        public Grid EnemyGrid;
        public Button StartButton;
        
        public GameObject BallistaArrow;
        public GameObject EnemyArrow;

        public GameStateEvent OnGameStateChange = new GameStateEvent();

        public GameStates GameState;

        public Texture2D AttackCursor;

        public Ship Ship1Prefab;
        public Ship Ship2Prefab;
        public Ship Ship3Prefab;
        public Ship Ship4Prefab;

        public MinigameResult ResultPanel;

        [Header("MUSIC")]
        public string MusicClipName = "random";

        [SerializeField]
        private AudioClip _ballistaShotSfx;
        [SerializeField]
        private AudioClip _shipHitSfx;
        [SerializeField]
        private AudioClip _shipDestroyedSfx;
        [SerializeField]
        private AudioClip _missSfx;

        /// <summary>
        /// Matches the enemy fleet built in InstantiateEnemyShips: four, three, two and one ship,
        /// ten in all.
        /// </summary>
        public const int MaxShips = 10;
        public readonly HashSet<Ship> PlayerShips = new HashSet<Ship>();
        public readonly HashSet<Ship> EnemyShips = new HashSet<Ship>();
        /// <summary>
        /// Set by SetDragState and cleared by SetSelectState; Grid uses it to preview a placement.
        /// </summary>
        public Ship DraggedShip { get; private set; }
        public UnityEvent OnLevelStart = new UnityEvent();

        private GameController _gc;
        private EnemyAi _enemyAi;
        private AudioSource _audioSource;

        private void Awake()
        {
            BattleShipsController.Instance = this;
            _gc = GameController.Instance;
            _audioSource = GetComponent<AudioSource>();
            // The AI only reads the player grid and chooses its targets from it.
            _enemyAi = new EnemyAi(PlayerGrid);
            OnGameStateChange.AddListener(ProcessGameStateChange);
        }

        private void Start()
        {
            GameController.Instance.GetSoundManager().StartMusicClip(MusicClipName);
            OnLevelStart.Invoke();
            SetState(GameStates.DEPLOY_SHIP_SELECT);
        }

        /// <summary>
        /// Restores the default cursor in case the attack cursor was active.
        /// </summary>
        private void OnDisable()
        {
            _gc.SetDefaultCursor();
        }

        public void FinishDeploy()
        {
            // Start is refused unless all ten player ships are on the grid; the start button is
            // also enabled only then.
            if (PlayerShips.Count != MaxShips)
            {
                Debug.LogError("Not all player ships are placed.");
                return;
            }
            var ships = InstantiateEnemyShips();
            bool res;
            // An attempt fails when some ship finds no fitting cell, so placement is repeated with
            // the same ship objects until an attempt succeeds.
            do
            {
                res = PositionEnemyShips(ships);

            } while (!res);
            StartCoroutine(DeployAnimation());
        }

        /// <summary>
        /// Holds the animation lock for one frame before letting the player pick a target.
        /// </summary>
        private IEnumerator DeployAnimation()
        {
            SetState(GameStates.GAME_ANIMATION_LOCK);
            yield return null;
            SetState(GameStates.GAME_SELECT_TARGET);
        }

        private IEnumerator ShowResults(bool win)
        {
            // Stops every child particle system before showing the outcome; fireworks appear only
            // on a win.
            GetComponentsInChildren<ParticleSystem>().ToList().ForEach(ps => ps.Stop());

            if (win)
                CommonIncludes.GetChildGameObject(gameObject, "fireworks").SetActive(true);
            
            yield return new WaitForSeconds(1.5f);
            MinigameGameData data = new MinigameGameData()
            {
                Score = CalcScore(),
                LevelTime = 0,
                Medal = CalcMedal(),
                Win = win,
                Counter1 = EnemyShips.Count(s => s.IsDestroyed),
                Counter2 = PlayerShips.Count(s => s.IsDestroyed),
                Type = MINIGAME_TYPE.MG_BATTLESHIPS
            };

            ResultPanel.Show(data);
        }

        /// <summary>
        /// Easy difficulty always earns 3. Otherwise, 3 or more surviving player ships earn 3,
        /// exactly 2 earn 2, and fewer earn 1.
        /// </summary>
        private int CalcMedal()
        {
            if (GameController.Instance.Profile.Difficulty == DIFFICULTY_NAMES.EASY)
                return 3;
            
            int medal = 1;
            int currentPlayers = PlayerShips.Count(s => s.IsDestroyed != true);
            
            if (currentPlayers >= 3)
                medal = 3;
            
            else if (currentPlayers == 2)
                medal = 2;
            
            return medal;
        }

        private int CalcScore()
        {
            int currentPlayers = PlayerShips.Count(s => s.IsDestroyed != true);

            if (currentPlayers == 0)
                return 0;
            
            // For example, four surviving ships score 10000 + 4 * 2500 = 20000, and losing every
            // ship scores 0.
            return 10000 + currentPlayers * 2500;
        }

        private bool PositionEnemyShips(HashSet<Ship> ships)
        {
            foreach (var ship in ships)
            {
                // Free cells are shuffled by a random sort key, and for each cell a random
                // orientation is tried before the other one.
                var cells = EnemyGrid.FreeCells.OrderBy(c => Random.Range(0, 10000)).ToList();
                GridCell cell = null;
                bool horizontal = false;

                foreach (var gridCell in cells)
                {
                    cell = gridCell;
                    horizontal = Random.Range(0, 2) == 1;
                    if (EnemyGrid.CanPlaceShip(cell, ship.Length, horizontal))
                    {
                        break;
                    }

                    if (EnemyGrid.CanPlaceShip(cell, ship.Length, !horizontal))
                    {
                        horizontal = !horizontal;
                        break;
                    }
                }

                // If no cell fitted, cell is the last one tried, or null when there are no free
                // cells, so this check fails and the whole attempt is abandoned.
                if (cell == null || !EnemyGrid.CanPlaceShip(cell, ship.Length, horizontal))
                    return false;

                ship.IsHorizontal = horizontal;
                ship.SetCells(cell.Grid.GetShipCells(cell, ship.Length, horizontal));
                EnemyShips.Add(ship);
                // Enemy ships start hidden; EnemyTurn reveals them all when the player loses.
                ship.SwitchVisibility(false);
            }

            return true;
        }

        public void ProcessPlayerShot(GridCell cell)
        {
            StartCoroutine(PlayerShot(cell));
        }

        public void SetDragState(Ship ship)
        {
            DraggedShip = ship;
            SetState(GameStates.DEPLOY_SHIP_DRAG);
        }

        public void SetSelectState()
        {
            DraggedShip = null;
            SetState(GameStates.DEPLOY_SHIP_SELECT);
        }

        public void SetState(GameStates state)
        {
            GameState = state;
            OnGameStateChange.Invoke(GameState);
        }

        private HashSet<Ship> InstantiateEnemyShips()
        {
            var ships = new HashSet<Ship>();

            for (int i = 0; i < 4; i++)
            {
                var ship = Instantiate(Ship1Prefab, transform);
                ship.Init();
                ships.Add(ship);
            }
            for (int i = 0; i < 3; i++)
            {
                var ship = Instantiate(Ship2Prefab, transform);
                ship.Init();
                ships.Add(ship);
            }
            for (int i = 0; i < 2; i++)
            {
                var ship = Instantiate(Ship3Prefab, transform);
                ship.Init();
                ships.Add(ship);
            }
            {
                var ship = Instantiate(Ship4Prefab, transform);
                ship.Init();
                ships.Add(ship);
            }

            return ships;
        }

        private IEnumerator EnemyTurn()
        {
            var shotTarget = _enemyAi.GetShotTarget();
            if (_audioSource.isPlaying)
            {
                // Waits for the previous hit sound to finish, since ShotAnimation swaps the clip
                // and would cut it off.
                yield return new WaitWhile(() => _audioSource.isPlaying);
            }
            yield return ShotAnimation(shotTarget, false);

            var shot = shotTarget.HitCell();
            PlayHitSound(shot);

            // The AI learns the outcome before it chooses its next target, so a damaging hit
            // switches it to hunting around that cell.
            _enemyAi.ApplyLastShotResult(shotTarget, shot);

            if (shot != GridCell.HitResult.MISS)
            {
                if (PlayerShips.All(ship => ship.IsDestroyed))
                {
                    foreach (var ship in EnemyShips)
                    {
                        ship.SwitchVisibility(true);
                    }
                    yield return new WaitForSeconds(3);
                    
                    StartCoroutine(ShowResults(false));
                    
                    yield break;
                }

                // A hit gives the enemy another shot in a new coroutine. The state stays
                // GAME_ANIMATION_LOCK, so the player cannot act meanwhile.
                StartCoroutine(EnemyTurn());
            }
            else
            {
                SetState(GameStates.GAME_SELECT_TARGET);
            }
        }

        private IEnumerator PlayerShot(GridCell shotTarget)
        {
            // Locking first turns off the enemy grid's mouse events, so a second shot cannot start
            // during the animation.
            SetState(GameStates.GAME_ANIMATION_LOCK);

            yield return ShotAnimation(shotTarget);

            var shot = shotTarget.HitCell();
            PlayHitSound(shot);
            
            // Any hit, damaged or destroyed, lets the player shoot again; only a miss passes the
            // turn.
            if (shot != GridCell.HitResult.MISS)
            {
                if (EnemyShips.All(ship => ship.IsDestroyed))
                {
                    StartCoroutine(ShowResults(true));
                    yield break;
                }
                SetState(GameStates.GAME_SELECT_TARGET);
            }
            else
            {
                StartCoroutine(EnemyTurn());
            }
        }

        /// <summary>
        /// Flies the chosen arrow from its rest position to the cell's highlight child over one
        /// second, shrinking it to a tenth of its size, then snaps it back for reuse.
        /// </summary>
        private IEnumerator ShotAnimation(GridCell cell, bool isPlayer = true)
        {
            var arrow = isPlayer ? BallistaArrow : EnemyArrow;
            float animationTime = 1;
            float t = 0;
            
            var startPos = arrow.transform.position;
            var endPos = cell.transform.Find("highlight").position;

            var startScale = arrow.transform.localScale;
            var endScale = startScale / 10;

            _audioSource.clip = _ballistaShotSfx;
            _audioSource.Play();
            while (t < animationTime)
            {
                t += Time.deltaTime;
                // t can overshoot animationTime on the last frame; Vector3.Lerp clamps the
                // fraction to 1.
                arrow.transform.position = Vector3.Lerp(startPos, endPos, t / animationTime);
                arrow.transform.localScale = Vector3.Lerp(startScale, endScale, t / animationTime);
                yield return null;
            }
            arrow.transform.position = startPos;
            arrow.transform.localScale = startScale;
        }

        private void PlayHitSound(GridCell.HitResult hitResult)
        {
            switch (hitResult)
            {
                case (GridCell.HitResult.DAMAGED):
                    _audioSource.clip = _shipHitSfx;
                    break;

                case (GridCell.HitResult.DESTROYED):
                    _audioSource.clip = _shipDestroyedSfx;
                    break;

                case (GridCell.HitResult.MISS):
                    _audioSource.clip = _missSfx;
                    break;
            }

            _audioSource.Play();
        }

        private void ProcessGameStateChange(GameStates state)
        {
            // The player grid takes clicks only during deployment and the enemy grid only while a
            // target is being chosen. Both checks read GameState, which SetState assigns before it
            // invokes this listener.
            StartButton.interactable = state == GameStates.DEPLOY_SHIP_SELECT && PlayerShips.Count == MaxShips;

            PlayerGrid.DisableMouseEvents(GameState != GameStates.DEPLOY_SHIP_DRAG && GameState != GameStates.DEPLOY_SHIP_SELECT);
            EnemyGrid.DisableMouseEvents(GameState != GameStates.GAME_SELECT_TARGET);
            _gc.SetDefaultCursor();
            switch (state)
            {
                case GameStates.DEPLOY_SHIP_DRAG:
                    PlayerGrid.HighlightBlocked();
                    break;

                case GameStates.DEPLOY_SHIP_SELECT:
                    PlayerGrid.DisableAllHighlight();
                    break;

                case GameStates.GAME_SELECT_TARGET:
                    // Sets the hotspot at the texture centre, so the cursor's click point is its
                    // middle.
                    _gc.SetCursor(AttackCursor, new Vector2(AttackCursor.width / 2f, AttackCursor.height / 2f));
                    break;
            }
        }

        public enum GameStates
        {
            DEPLOY_SHIP_SELECT,
            DEPLOY_SHIP_DRAG,
            GAME_SELECT_TARGET,
            GAME_ANIMATION_LOCK
        }
        
        public void NumPadEnterCheat()
        {
            // Acts only while the player is choosing a target; it then destroys every enemy ship
            // and shows a win.
            if (GameState != GameStates.GAME_SELECT_TARGET)
                return;
            
            StopAllCoroutines();
            foreach (var ship in EnemyShips)
            {
                ship.ProcessDestroy();
            }
            StartCoroutine(ShowResults(true));   
        }
    }
}
