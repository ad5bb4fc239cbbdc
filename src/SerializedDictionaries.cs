using System;

namespace game
{
    /// <summary>
    /// A closed, non-generic type lets Unity serialize this interactable-to-lamp-colour map.
    /// </summary>
    [Serializable]
    public class PillarsQuestDict : UnitySerializedDictionary<Interactable.InteractableObject, LampsQuest.LampColors>
    {
    }
}
