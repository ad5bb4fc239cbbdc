/*
 * Editor-creatable asset for one wallpaper: a preview sprite and path strings for the 16:9 and 5:4
 * versions.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "WallpaperItem", menuName = "WallpaperItem", order = 61)]
    public class WallpaperItem : ScriptableObject
    {
        [SerializeField] public Sprite Preview;
        [SerializeField] public string Path16X9;
        [SerializeField] public string Path5X4;
    }
}
