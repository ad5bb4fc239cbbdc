/*
 * A timed status effect that makes a worker translucent. It shows the invisibility particles and
 * sets the alpha of three material colours to 0.25, then back to 1 when cleared.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class InvisibilityEffect : StatusEffect
    {
        public InvisibilityEffect(CharacterController characterController, float duration) : base(characterController, duration)
        {
        }

        protected override void ApplyEffect()
        {
            ToggleInvisibility(true);
        }

        public override void ClearEffect()
        {
            base.ClearEffect();
            ToggleInvisibility(false);
        }

        private void ToggleInvisibility(bool isOn)
        {
            CharacterController.SetEffectByName(CharacterController.ParticleEffects.INVISIBLE,isOn);
            // Expects a child at image/worker that holds the SkinnedMeshRenderer.
            var mesh = CharacterController.transform.Find("image/worker")
                .GetComponent<SkinnedMeshRenderer>();
            // Every colour property in this list is read, given the new alpha, and written back,
            // so the RGB values are kept.
            List<string> colors = new List<string>
            {
                "_Color",
                "_TintColor",
                "_OutlineColor"
            };
            foreach (var color in colors)
            {
                var c = mesh.material.GetColor(color);
                c.a = isOn ? 0.25f : 1;
                mesh.material.SetColor(color, c);
            }
        }
    }
}
