/*
 * Raises CeEnabled when the stats for LEVEL_E_STANDARD show a medal above zero, and CeDisabled
 * otherwise. It checks at start and again whenever the profile or difficulty changes.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class UIEventStandardFinished : MonoBehaviour
    {
        public UnityEvent CeEnabled;
        public UnityEvent CeDisabled;
        
        private CProfileManager _profileManager;

        private void Start()
        {
            _profileManager = GameController.Instance.GetProfileManager();
            
            _profileManager.OnUserProfileChanged.AddListener(InvokeUiEvent);
            _profileManager.OnUserDifficultyChanged.AddListener(InvokeUiEvent);
            InvokeUiEvent();
        }

        private void OnDestroy()
        {
            // _profileManager is set only in Start, so it is null if the object is destroyed
            // before Start runs.
            _profileManager?.OnUserProfileChanged.RemoveListener(InvokeUiEvent);
            _profileManager?.OnUserDifficultyChanged.RemoveListener(InvokeUiEvent);
        }

        private void InvokeUiEvent()
        {
            var eventStandard = _profileManager.GetLevelStats((int)ELevelList.LEVEL_E_STANDARD);
            if (eventStandard.Medal > 0)
                CeEnabled.Invoke();
            else
                CeDisabled.Invoke();
        }
    }
}
