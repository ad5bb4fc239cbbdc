/*
 * Defines IPlayerResourcesInterface: the player's ResourceList plus operations to add income,
 * check and pay prices, count a resource by sprite, and apply bonuses.
 */
using UnityEngine;

namespace game
{
    public interface IPlayerResourcesInterface
    {
        ResourceList Resources { get; }

        void AddResources(ResourceList res);
        void AddResources(ResourceList res, Vector3 incomeTextPos);
        bool EnoughResources(ResourceList price);
        bool PayPrice(ResourceList price);
        int GetResourceCount(Sprite sprite);
        ResourceList LackingResources(ResourceList price);
        ResourceList ApplyAllResourceBonuses(ResourceList income);
    }
}
