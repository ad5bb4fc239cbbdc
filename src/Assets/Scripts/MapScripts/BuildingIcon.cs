/*
 * Tints the object's sprite to show whether a building up its parent hierarchy is being worked. It
 * listens to the parent BuildingWorkerController's start and stop events and swaps between two
 * colors.
 */
using UnityEngine;
using Interactable;

namespace game
{
    public class BuildingIcon : MonoBehaviour
    {
        public Color DarkenColor = CommonIncludes.ConvertColor(160, 160, 160, 170);
        public Color LightenColor = CommonIncludes.ConvertColor(255, 255, 255, 255);

        private SpriteRenderer _spriteRenderer;
        /// <summary>
        /// Looks up the SpriteRenderer on first use and caches it for later color changes.
        /// </summary>
        private SpriteRenderer SpriteRenderer => _spriteRenderer ?? (_spriteRenderer = GetComponent<SpriteRenderer>());

        private void Awake()
        {
            BuildingWorkerController buildingWorkerController = GetComponentInParent<BuildingWorkerController>();
            if(buildingWorkerController != null)
            {
                buildingWorkerController.OnBuildingWorkStarted.AddListener(Lighten);
                buildingWorkerController.OnBuildingWorkStopped.AddListener(Darken);
                // Starts darkened until the first work-started event arrives.
                Darken();
            }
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
