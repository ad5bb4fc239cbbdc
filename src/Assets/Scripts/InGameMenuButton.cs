/*
 * Opens the in-game menu on Escape, unless it is already open, time scale is zero, or another
 * panel is open.
 */
using System;
using UnityEngine;

namespace game
{
    public class InGameMenuButton : MonoBehaviour
    {
        public Panel InGameMenuPanel;

        private void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Escape))
            {
                return;
            }

            if (InGameMenuPanel.gameObject.activeSelf || Math.Abs(Time.timeScale) < float.Epsilon || Panel.SomePanelOpened)
            {
                return;
            }

            InGameMenuPanel.Open();
        }
    }
}
