/*
 * A weapon's hit value is its own Damage scaled by a multiplier shared by every weapon.
 */
using UnityEngine;

namespace game {
    public class FightingWeapon : MonoBehaviour {
        /// <summary>
        /// This static is shared by every FightingWeapon, so changing it rescales all weapons at
        /// once.
        /// </summary>
        public static float DamageModifier { get; set; } = 1f;
        public static int BossDamageModifier { get; set; } = 1;

        public float GetDamage() {
            // For example, Damage 5 with DamageModifier 1.5 gives 7.5.
            return Damage * DamageModifier;
        }

        public float Damage = 5;
        public float AttackCooldown = 1f;
    }
}
