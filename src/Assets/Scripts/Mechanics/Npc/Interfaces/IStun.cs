/*
 * Declares IStun: StunMe takes an optional InteractableObject prefab defaulting to null, and
 * CanBeStunned is read-only.
 */
using UnityEngine;
using Interactable;

namespace game
{
    public interface IStun
    {
        void StunMe(InteractableObject stunPrefab = null);
        bool CanBeStunned {get;}
    }
}
