/*
 * Tints a workplace icon's child sprite: light while the building in its parent hierarchy is
 * working, dark while it is stopped.
 */
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class WorkplaceIcon : MonoBehaviour
    {
        public Color DarkenColor = CommonIncludes.ConvertColor(160, 160, 160, 170);
        public Color LightenColor = CommonIncludes.ConvertColor(255, 255, 255, 255);

        private SpriteRenderer _spriteRenderer;
        /// <summary>
        /// The sprite is taken from the first child and cached on first use.
        /// </summary>
        private SpriteRenderer SpriteRenderer => _spriteRenderer ?? (_spriteRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>());

        private void Awake()
        {
            var buildingWorkerController = GetComponentInParent<BuildingWorkerController>();
            // Without a worker controller above it, the icon keeps its current color and never
            // changes.
            if (buildingWorkerController == null) return;
            buildingWorkerController.OnBuildingWorkStarted.AddListener(Lighten);
            buildingWorkerController.OnBuildingWorkStopped.AddListener(Darken);
            // The icon starts dark until the first work-started event.
            Darken();
        }
        
        public void Darken()
        {
            SpriteRenderer.color = DarkenColor;
        }
        
        public void Lighten()
        {
            SpriteRenderer.color = LightenColor;
        }
    }
}
