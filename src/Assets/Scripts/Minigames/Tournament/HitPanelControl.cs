using System.Collections.Generic;
using tournament;
using UnityEngine;
using UnityEngine.EventSystems;

namespace game
{
    // The target the player aims at while the knights ride: the sight runs over the target's zones, and the hit is
    // the zone it is on when the player clicks, or when the knights meet.
    public class HitPanelControl : MonoBehaviour, IPointerClickHandler
    {
        [System.Serializable]
        public class HitZone
        {
            public RectTransform Zone;
            public HitMenuState Hit;
        }

        public TournamentController Tournament;
        public RectTransform Sight;
        public List<HitZone> Zones = new List<HitZone>();
        public float SightSpeed = 300f;
        public float SightRange = 150f;

        private float _time;

        private void OnEnable()
        {
            // Each time the panel is shown, the sight starts again from -SightRange.
            _time = 0f;
        }

        private void Update()
        {
            // Unscaled time, because the tournament slows Time.timeScale while aiming and the
            // sight keeps its full speed.
            _time += Time.unscaledDeltaTime;
            // With SightSpeed 300 and SightRange 150, x sweeps from -150 to 150 in one second and
            // back in the next.
            Sight.anchoredPosition = new Vector2(Mathf.PingPong(_time * SightSpeed, SightRange * 2f) - SightRange, Sight.anchoredPosition.y);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks after the hit is set are ignored.
            if (Tournament.LastHit == HitMenuState.TARGETING)
                SetLastHit();
        }

        public void SetLastHit()
        {
            // Overlapping zones go to the first in the list. No zone means MISS.
            var zone = Zones.Find(z => z.Zone.rect.Contains((Vector2)z.Zone.InverseTransformPoint(Sight.position)));
            Tournament.LastHit = zone?.Hit ?? HitMenuState.MISS;
            // Hidden at once, so only one hit is taken per fight.
            gameObject.SetActive(false);
        }
    }
}
