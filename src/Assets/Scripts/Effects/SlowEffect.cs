/*
 * A timed status effect that adds a slow-down percent, 50 by default, to the character's speed
 * debuff and shows slow particles until cleared.
 */
using UnityEngine;

namespace game
{
    public class SlowEffect : StatusEffect
    {
        private float _slowDownPercent;
        
        public SlowEffect(CharacterController characterController, float duration, float slowDownPercent=50.0f) : base(characterController, duration)
        {
            _slowDownPercent = slowDownPercent;
        }

        protected override void ApplyEffect()
        {
            CharacterController.SetEffectByName(CharacterController.ParticleEffects.SLOW, true);
            // Adds to the shared debuff total, so overlapping slows stack, and ClearEffect takes
            // back exactly this effect's share.
            CharacterController.SpeedPercentDebuff += _slowDownPercent;
        }

        public override void ClearEffect()
        {
            base.ClearEffect();
            CharacterController.SetEffectByName(CharacterController.ParticleEffects.SLOW, false);
            CharacterController.SpeedPercentDebuff -= _slowDownPercent;
        }
    }
}
