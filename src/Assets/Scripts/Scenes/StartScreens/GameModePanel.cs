/*
 * Keeps three difficulty toggles in step with the profile. OnEnable shows the profile's
 * difficulty, and SelectDifficulty stores the chosen one through the profile manager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class GameModePanel : MonoBehaviour
    {
        public Toggle EasyToggle;
        public Toggle NormalToggle;
        public Toggle HardToggle;

        public void SelectDifficulty()
        {
            GameController.Instance.GetProfileManager().SetDifficulty(GetSelectedDifficultyValue());
        }

        private DIFFICULTY_NAMES GetSelectedDifficultyValue()
        {
            // Easy is checked before Hard, so Easy wins if both are on; with neither on, the
            // result is Normal.
            if (EasyToggle.isOn)
            {
                return DIFFICULTY_NAMES.EASY;
            }
            if (HardToggle.isOn)
            {
                return DIFFICULTY_NAMES.HARD;
            }
            return DIFFICULTY_NAMES.NORMAL;
        }
        
        private void OnEnable()
        {
            // All three are cleared first so that only the profile's value ends up on; any
            // difficulty other than Easy or Hard shows as Normal.
            EasyToggle.isOn = false;
            HardToggle.isOn = false;
            NormalToggle.isOn = false;
            
            switch (GameController.Instance.Profile.Difficulty)
            {
                case DIFFICULTY_NAMES.EASY:
                    EasyToggle.isOn = true;
                    break;
                case DIFFICULTY_NAMES.HARD:
                    HardToggle.isOn = true;
                    break;
                default:
                    NormalToggle.isOn = true;
                    break;
            }
        }
    }
}
