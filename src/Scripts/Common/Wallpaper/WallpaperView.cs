/*
 * Shows a full-size wallpaper and lets the user save or apply it. Turning a size toggle on copies
 * that aspect-ratio file from StreamingAssets into the images folder. SetWallpaper applies the
 * chosen file as the Windows desktop background through user32. The preview sprite is loaded from
 * the 16x9 file on each enable and destroyed on disable, and WallpaperItem must be assigned before
 * the view is enabled.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace game
{
    public class WallpaperView : MonoBehaviour
    {
        [SerializeField] private Image _wallpaperImage;
        [SerializeField] private Toggle _toggle16X9;
        [SerializeField] private Toggle _toggle5X4;
        [SerializeField] private Text _text;
        [SerializeField] private Button _setWallpaperButton;

        public WallpaperItem WallpaperItem { get; set; }
        private Sprite _wallpaperSprite;

        private void Save16X9()
        {
            var path = Path.Combine(Application.streamingAssetsPath, WallpaperItem.Path16X9);
            // For a source file "w1.jpg" the copy is named "w1_16x9.jpg". An existing copy is
            // never overwritten, and a missing source is skipped, but the saved message is shown
            // either way.
            var name = Path.GetFileNameWithoutExtension(path) + "_16x9.jpg";
            var fullPath = Path.Combine(GameController.Instance.ImagesSavePath, name);
            if (!File.Exists(fullPath) && File.Exists(path))
            {
                File.Copy(path, fullPath);
            }

            _text.text = _saveWallpaperText;
        }
        
        private void Save5X4()
        {
            var path = Path.Combine(Application.streamingAssetsPath, WallpaperItem.Path5X4);
            // Same as Save16X9, but for the 5x4 file with a "_5x4.jpg" suffix.
            var name = Path.GetFileNameWithoutExtension(path) + "_5x4.jpg";
            var fullPath = Path.Combine(GameController.Instance.ImagesSavePath, name);
            if (!File.Exists(fullPath) && File.Exists(path))
            {
                File.Copy(path, fullPath);
            }

            _text.text = _saveWallpaperText;
        }

        /// <summary>
        /// Win32 flags for SystemParametersInfo. The two SPIF values are ORed in SetWallpaper to
        /// store the setting and broadcast the change.
        /// </summary>
        private static readonly uint SPI_SETDESKWALLPAPER = 20;
        private static readonly uint SPIF_UPDATEINIFILE = 1;
        private static readonly uint SPIF_SENDWININICHANGE = 2;
        
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SystemParametersInfo(
            uint action,
            uint uParam,
            string vParam,
            uint winIni
        );

        private string _selectSizeText;
        private string _saveWallpaperText;
        
        public void GoToFolder()
        {
            Process.Start(new ProcessStartInfo(GameController.Instance.ImagesSavePath) { UseShellExecute = true });
        }
        
        private void Awake()
        {
            // The message parameter is the parent directory of ImagesSavePath.
            _saveWallpaperText = GameController.Instance.GetTextReplaceController().GetTextWithParameter("saveWallpaper", Path.GetDirectoryName(GameController.Instance.ImagesSavePath));
            _selectSizeText = GameController.Instance.GetTextReplaceController().GetTextByKey("selectSize");

            // Only turning a toggle on saves; turning it off does nothing.
            _toggle16X9.onValueChanged.AddListener(val =>
            {
                if (val)
                    Save16X9();
            });
            _toggle5X4.onValueChanged.AddListener(val =>
            {
                if (val)
                    Save5X4();
            });
        }

        private void Update()
        {
            // Applying is possible only after a size has been chosen.
            _setWallpaperButton.enabled = _toggle16X9.isOn || _toggle5X4.isOn;
        }

        private void OnEnable()
        {
            // Both toggles are reset on every open; this saves nothing because the listeners act
            // only on true.
            _toggle5X4.isOn = false;
            _toggle16X9.isOn = false;
            _text.text = _selectSizeText;

            LoadSprite();
            _wallpaperImage.sprite = _wallpaperSprite;
        }

        private void OnDisable()
        {
            if (_wallpaperSprite != null)
            {
                // Both the texture and the sprite are destroyed, so each opening loads a fresh
                // pair.
                DestroyImmediate(_wallpaperSprite.texture);
                DestroyImmediate(_wallpaperSprite);
            }
        }
        
        private void LoadSprite()
        {
            try
            {
                var filePath = WallpaperItem.Path16X9;
                var path = Application.streamingAssetsPath + "/" + filePath;
                _wallpaperSprite = CommonIncludes.LoadNewSprite(path, 100.0f);
            }
            catch (Exception e)
            {
                // The error is logged and the view stays open.
                UnityEngine.Debug.LogError("Error " + e.Message + " while loading wallpaper sprite.");
            }
        }

        public void SetWallpaper()
        {
            // The 5x4 file is used only when its toggle is on; otherwise the 16x9 file is used.
            var path = _toggle5X4.isOn
                ? Application.streamingAssetsPath + "/" + WallpaperItem.Path5X4
                : Application.streamingAssetsPath + "/" + WallpaperItem.Path16X9;
            SetWallpaper(path);
        }

        private void SetWallpaper(string path)
        {
            SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, path, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
        }
    }
}
