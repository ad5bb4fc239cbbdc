/*
 * Opens a panel on Escape when it is hidden and has no open child.
 */
using UnityEngine;

namespace game
{
    public class PanelOnEsc : MonoBehaviour
    {
        [SerializeField] private Panel _panel;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && !_panel.IsCurrent && !_panel.IsChildActive)
                _panel.Open();
        }
    }
}
