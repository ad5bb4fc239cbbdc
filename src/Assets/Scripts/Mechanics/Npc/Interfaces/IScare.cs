/*
 * Declares IScare: ScareMe returns a bool, CanBeScared is read-only, and WasScaredRecently is
 * settable by callers.
 */
using UnityEngine;

namespace game
{
    public interface IScare
    {
        bool ScareMe();
        bool CanBeScared {get;}
        bool WasScaredRecently {get;set;}
    }
}
