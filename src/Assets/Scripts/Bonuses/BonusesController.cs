/*
 * Applies the player's active bonuses, as the profile reports them, to a level. ApplyBonuses
 * rewrites the level's objects in place: the work time and prices of the states of objects with a
 * given tag, and the attack radius of tents and towers. Each call multiplies again, so the changes
 * compound if it runs twice. The getters return a per cent or a number of seconds, or 0 when the
 * bonus is not active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    // The bonuses the player has picked, at work in a level: at its start they change the level's objects, and the
    // characters, the sandwatch and the succubus ask for theirs.
    public class BonusesController : MonoBehaviour
    {
        // a bonus on the states of the level's objects with a tag (all states if no name is given)
        [Serializable]
        public class ObjectBonus
        {
            public BonusTypes Type;
            public string ObjectTag;
            public string StateName;
            /// <summary>
            /// Signed per cent changes: -25 scales a value by 0.75, 50 by 1.5.
            /// </summary>
            public float WorkTimePercent;
            public float PricePercent;
        }

        /// <summary>
        /// Entries whose bonus is not active are skipped.
        /// </summary>
        public List<ObjectBonus> ObjectBonuses = new List<ObjectBonus>();
        public float SpeedPercent = 20f;
        public float RadiusPercent = 20f;
        public float TimeFreezeBonus = 5f;
        public float SuccubusAnimationPause = 2f;

        /// <summary>
        /// Both gremlin sizes share one bonus.
        /// </summary>
        private static readonly Dictionary<E_PEOPLE_TYPE, BonusTypes> WorkerSpeedUps = new Dictionary<E_PEOPLE_TYPE, BonusTypes>
        {
            {E_PEOPLE_TYPE.E_WORKER, BonusTypes.WORKER_SPEED_UP},
            {E_PEOPLE_TYPE.E_HERO, BonusTypes.HERO_SPEED_UP},
            {E_PEOPLE_TYPE.E_WIFE, BonusTypes.WIFE_SPEED_UP},
            {E_PEOPLE_TYPE.E_DOG, BonusTypes.DOG_SPEED_UP},
            {E_PEOPLE_TYPE.E_GREMLIN, BonusTypes.GREMLIN_SPEED_UP},
            {E_PEOPLE_TYPE.E_GREMLIN_BIG, BonusTypes.GREMLIN_SPEED_UP},
            {E_PEOPLE_TYPE.E_RAVEN, BonusTypes.RAVEN_SPEED_UP}
        };

        /// <summary>
        /// Several enemy kinds share one bonus.
        /// </summary>
        private static readonly Dictionary<EnemyType, BonusTypes> EnemySpeedDowns = new Dictionary<EnemyType, BonusTypes>
        {
            {EnemyType.SKELETON, BonusTypes.SKELETON_WOLF_SPEED_DOWN},
            {EnemyType.WOLF, BonusTypes.SKELETON_WOLF_SPEED_DOWN},
            {EnemyType.APOLLO_WOLF, BonusTypes.SKELETON_WOLF_SPEED_DOWN},
            {EnemyType.SUCCUBUS, BonusTypes.SUCCUBUS_KNIGHT_SPEED_DOWN},
            {EnemyType.KNIGHT, BonusTypes.SUCCUBUS_KNIGHT_SPEED_DOWN},
            {EnemyType.SPIRIT, BonusTypes.SPIRIT_SPEED_DOWN},
            {EnemyType.SCORPION, BonusTypes.SCORPION_SPEED_DOWN},
            {EnemyType.EVIL_SCROLL, BonusTypes.SCROLL_SPEED_DOWN}
        };

        /// <summary>
        /// The profile is asked on every call, so results follow its current bonuses.
        /// </summary>
        private static bool IsActive(BonusTypes type) => GameController.Instance.Profile.IsBonusActive(type);

        public void ApplyBonuses()
        {
            foreach (var bonus in ObjectBonuses.Where(b => IsActive(b.Type)))
            {
                // Every state of every object with the tag is taken when StateName is empty or
                // null.
                var states = CLevelController.Instance.QueryInteractableObjectsByTag(bonus.ObjectTag)
                    .SelectMany(o => o.StatesApi.GetStates)
                    .Where(s => string.IsNullOrEmpty(bonus.StateName) || s.StateName == bonus.StateName);
                foreach (var state in states)
                {
                    // Example: work time 10 with -20 per cent becomes 8.
                    state.WorkTime *= 1f + bonus.WorkTimePercent / 100f;
                    var price = state.Price.Resources;
                    // The keys are copied first so that the dictionary is not written while its
                    // keys are being enumerated. Example: a price of 7 with +50 per cent is 10.5,
                    // which RoundToInt turns into 10, since a half rounds to the even number.
                    foreach (var sprite in price.Keys.ToList())
                        price[sprite] = Mathf.RoundToInt(price[sprite] * (1f + bonus.PricePercent / 100f));
                }
            }

            // Both kinds of building use the same RadiusPercent: a radius of 4 with 20 per cent
            // becomes 4.8.
            if (IsActive(BonusTypes.TENT_RADIUS_UP))
                foreach (var tent in FindObjectsOfType<MilitaryTent>())
                    tent.UpdateAttackRadius(tent.AttackRadius * (1f + RadiusPercent / 100f));
            if (IsActive(BonusTypes.TOWER_RADIUS_UP))
                foreach (var tower in FindObjectsOfType<TowerWeapon>())
                    tower.SetAttackRadius(tower.AttackRadius * (1f + RadiusPercent / 100f));
        }

        // per cent of speed: workers of a type with its bonus go faster, enemies of a kind with its bonus slower
        public float GetCharacterSpeedBonus(CharacterController character)
        {
            // The worker check comes first; a character with no mapped type or an inactive bonus
            // falls through to the enemy check, and then to 0.
            var worker = character.GetComponent<IWorker>();
            if (worker != null && WorkerSpeedUps.TryGetValue(worker.WorkerType, out var speedUp) && IsActive(speedUp))
                return SpeedPercent;
            var enemy = character.GetComponent<CEnemy>();
            if (enemy != null && EnemySpeedDowns.TryGetValue(enemy.Config.Type, out var speedDown) && IsActive(speedDown))
                return -SpeedPercent;
            return 0f;
        }

        public float GetTimeFreezeBonus()
        {
            return IsActive(BonusTypes.FREEZE_TIME_UP) ? TimeFreezeBonus : 0f;
        }

        public float GetSuccubusAnimationPause()
        {
            return IsActive(BonusTypes.SUCCUBUS_CHARM_SPEED_DOWN) ? SuccubusAnimationPause : 0f;
        }
    }
}
