/*
 * Defines what any enemy exposes to the game: read access to its config, hit points, spawn and
 * patrol data, state machine and controller, plus commands for damage, freezing, combat, spawning,
 * resetting and returning to its spawn point. Its OnWorkerArrived and CancelInteraction signatures
 * match IWorkerTarget's, and DeathProcessor returns an IEnumerator, so it can be run as a Unity
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;

namespace game
{
    public interface IEnemy
    {
        EnemyConfig Config { get; }
        EnemyEvent OnDefeated { get; }
        EnemySpawnPoint SpawnPoint { get; }
        bool IsSummoned { get; set; }
        int PatrolIndex { get; set; }
        Interactable.IMouseEvents MouseEvents { get; }
        float CurrentHp { get; }

        void DealDamage(float damage);
        void GoToMainState();
        List<IWorker> GetVisibleWorkersWithInterface<T>();
        void FightWith(CharacterController characterController);
        void Freeze(float freezeTime);
        void Reset();
        void Spawn(EnemySpawnPoint spawn);
        void MoveBackToSpawnPoint();
        bool CanBeTarget();
        void OnWorkerArrived(IWorker hero);
        void CancelInteraction();

        CharacterStateMachine StateMachine { get; }
        CharacterController CharacterController { get; }
        List<Point> PatrolWaypoints { get; }

        IEnumerator DeathProcessor();
    }
}
