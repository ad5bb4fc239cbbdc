/*
 * Holds two instant spells. One puts every scarable worker into a frozen stone state; the other
 * deals 1000 damage to each active enemy and skips null entries.
 */
using UnityEngine;
namespace game
{
    public class FreezeWorkersSpell : MonoBehaviour
    {
        public void Activate() => CLevelController.Instance
                .GetUnitController()
                .GetWorkersByInterface<IScare>()
                .FindAll(w => w.CanBeScared)
                .ForEach(w => ((IWorker)w).StateMachine.SetState(new WorkerStonedState((IWorker)w, WorkerStonedState.StonedPrefabType.FROZEN)));
    }
    public class KillAllSpell : MonoBehaviour
    {
        public void Activate()
        {
            foreach (var enemy in CLevelController.Instance.GetUnitController().GetActiveEnemies())
            {
                enemy?.DealDamage(1000);
            }
        }
    }
}
