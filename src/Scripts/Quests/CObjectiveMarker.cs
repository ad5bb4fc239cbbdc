/*
 * Shows one of two sprites depending on whether an objective can be completed. The renderer is
 * fetched in Awake, so SetState needs Awake to have run.
 */
using UnityEngine;

namespace game
{
    public class CObjectiveMarker : MonoBehaviour
    {
        public Sprite CanCompleteState;
        public Sprite CanNotCompleteState;
        private SpriteRenderer _spriteRenderer;

        public void SetState(bool canComplete)
        {
            _spriteRenderer.sprite = canComplete ? CanCompleteState : CanNotCompleteState;
        }

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }
}
