/*
 * Worker state for melee fighting. On entry the worker stops, faces the enemy, plays the attack
 * animation and engages the enemy. Tick hits the enemy once per weapon cooldown. Defeating the
 * enemy returns the worker to its default state. On exit the worker drops the enemy as a target
 * and sends a surviving enemy back to its main state.
 */
using System.Collections;

namespace game
{
    public class FightingState : BaseState
    {
        private readonly IWorker _worker;
        private readonly IEnemy _enemy;
        private readonly FightingWeapon _weapon;

        private float _timePassed;

        public FightingState(IWorker worker, IEnemy enemy)
        {
            _worker = worker;
            _enemy = enemy;
            // Read from the character's object; OnStateEnter handles a missing weapon.
            _weapon = worker.CharacterController.GetComponent<FightingWeapon>();
        }

        public override IEnumerator Tick()
        {
            while (true) {
                _timePassed += UnityEngine.Time.deltaTime;
                // The first hit lands after one full cooldown. With a cooldown of 1.0, hits land
                // at about 1 s and 2 s. Resetting to 0 discards any leftover fraction of the
                // frame.
                if (_timePassed >= _weapon.AttackCooldown)
                {
                    _enemy.DealDamage(_weapon.GetDamage());
                    _timePassed = 0.0f;
                }
                yield return null;
            }
        }
        
        public override void OnStateEnter()
        {
            if (_weapon == null)
            {
                // Without a weapon the worker logs the problem and leaves the fight at once.
                UnityEngine.Debug.LogError($"{_worker.WorkerType}: Missing weapon component");
                _worker.ToDefaultState();
                return;
            }
            _enemy.OnDefeated.AddListener(OnEnemyDefeated);
            _worker.CharacterController.StopMoving();
            _worker.CharacterController.SetDirection(_enemy.CharacterController.transform.position);
            _worker.CharacterController.PlayAnimation("attack");
            _enemy.FightWith(_worker.CharacterController);
        }

        public override void OnStateExit()
        {
            _enemy.OnDefeated.RemoveListener(OnEnemyDefeated);
            _worker.CharacterController.StopMoving();
            _worker.RemoveTarget((IWorkerTarget)_enemy);
            // An enemy that still has health is released back to its main behaviour.
            if (_enemy.CurrentHp > 0)
            {
                _enemy.GoToMainState();
            }
        }
        
        /// <summary>
        /// Hero workers that defeat a skeleton also add progress to the matching award.
        /// </summary>
        private void OnEnemyDefeated(IEnemy arg0)
        {
            _worker.ToDefaultState();
            if (_worker.WorkerType == E_PEOPLE_TYPE.E_HERO &&
                _enemy.Config.Type == EnemyType.SKELETON)
            {
                GameController.Instance.GetAwardsController().AddAwardCollectableProgress(
                    AwardCollectableType.KILL_X_SKELETONS_HERO);
            }
        }
    }
}
