/*
 * Silences every object tagged "altar". Enable locks and disables its mouse interaction and blocks
 * its indicator, and Disable reverses all three; each call queries the tagged altars again.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;


namespace game
{
    public class SilenceSpell: MonoBehaviour
    {
        private List<InteractableObject> _altars;

        public void Enable()
        {
            _altars = CLevelController.Instance.QueryInteractableObjectsByTag("altar");

            foreach (var altar in _altars)
            {
                altar.MouseEvents.IsInteractionDisabled = true;
                altar.MouseEvents.InteractionLock = true;
                // Each altar needs an AltarIndicator on itself or a child, because the result is
                // used without a null check.
                altar.GetComponentInChildren<AltarIndicator>().Block();
            }
        }
    
        public void Disable()
        {
            _altars = CLevelController.Instance.QueryInteractableObjectsByTag("altar");

            foreach (var altar in _altars)
            {
                altar.MouseEvents.InteractionLock = false;
                altar.MouseEvents.IsInteractionDisabled = false;
                altar.GetComponentInChildren<AltarIndicator>().Unblock();
            }
        }
    }
}
