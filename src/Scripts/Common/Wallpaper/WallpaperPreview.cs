/*
 * Shows a wallpaper item's preview sprite and opens the wallpaper view for it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class WallpaperPreview : MonoBehaviour
    {
        public WallpaperView WallpaperView;
        public WallpaperItem WallpaperItem;

        /// <summary>
        /// In the editor, the preview image follows the assigned item.
        /// </summary>
        private void OnValidate()
        {
            if (WallpaperItem != null)
            {
                var image = GetComponent<Image>();
                image.sprite = WallpaperItem.Preview;
            }
        }

        public void OpenWallpaperView()
        {
            // The item must be set before Open, because the view loads its sprite when it is
            // enabled.
            WallpaperView.WallpaperItem = WallpaperItem;
            WallpaperView.GetComponent<Panel>().Open();
        }
    }
}
