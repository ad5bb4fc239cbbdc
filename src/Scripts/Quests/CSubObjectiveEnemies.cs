/*
 * Counts defeated enemies reported by the level controller. Each enemy of the target type or of an
 * additional type lowers the counter, and the sub-objective completes at zero. A non-positive
 * required count logs an error and leaves the listener unattached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class CSubObjectiveEnemies : CSubObjective
    {
        public EnemyType TargetEnemyType;
        public int RequiredKillsCount;
        public List<EnemyType> AdditionalTypes = new List<EnemyType>();

        private CLevelController _levelController;
        private int _currentResourceCount;

        public override int InEditorCounter => RequiredKillsCount;

        public override void Init(CObjective cObjective)
        {
            base.Init(cObjective);
            Counter = RequiredKillsCount;
            if (RequiredKillsCount <= 0)
            {
                Debug.LogError("CSubObjectiveEnemies::Start - SubObjective fields was not set");
                return;
            }

            _levelController = CLevelController.Instance;
            _levelController.OnEnemyDefeated.AddListener(OnEnemyDefeated);
        }

        private void OnEnemyDefeated(IEnemy enemy)
        {
            // The additional list widens the match. For example, target A with additional B counts
            // kills of both A and B.
            if (enemy.Config.Type != TargetEnemyType) {
                if (AdditionalTypes.Count == 0) return;
                if (!AdditionalTypes.Contains(enemy.Config.Type)) return;
            }

            DecreaseCounter();
            if (Counter == 0)
                Complete();
        }
    }
}
