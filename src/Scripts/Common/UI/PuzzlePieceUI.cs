/*
 * Implements draggable jigsaw pieces on a UI canvas. Whether a piece is shown and whether it is
 * placed are stored as profile flags built from the object name. Unplaced pieces are scattered at
 * random inside a spawn zone. Dragging is clamped to a move zone. When a piece comes within
 * SetInPlaceRadius of its authored position, it snaps there, locks and records the placement.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    public class PuzzlePieceUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public static string PuzzlePiecePrefix = "puzzle_piece_";
        private static string PuzzlePlacedPostfix = "_placed";
        
        public float SetInPlaceRadius = 5.0f;
        public RectTransform PuzzleSpawnZone;
        public RectTransform PuzzleMoveZone;
        public ParticleSystem SetInPlaceParticles;
        /// <summary>
        /// These are static and shared by all pieces; each piece's Awake refills them from its own
        /// zones, and the values from the latest Awake apply to all pieces.
        /// </summary>
        public static Vector3[] SpawnZoneCorners = new Vector3[4];
        public static Vector3[] MoveZoneCorners = new Vector3[4];
        
        private Vector3 _correctPosition;
        private RectTransform _rect;
        private bool _isPlaced;
        private Image _image;

        private void Awake()
        {
            _image = GetComponent<Image>();
            _rect = GetComponent<RectTransform>();
            // The position authored in the scene is taken as the target before Init scatters the
            // piece.
            _correctPosition = _rect.localPosition;
            PuzzleSpawnZone.GetWorldCorners(SpawnZoneCorners);
            PuzzleMoveZone.GetWorldCorners(MoveZoneCorners);
            Init();
        }

        private void OnEnable()
        {
            Init();
        }

        private void Init()
        {
            var profile = GameController.Instance.Profile;
            // For an object named "p3" the flags are "puzzle_piece_p3" and
            // "puzzle_piece_p3_placed".
            var puzzlePieceProfileFlag = PuzzlePiecePrefix + gameObject.name;
            if (profile.HasFlag(puzzlePieceProfileFlag) == false)
            {
                gameObject.SetActive(false);
                return;
            }
            puzzlePieceProfileFlag += PuzzlePlacedPostfix;
            _isPlaced = profile.HasFlag(puzzlePieceProfileFlag);
            if (_isPlaced == false)
            {
                ShufflePosition();
            }
            else
            {
                // A placed piece ignores raycasts, so it can no longer be dragged, and it is drawn
                // first, so loose pieces appear above it.
                _image.raycastTarget = false;
                transform.SetAsFirstSibling();
            }
        }
        
        private void ShufflePosition()
        {
            // World corners 0 and 2 are the bottom-left and top-right of the zone.
            var x = Random.Range(SpawnZoneCorners[0].x, SpawnZoneCorners[2].x);
            var y = Random.Range(SpawnZoneCorners[0].y, SpawnZoneCorners[2].y);
            var position = new Vector2(x, y);
            _rect.position = position;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            GameController.Instance.GetSoundManager().PlayOneShotSound("button");
            // Moving the piece to the last sibling draws it above the others while it is dragged.
            transform.SetAsLastSibling();
        }
        
        private void SetInPlace()
        {
            _isPlaced = true;
            _rect.localPosition = _correctPosition;
            _image.raycastTarget = false;
            transform.SetAsFirstSibling();
            
            GameController.Instance.GetSoundManager().PlayOneShotSound("stamp");

            var profile = GameController.Instance.Profile;
            var puzzlePieceProfileFlag = PuzzlePiecePrefix + gameObject.name;
            puzzlePieceProfileFlag += PuzzlePlacedPostfix;
            // The persisted flag makes Init keep the piece placed the next time it is enabled.
            profile.SetFlag(puzzlePieceProfileFlag);

            if (SetInPlaceParticles != null)
            {
                SetInPlaceParticles.transform.position = transform.position;
                SetInPlaceParticles?.Play();
            }
        }
        
        private bool IsInPlace()
        {
            // Only x and y count. With radius 5, an offset of (3,4) gives a distance of exactly 5,
            // which does not snap.
            return Vector2.Distance(_rect.localPosition, _correctPosition) < SetInPlaceRadius;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_isPlaced)
                return;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(
                _rect.parent.GetComponent<RectTransform>(), Input.mousePosition,
                Camera.main, out var worldPoint);
            // The piece cannot leave the move zone.
            worldPoint.x = Mathf.Clamp(worldPoint.x, MoveZoneCorners[0].x, MoveZoneCorners[2].x);
            worldPoint.y = Mathf.Clamp(worldPoint.y, MoveZoneCorners[0].y, MoveZoneCorners[2].y);
            _rect.position = worldPoint;
            if (IsInPlace())
            {
                // The drag is ended here so no further OnDrag calls reach the piece while it snaps
                // into place.
                eventData.pointerDrag = null;
                ExecuteEvents.Execute(gameObject, eventData, ExecuteEvents.endDragHandler);
                SetInPlace();
                
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
