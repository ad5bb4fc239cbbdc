/*
 * Trigger that fires on the first enemy spawned at the given spawn point and records that enemy's
 * character object as the dynamic target. Later spawns are ignored.
 */
using UnityEngine;

namespace game
{
    public class EnemySpawnEventTrigger : GameEventTrigger
    {
        public EnemySpawnPoint SpawnPoint;
        
        public override void Init()
        {
            SpawnPoint.OnEnemySpawned.AddListener(OnEnemySpawned);
        }

        private void OnEnemySpawned(IEnemy enemy)
        {
            if (IsTriggered)
            {
                return;
            }
            
            AddDynamicObject(enemy.CharacterController.gameObject);
            Trigger();
        }
    }
}
