/*
 * Scares workers that stand inside a circular zone, checked every frame. The zone centre is the
 * border sprite's transform when one is set, and this object otherwise. The border is scaled to
 * the radius and shown only on hover. With IsEnt set, only workers currently working on a tree
 * target can be scared. OnScaredTrigger fires once for each worker that gets scared.
 */
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class ScareZoneSpell : MonoBehaviour
    {
        public float ZoneRadius = 0.5f;
        public bool IsEnt;
        public SpriteRenderer BorderRenderer;
        public UnityEvent OnScaredTrigger;

        private CUnitController _uc;

        private void OnValidate()
        {
            // The border may be unset; scaling is skipped in that case.
            if (BorderRenderer?.sprite == null) return;
            BorderRenderer.transform.localScale = new Vector3
                (2 * ZoneRadius / BorderRenderer.sprite.bounds.size.x, 
                    2 * ZoneRadius / BorderRenderer.sprite.bounds.size.y, 
                    1f);
        }

        private void Awake()
        {
            _uc = CLevelController.Instance.GetUnitController();

            if (BorderRenderer != null)
            {
                // Same scaling as OnValidate: scale = 2 * ZoneRadius / sprite size, so a radius of
                // 0.5 with a 1-unit sprite gives 1.
                BorderRenderer.transform.localScale = new Vector3
                    (2 * ZoneRadius / BorderRenderer.sprite.bounds.size.x, 
                        2 * ZoneRadius / BorderRenderer.sprite.bounds.size.y, 
                        1f);
                BorderRenderer.enabled = false;
                var mouseEvents = GetComponentInParent<IMouseEvents>();
                mouseEvents.OnMouseEnterInteraction.AddListener(() =>
                {
                    BorderRenderer.enabled = true;
                });
                mouseEvents.OnMouseExitInteraction.AddListener(() =>
                {
                    BorderRenderer.enabled = false;
                });
            }
        }

        private void Update()
        {
            // Runs every frame, so whether a worker is scared again on a later frame depends on
            // its CanBeScared.
            _uc.GetWorkersInZone((BorderRenderer != null ? BorderRenderer.transform : transform).position, ZoneRadius, E_PEOPLE_TYPE.E_WORKER).ForEach(worker =>
            {
                if (IsEnt)
                {
                    // This return leaves only the lambda for this worker; the loop goes on to the
                    // next worker.
                    if(   worker.CurrentTarget == null 
                       || worker.CurrentTarget.gameObject.GetComponent<InteractableObject>()?.Tag != "tree" 
                       || worker.StateMachine.CurrentState.GetType() != typeof(WorkingState)) return;
                }
                if (worker is IScare scaredWorker && scaredWorker.CanBeScared)
                {
                    scaredWorker.ScareMe();
                    OnScaredTrigger.Invoke();
                }
            });
        }
    }
}
