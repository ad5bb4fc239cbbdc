/*
 * Hands its configured resource list to the level controller when AddResources is called.
 */
using UnityEngine;
namespace game
{
    public class ResourceComponent : MonoBehaviour
    {
        public ResourceList Resources;
        public void AddResources()
        {
            CLevelController.Instance.AddResources(Resources);
        }
    }
}
