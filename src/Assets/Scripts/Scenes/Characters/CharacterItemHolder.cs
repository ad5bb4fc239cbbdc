/*
 * Shows a character's translated name on its button and returns the translated description on
 * request, both looked up by keys in the serialized CharacterItem; [ExecuteAlways] makes Awake
 * also run outside Play mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    [ExecuteAlways]
    public class CharacterItemHolder : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _characterParentRect;
        [SerializeField]
        private Text _buttonText;
        
        [SerializeField]
        private CharacterItem _characterItem;

        private void Awake()
        {
            _buttonText.text = GameController.Instance.GetTextReplaceController().GetTextByKey(_characterItem.NameKey);
        }

        public string GetDescription()
        {
            return GameController.Instance.GetTextReplaceController().GetTextByKey(_characterItem.DescKey);
        }
    }
}
