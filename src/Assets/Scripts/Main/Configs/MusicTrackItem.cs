/*
 * Editor-creatable asset for one music track: the clip, the localization key of its title, and a
 * streaming-assets path string.
 */
using UnityEngine;
using SerializeField = UnityEngine.SerializeField;

namespace game
{
    [CreateAssetMenu(fileName = "MusicTrackItem", menuName = "MusicTrackItem", order = 57)]
    public class MusicTrackItem : ScriptableObject
    {
        [SerializeField] public AudioClip MusicTrack;
        [SerializeField] public string TitleKey;
        [SerializeField] public string StreamingAssetsPath;
    }
}
