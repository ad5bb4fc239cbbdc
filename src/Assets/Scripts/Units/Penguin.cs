/*
 * Shows a penguin's attack range as a radar sprite that appears only while the mouse is over the
 * penguin. OnValidate scales the sprite to match AttackRadius, both in the editor and again in
 * Init.
 */
using UnityEngine;

namespace game
{
    public class Penguin : CEnemy
    {
        private SpriteRenderer _radarImage;
        public float SearchTimeout = 0.1f;
        public float AttackRadius = 2.5f;
        public float AttackAnimationAttackMark = 0.5f;

        public override void GoToMainState()
        {
            StateMachine.SetState(new PenguinBehaviorState(this));
        }
        /// <summary>
        /// Init starts with the radar hidden, then hooks hover enter and exit to show and hide it.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            OnValidate();
            MouseExit();
            MouseEvents.OnMouseEnterInteraction.AddListener(MouseEnter);
            MouseEvents.OnMouseExitInteraction.AddListener(MouseExit);
        }
        /// <summary>
        /// Also runs from Init, so the scale set at runtime matches AttackRadius even if the value
        /// changed after the last editor validation.
        /// </summary>
        private void OnValidate()
        {
            _radarImage = transform.Find("radar_image").GetComponent<SpriteRenderer>();
            if (_radarImage.sprite == null)
            {
                return;
            }

            // Scales the sprite so its world width equals the attack diameter. For example, a
            // radius of 2.5 and a sprite 1 unit wide give a scale of 5 on that axis.
            _radarImage.transform.localScale = new Vector3(AttackRadius * 2f / _radarImage.sprite.bounds.size.x,
                AttackRadius * 2f / _radarImage.sprite.bounds.size.y, 1);
        }
        private void MouseEnter()
        {
            _radarImage.gameObject.SetActive(true);
        }

        private void MouseExit()
        {
            _radarImage.gameObject.SetActive(false);
        }
    }
}
