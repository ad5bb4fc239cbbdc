/*
 * Shows one row of the music list: the track's localized title, a toggle whose sprite follows its
 * on or off state, and an upload marker that MusicListCe turns on after a copy that did not throw.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MusicListItem : MonoBehaviour
    {
        public MusicTrackItem TrackDataItem;

        [SerializeField]
        private Toggle _toggle;
        
        [SerializeField]
        private Sprite _toggleOnSprite;
        
        [SerializeField]
        private Sprite _toggleOffSprite;

        [SerializeField] private GameObject _uploadMarker;

        public void MarkAsUploaded(bool isUploaded)
        {
            _uploadMarker.SetActive(isUploaded);
        }

        private void Awake()
        {
            GetComponentInChildren<Text>().text = GameController.Instance.GetTextReplaceController().GetTextByKey(TrackDataItem.TitleKey);

            // The sprite swap follows every value change, including ones MusicListCe makes from
            // code.
            _toggle.onValueChanged.AddListener(value => _toggle.GetComponent<Image>().sprite = value ? _toggleOnSprite : _toggleOffSprite);
        }

        private void OnEnable()
        {
            // Each time the row is enabled the marker is hidden again, so it shows only uploads
            // made since the list was last shown.
            MarkAsUploaded(false);
        }

        private void OnValidate()
        {
            if (TrackDataItem != null)
            {
                // In the editor the label shows the raw title key, not the localized text that
                // Awake sets.
                GetComponentInChildren<Text>().text = TrackDataItem.TitleKey;
            }
        }
    }
}
