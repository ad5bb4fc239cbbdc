/*
 * Implements a stack of UI panels in which each panel knows only its parent. Opening a child marks
 * the parent as having an active child, so only the topmost panel is current. Escape or Close on
 * the current panel hides it and reopens its parent. A panel with no parent can be opened but
 * never closed through Close. Panels can pause time while shown, and a shared static flag records
 * whether any child panel is open.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class Panel : MonoBehaviour
    {
        [SerializeField] private Panel _parent;
        /// <summary>
        /// A panel is current only while it is shown and has no open child; only the current panel
        /// reacts to Escape and can open a child.
        /// </summary>
        public bool IsCurrent => gameObject.activeSelf && !IsChildActive;
        public bool IsChildActive { get; private set; }
        /// <summary>
        /// Shared by all panels: it is set when any panel with a parent opens, and cleared by any
        /// successful Close.
        /// </summary>
        public static bool SomePanelOpened { get; private set; }
        public bool IsIgnoreEsc;
        public bool PauseTimeWhileOpened;
        private float _lastTimeScale;

        private void Update()
        {
            if (_parent == null || !IsCurrent || IsIgnoreEsc)
                return;
            if (Input.GetKeyDown(KeyCode.Escape))
                Close();
        }

        public void Open()
        {
            // A child can only be opened from the topmost panel.
            if (_parent != null && !_parent.IsCurrent)
                return;
            if (_parent != null)
                _parent.IsChildActive = true;
            if (PauseTimeWhileOpened)
            {
                // The scale saved here is what Close restores.
                _lastTimeScale = Time.timeScale;
                Time.timeScale = 0;
            }

            gameObject.SetActive(true);
            if (_parent != null)
                SomePanelOpened = true;
            OnPanelOpened.Invoke();
        }

        public void Close()
        {
            if (!IsCurrent || _parent == null) return;
            if (PauseTimeWhileOpened)
                Time.timeScale = _lastTimeScale;
            gameObject.SetActive(false);
            SomePanelOpened = false;
            OnPanelClosed.Invoke();
            if (_parent == null) return;
            // The flag must be cleared before calling the parent's Open, which returns early
            // unless the parent is current. That Open call runs the parent's OnPanelOpened
            // listeners again.
            _parent.IsChildActive = false;
            _parent.Open();
        }

        public UnityEvent OnPanelOpened = new UnityEvent();
        public UnityEvent OnPanelClosed = new UnityEvent();
    }
}
