/*
 * Keeps a sheep penned in its paddock. On entry it counts a caught sheep toward an award, occupies
 * the paddock, snaps the sheep to the paddock's position and starts a per-frame wolf watch on the
 * sheep. When a wolf enters the radar zone, the sheep is switched back to patrolling. Exiting
 * frees the paddock, re-enables interaction and stops the watch.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class SheepPaddockState : BaseState
    {
        /// <summary>
        /// Responsible for paddock state.
        /// Able to release sheep with specific action.
        /// Watching for wolfs in area and let the know
        /// sheep about it, so he would run away.
        /// Every tick checks for wolves
        /// </summary>
        
        private readonly Sheep _sheep;
        private readonly SheepPaddock _sheepPaddock;
        /// <summary>
        /// Held so OnStateExit can stop the coroutine, which runs on the sheep rather than inside
        /// the state machine.
        /// </summary>
        private Coroutine _watchForWolfCoroutine;
        public SheepPaddockState(Sheep sheep, SheepPaddock paddock)
        {
            _sheep = sheep;
            _sheepPaddock = paddock;
        }

        public override void OnStateExit()
        {
            // Undoes the Occupy call made in OnStateEnter.
            _sheepPaddock.Deoccupy();
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = false;
            _sheep.StopCoroutine(_watchForWolfCoroutine);
        }

        public override void OnStateEnter()
        {
            // Progress is added on every entry, so a sheep that is penned again counts again.
            GameController.Instance.GetAwardsController().AddAwardCollectableProgress(AwardCollectableType.CATCH_X_SHEEP, 1);
            
            // Interaction stays enabled only when the sheep may be freed from the paddock.
            if (!_sheep.CanFreePaddock)
            {
                _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = true;
            }
            
            _sheep.StopMoving();
            _sheep.RotateFace();
            _sheepPaddock.Occupy(_sheep);
            // The sheep is snapped to the paddock's spot after Occupy; SetZPos then updates its
            // depth for the new position.
            _sheep.transform.position = _sheepPaddock.SheepPosTransform.position;
            _sheep.SetZPos();

            _watchForWolfCoroutine = _sheep.StartCoroutine(WatchForWolfs());
        }

        private IEnumerator WatchForWolfs()
        {
            var unitController = CLevelController.Instance.GetUnitController();
            // The zone is read once, so radar moves after entry are ignored; a radar 6 units wide
            // gives a radius of 3.
            var zoneCenter = _sheepPaddock.WolfsRadar.transform.position;
            var radius = _sheepPaddock.WolfsRadar.size.x / 2;
            while (true)
            {
                var wolf = unitController.GetEnemiesInAZone(zoneCenter, radius)
                    .Find(e => e.Config.Type == EnemyType.WOLF || e.Config.Type == EnemyType.APOLLO_WOLF);
                if (wolf != null)
                {
                    // Switches to patrol; the resulting OnStateExit stops this loop.
                    _sheep.SetState("SheepMoveBehavior");
                }
                yield return null;
            }
        }
    }
}
