/*
 * Trigger that fires the first time, after Init, that a resource count change leaves the level
 * controller with enough resources to cover ResourceList.
 */
using System.Linq;

namespace game
{
    public class EnoughResourcesEventTrigger : GameEventTrigger
    {
        public ResourceList ResourceList;
        public bool SetDynamicPointerObject;
        
        private CLevelController _levelController;
        
        public override void Init()
        {
            _levelController = CLevelController.Instance;
            // Only change events are watched, so resources that are already enough at Init count
            // only after the next change.
            _levelController.OnResourceCountChange.AddListener(OnResourceCountChange);
        }

        private void OnResourceCountChange()
        {
            if (IsTriggered || !_levelController.EnoughResources(ResourceList))
            {
                return;
            }

            if (SetDynamicPointerObject)
            {
                // Can point at the resource cell of the list's first entry. ResourceList must then
                // be non-empty, because First throws on an empty sequence.
                AddDynamicObject(_levelController.GetResourceCell(ResourceList.First().Key));
            }
            
            Trigger();
        }
    }
}
