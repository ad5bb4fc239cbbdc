/*
 * Teleports every worker within Radius of this object to TeleportationPoint when Activate is
 * called. Each worker gets its own coroutine, which locks it in a wait state and plays a blast
 * effect at both the start and the destination. The worker moves halfway through the source
 * animation and returns to its default state when that animation ends, after which both effects
 * are destroyed.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class TeleportZone : MonoBehaviour
    {
        public float Radius = 1.5f;
        [SerializeField] private Transform TeleportationPoint;
        [SerializeField] private SpriteRenderer _radarImage;
        private CLevelController _levelController;

        private void Awake()
        {
            _radarImage.gameObject.SetActive(false);
        }

        private void OnValidate()
        {
            if (_radarImage.sprite == null)
                return;
        
            _radarImage.transform.localScale = new Vector3(
                (2 * Radius) / _radarImage.sprite.bounds.size.x,
                (2 * Radius) / _radarImage.sprite.bounds.size.y,
                1f);
        }

        public void Activate()
        {
            // Cached here because TeleportWorker reads WorkerTeleportPrefab from it.
            if (_levelController == null)
            {
                _levelController = CLevelController.Instance;
            }
        
            CLevelController.Instance.GetUnitController().GetAllWorkersInZone(transform.position, Radius).ForEach(w =>
            {
                StartCoroutine(TeleportWorker(w));
            });
        }

        private IEnumerator TeleportWorker(IWorker worker)
        {
            // A worker already in the wait state, for example one mid-teleport, is skipped so it
            // is not teleported twice.
            if (worker.StateMachine.CurrentState.GetType() == typeof(WorkerAnimationWaitState))
            {
                yield break;
            }

            worker.StateMachine.SetState(new WorkerAnimationWaitState(worker));

            var spawnPrefab = _levelController.WorkerTeleportPrefab;
            var teleportFrom = Instantiate(spawnPrefab);
            var teleportTo = Instantiate(spawnPrefab);
        
            teleportFrom.transform.position = worker.transform.position;
            teleportTo.transform.position = TeleportationPoint.position;

            var animator = teleportFrom.GetComponent<Animator>();
            animator.Play("blast");
            teleportTo.GetComponent<Animator>().Play("blast");

            // Only the source animator is polled, and the position jumps once its state reaches
            // normalized time 0.5.
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f)
            {
                yield return null;
            }

            worker.CharacterController.SetCurrentPosition(TeleportationPoint.position);

            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }
        
            worker.ToDefaultState();
            Destroy(teleportFrom);
            Destroy(teleportTo);
        }
    }
}
