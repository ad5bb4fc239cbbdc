/*
 * A timed status effect that only switches the shield particle effect on when applied and off when
 * cleared.
 */
namespace game
{
    public class ShieldEffect : StatusEffect
    {
        public ShieldEffect(CharacterController characterController, float duration) : base(characterController, duration)
        {
        }

        protected override void ApplyEffect()
        {
            ToggleShieldBuff(true);
        }

        public override void ClearEffect()
        {
            // The timing coroutine stops before the visual is turned off.
            base.ClearEffect();
            ToggleShieldBuff(false);
        }

        private void ToggleShieldBuff(bool isOn)
        {
            CharacterController.SetEffectByName(CharacterController.ParticleEffects.SHIELD, isOn);
        }
    }
}
