using game;

namespace Interactable
{
    // The carpet's base: a workplace of its own (the carpet flies once it is built), and where the flying carpet brings
    // the bag it carries back.
    public class CarpetWorkplaceController : WorkerController
    {
        // the carpet takes work once its base stands
        private void Start()
        {
            if (Self.CurrentStateData == null)
                RegisterCarpet();
            else
                Self.StatesApi.OnAllStatesFinished.AddListener(RegisterCarpet);
        }

        private void RegisterCarpet()
        {
            Self.GetGameWorkersInterface().RegisterWorker(GetComponentInChildren<CarpetWorker>(true));
        }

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
