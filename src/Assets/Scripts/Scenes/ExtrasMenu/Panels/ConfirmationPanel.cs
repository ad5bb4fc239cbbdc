/*
 * A panel that asks for confirmation. Confirm and Discard each close it and then raise the
 * matching event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace game
{
    public class ConfirmationPanel : Panel
    {
        public string ConfirmationTextKey;
        public UnityEvent OnConfirmed = new UnityEvent();
        public UnityEvent OnDiscarded = new UnityEvent();

        private void Awake()
        {
            // Without a key, the child Text keeps the text it already has.
            if (string.IsNullOrEmpty(ConfirmationTextKey))
            {
                return;
            }

            GetComponentInChildren<Text>().text = GameController.Instance.GetTextReplaceController().GetTextByKey(ConfirmationTextKey);
        }

        public void Confirm()
        {
            // Closed before the listeners run, so any panel a listener opens comes after this one
            // has closed.
            Close();
            OnConfirmed.Invoke();
        }

        public void Discard()
        {
            Close();
            OnDiscarded.Invoke();
        }
    }
}
