/*
 * Sets its Text once, at start, to the current level's display name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CurrentLevelText : MonoBehaviour
    {
        void Start()
        {
            var text = GetComponent<Text>();
            text.text = GameController.Instance.GetTextReplaceController().GetCurrentLevelNameText();
        }
    }
}
