/*
 * Wraps a waypoint as a place where resources are delivered: it adds them to the level at that
 * point's position and announces drops through an event.
 */
using UnityEngine.Events;
using UnityEngine;
namespace game
{
    /// <summary>
    /// Concrete subclass so a ResourceList-carrying event can be declared as a typed member.
    /// </summary>
    public class ResourcesDroppedEvent : UnityEvent<ResourceList> { }
    public class ResourcesDropPoint
    {
        public ResourcesDroppedEvent OnResourcesDropped { get; } = new ResourcesDroppedEvent();
        public Point Point;
        public bool AddResourcesOnDrop = true;

        public ResourcesDropPoint(Point p)
        {
            Point = p;
        }

        public void AddResources(ResourceList resList)
        {
            CLevelController.Instance.AddResources(resList, Point.Position);
        }

        public void DropResources(ResourceList resList)
        {
            // Listeners and the level controller receive a new list built from resList instead of
            // the caller's instance; with AddResourcesOnDrop off, only the event fires.
            ResourceList droppedRes = new ResourceList(resList);
            if (AddResourcesOnDrop) CLevelController.Instance.AddResources(droppedRes, Point.Position);
            OnResourcesDropped.Invoke(droppedRes);
        }
    }
}
