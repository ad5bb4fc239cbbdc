/*
 * Trigger that fires on the first defeat of an enemy of the chosen type reported by the level
 * controller. That enemy's character object becomes the dynamic target.
 */
using UnityEngine;

namespace game
{
    public class EnemyDefeatedEventTrigger : GameEventTrigger
    {
        public EnemyType Type;

        public override void Init()
        {
            CLevelController.Instance.OnEnemyDefeated.AddListener(OnEnemyDefeated);
        }

        private void OnEnemyDefeated(IEnemy enemy)
        {
            // Once triggered, later defeats are ignored, and enemies of other types are always
            // ignored.
            if (IsTriggered || enemy.Config.Type != Type)
            {
                return;
            }
            
            AddDynamicObject(enemy.CharacterController.gameObject);
            Trigger();
        }
    }
}
