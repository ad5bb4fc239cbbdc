/*
 * Sets the static damage multipliers that all weapons share while the spell is active, and puts
 * them back to 1 on deactivation or when this component is disabled.
 */
using UnityEngine;
namespace game
{
    public class AttackUpSpell : MonoBehaviour
    {
        public float DamageModifier;
        public int BossDamageModifier; 
        
        private Coroutine _attackSpellCoroutine;

        public void Activate()
        {
            FightingWeapon.DamageModifier = DamageModifier;
            FightingWeapon.BossDamageModifier = BossDamageModifier;
        }

        public void Deactivate()
        {
            // 1 is the neutral multiplier; these values are static, so they affect every weapon at
            // once.
            FightingWeapon.DamageModifier = 1;
            FightingWeapon.BossDamageModifier = 1;
        }

        private void OnDisable()
        {
            Deactivate();
        }
    }
}
