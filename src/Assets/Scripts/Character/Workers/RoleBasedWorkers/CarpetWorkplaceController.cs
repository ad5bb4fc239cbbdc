using game;

namespace Interactable
{
    // The carpet's base: a workplace of its own, and where the flying carpet brings the bag it carries back.
    public class CarpetWorkplaceController : WorkerController
    {
        public void OnCarpetArrived()
        {
            var carpet = GetComponentInChildren<CarpetWorker>(true);
            if (carpet.Bag != null)
            {
                Self.GetPlayerResourcesInterface().AddResources(carpet.Bag, carpet.transform.position);
                carpet.Bag = null;
            }
            carpet.ToDefaultState();
        }
    }
}
