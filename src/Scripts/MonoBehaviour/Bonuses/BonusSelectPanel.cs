/*
 * Panel where the player picks one bonus from a chest. Open fills one button per choice with its
 * icon, Select marks one button and shows its description, and ConfirmSelection passes the choice
 * to OnSelectionConfirmed once and closes the panel. Open must be called first, because it sets
 * the choice list and clears the confirmed flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class BonusSelectPanel : Panel
    {
        /// <summary>
        /// Used by BonusScene to learn which item was picked.
        /// </summary>
        public delegate void SelectionConfirmedDelegate(BonusItem selectedItem);

        public List<Button> ChoiceButtons;
        public Text Description;
        public Button SelectButton; // 'Ok' Button
        public SelectionConfirmedDelegate OnSelectionConfirmed; // Call parent scene method

        private List<BonusItem> _choices; // List of bonuses in chests
        private BonusItem _selectedItem; 
        private string _baseDescription; // Description text base, will be overriden with Bonus.Description
        /// <summary>
        /// Cleared by Open and set by ConfirmSelection, which allows one confirmation for each
        /// opening.
        /// </summary>
        private bool _selectionConfirmed;

        public void Open(List<BonusItem> choices)
        {
            _selectionConfirmed = false;

            // The base text is translated on the first Open only and reused after that.
            if (String.IsNullOrEmpty(_baseDescription))
            {
                _baseDescription = GameController.Instance.GetTextReplaceController().GetTextByKey("NewBonusMessage");
            }

            // Choices and buttons are matched by index, so the counts must be equal; otherwise the
            // panel stays closed and only logs the error.
            if (choices.Count != ChoiceButtons.Count)
            {
                Debug.LogError("Trying to open BonusSelectPanel, but number of choices != num of slots");
                return;
            }
            
            _choices = choices;

            for (int i = 0; i < _choices.Count; i++)
            {
                Image buttonImg = ChoiceButtons[i].GetComponent<Image>();
                buttonImg.sprite = _choices[i].InterfaceIcon;
                buttonImg.SetNativeSize();
            }

            Open();
            Description.text = _baseDescription;
            // The confirm button stays disabled until Select runs, so a choice is made before
            // confirmation through the UI.
            SelectButton.interactable = false;
        }

        public void Select(int i)
        {
            for (int j = 0; j < ChoiceButtons.Count; j++)
            {
                // Child 0 is shown on every button except the selected one, which marks the chosen
                // button by contrast.
                ChoiceButtons[j].transform.GetChild(0).gameObject.SetActive(i != j);
            }

            // i is used as an index into _choices, so it must be below the number of choices.
            _selectedItem = _choices[i];
            Description.text = GameController.Instance.GetTextReplaceController().GetTextByKey(_selectedItem.DescriptionKey);
            SelectButton.interactable = true;
        }

        public void ConfirmSelection()
        {
            if (_selectionConfirmed) // Confirm button can be pressed only once
            {
                Debug.LogError("BonusSelectPanel - ConfirmSelection called twice");
                return;
            }

            if (OnSelectionConfirmed == null)
            {
                Debug.LogError("OnSelectionConfirmed delegate is not set");
                return;
            }

            // The flag is set before the callback runs, so a confirm made from inside the callback
            // is refused.
            _selectionConfirmed = true;
            OnSelectionConfirmed(_selectedItem);
            Close();
        }
    }
}
