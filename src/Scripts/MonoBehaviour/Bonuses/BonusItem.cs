using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class BonusItem : MonoBehaviour
    {
        public BonusTypes Type;
        public int BonusGroup; // What chest is it for?
        public string DescriptionKey; // Translation for the Description label

        public Sprite InterfaceIcon; // What this bonus looks like (for Bonus Select panel)
        public Image GlowImage; // Glow shown while the pointer is over the item

        private void Awake()
        {
            foreach (var image in GetComponentsInChildren<Image>(true))
            {
                // Only pixels with alpha of at least 0.1 catch the pointer, so transparent areas
                // don't. Unity requires readable textures for this.
                image.alphaHitTestMinimumThreshold = 0.1f;
            }

            // Items for bonuses the profile hasn't activated start hidden; BonusScene shows one
            // when it is activated.
            if (!GameController.Instance.Profile.IsBonusActive(Type))
            {
                gameObject.SetActive(false);
            }
        }

        // Glow on mouse over
        public void OnPointerEnter()
        {
            GlowImage.enabled = true;
            // Needs a child named "hint_pos" and a BonusScene on a parent.
            var pos = transform.Find("hint_pos").position;
            GetComponentInParent<BonusScene>().ShowHint(this, pos);
        }

        public void OnPointerExit()
        {
            GlowImage.enabled = false;
            GetComponentInParent<BonusScene>().HideHint();
        }
    }
}
