/*
 * Unlocks the bonus-chapter button when the profile's stats for level 45 show a medal. While it is
 * locked, a click shows a requirements tooltip for a short time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    public class BonusChapterButton : MonoBehaviour, IPointerClickHandler
    {
        public GameObject BonusChapterRequirementsTooltip;

        private GameController _gameController;
        private Button _button;
        private Image _buttonImage;

        private void Awake()
        {
            _gameController = GameController.Instance;
            _button = GetComponent<Button>();
            _buttonImage = GetComponent<Image>();
        }


        /// <summary>
        /// Runs on every enable, so the lock state follows the profile each time the button is
        /// shown; Unity runs Awake first, so the cached fields are set.
        /// </summary>
        private void OnEnable()
        {
            if (!(_gameController.Profile.GetLevelStats(45).Medal > 0))
            {
                _button.interactable = false;
            }
            else
            {
                _button.interactable = true;
                BonusChapterRequirementsTooltip.SetActive(false);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks do nothing when unlocked or while the tooltip is already visible, so the hide
            // delay is never stacked.
            if (_button.interactable || BonusChapterRequirementsTooltip.activeSelf)
            {
                return;
            }
            
            BonusChapterRequirementsTooltip.SetActive(true);
            this.ExecAfterDelay(() => BonusChapterRequirementsTooltip.SetActive(false), 3);
        }
    }
}
