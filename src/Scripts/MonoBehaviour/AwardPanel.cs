/*
 * SetAward fills the image and the two texts from an award's sprite and translation key. Show and
 * Hide are coroutines the caller yields on, and they fade every graphic under the panel between
 * clear and opaque over _fadeTime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    // The panel that tells the player of an award just completed; it fades in and out.
    public class AwardPanel : MonoBehaviour
    {
        [SerializeField] private Image _awardImage;
        [SerializeField] private Text _awardName;
        [SerializeField] private Text _awardDescription;
        [SerializeField] private float _fadeTime = 0.5f;

        public void SetAward(AwardInfo award)
        {
            var textReplaceController = GameController.Instance.GetTextReplaceController();
            _awardImage.sprite = award.AwardSprite;
            // The name is looked up under the award's key plus "_name", and the description under
            // the bare key.
            _awardName.text = textReplaceController.GetTextByKey(award.TranslationKey + "_name");
            _awardDescription.text = textReplaceController.GetTextByKey(award.TranslationKey);
        }

        public IEnumerator Show()
        {
            // The panel is activated before the fade, because an inactive panel is not seen and
            // its graphics are not found by SetAlpha.
            gameObject.SetActive(true);
            yield return CommonIncludes.UniversalTimeLerp(0f, 1f, _fadeTime, SetAlpha);
        }

        public IEnumerator Hide()
        {
            yield return CommonIncludes.UniversalTimeLerp(1f, 0f, _fadeTime, SetAlpha);
            // The panel is deactivated only after the fade reaches zero, so the fade-out is seen.
            gameObject.SetActive(false);
        }

        private void SetAlpha(float alpha)
        {
            // Every active Graphic below the panel gets the same alpha, so any alpha the graphics
            // had of their own is lost after a fade.
            foreach (var graphic in GetComponentsInChildren<Graphic>())
            {
                var color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
        }
    }
}
