/*
 * Pauses all sound while this menu object is enabled and resumes it when disabled, through the
 * sound manager fetched in Awake.
 */
using UnityEngine;

namespace game
{
    public class InGameMenu : MonoBehaviour
    {
        private CSoundManager _soundManager;

        private void Awake()
        {
            _soundManager = GameController.Instance.GetSoundManager();
        }

        private void OnEnable()
        {
            _soundManager.SetAllSoundPause(true);
        }

        private void OnDisable()
        {
            _soundManager.SetAllSoundPause(false);
        }
    }
}
