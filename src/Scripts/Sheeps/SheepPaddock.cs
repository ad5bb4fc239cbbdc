/*
 * Marks a slot a sheep can occupy. It resolves its nearest waypoint once at start, shows a hit
 * circle on hover, and tracks an occupant plus a separate reservation flag. Occupying turns its
 * collider off, and freeing turns it back on.
 */
using Interactable;
using UnityEngine;
namespace game
{
    public class SheepPaddock : MonoBehaviour
    {
        public Transform SheepPosTransform;
        public SpriteRenderer WolfsRadar;

        public bool IsOccupied => _sheep != null;

        public Point Position;

        public bool WouldBeOccupied;

        private Collider2D _collider;

        private HitCircle _hitCircle;
        private IMouseEvents _mouseEvents;
        private Sheep _sheep;


        private void Start()
        {
            Position = CWaypoints.Instance.GetNearPoint(transform.position);
            _collider = GetComponent<Collider2D>();
            _mouseEvents = GetComponent<MouseEvents>();
            _hitCircle = GetComponentInChildren<HitCircle>();

            _mouseEvents.OnMouseEnterInteraction.AddListener(() => _hitCircle.Show(true));
            _mouseEvents.OnMouseExitInteraction.AddListener(() => _hitCircle.Hide());
        }

        public void Occupy(Sheep sheep)
        {
            _sheep = sheep;

            // The reservation ends once a sheep actually takes the paddock.
            WouldBeOccupied = false;
            _collider.enabled = false;
        }

        public void Deoccupy()
        {
            _sheep = null;

            // Freeing also drops any reservation, so the paddock is open to every sheep again.
            WouldBeOccupied = false;
            _collider.enabled = true;
        }
    }
}
