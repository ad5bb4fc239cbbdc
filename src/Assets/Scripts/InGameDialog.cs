/*
 * Plays the assigned dialog asset on the first CDialog found in the scene, and does nothing when
 * no asset is set.
 */
using ScriptableObjects;
using UnityEngine;

namespace game
{
    public class InGameDialog : MonoBehaviour
    {
        public DialogSO Dialog;

        private CDialog _dialog;

        public void StartInGameDialog()
        {
            _dialog = FindObjectOfType<CDialog>();
            if (Dialog == null)
            {
                return;
            }
            _dialog.PlayDialog(Dialog);
        }
    }
}
