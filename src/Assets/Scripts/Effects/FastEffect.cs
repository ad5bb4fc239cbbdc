/*
 * A timed status effect that raises the character's speed buff by a set percent and shows the fast
 * particle effect while it lasts.
 */
namespace game
{
    public class FastEffect : StatusEffect
    {
        private float _speedUpPercent;
        
        public FastEffect(CharacterController characterController, float duration, float speedUpPercent) : base(characterController, duration)
        {
            _speedUpPercent = speedUpPercent;
        }

        protected override void ApplyEffect()
        {
            CharacterController.SetEffectByName(CharacterController.ParticleEffects.FAST, true);
            // Adds to the shared total instead of replacing it, so overlapping speed-ups stack: 20
            // and 30 give 50, and clearing one leaves 30.
            CharacterController.SpeedPercentBuff += _speedUpPercent;
        }

        public override void ClearEffect()
        {
            // Stops the timing coroutine before undoing the buff.
            base.ClearEffect();
            CharacterController.SpeedPercentBuff -= _speedUpPercent;
            CharacterController.SetEffectByName(CharacterController.ParticleEffects.FAST, false);
        }
    }
}
