/*
 * Tracks how much of one resource, identified by its sprite, the level holds. On every resource
 * change the counter becomes the amount still missing, and the sub-objective completes once the
 * target is reached. With AllowUndoComplete, holding less than the target undoes completion.
 */
using UnityEngine;

namespace game
{
    public class CSubObjectiveResource : CSubObjective
    {
        public Sprite ResourceSprite;
        public int ResourceCount;
        public bool AllowUndoComplete;

        private CLevelController _levelController;
        private int _currentResourceCount;

        public override int InEditorCounter => ResourceCount;

        public override void Init(CObjective cObjective)
        {
            base.Init(cObjective);
            Counter = ResourceCount;
            if (!ResourceSprite || ResourceCount <= 0)
            {
                Debug.LogError("CSubObjectiveResource::Start - SubObjective fields was not set");
                return;
            }

            _levelController = CLevelController.Instance;
            _levelController.OnResourceCountChange.AddListener(OnResourceCountChange);
        }

        private void OnResourceCountChange()
        {
            _currentResourceCount = _levelController.GetResourceCount(ResourceSprite);
            // The counter goes negative when stock exceeds the target. For example, a target of 5
            // with 7 held gives -2.
            Counter = ResourceCount - _currentResourceCount;
            Objective.OnSubObjectiveCounterChange();
            if (_currentResourceCount >= ResourceCount)
            {
                Complete();
            }
            else if (AllowUndoComplete)
            {
                UndoComplete();
            }
        }
    }
}
