/*
 * Declares ILevelVisibilityCondition, a single parameterless IsMet check returning a bool.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace game
{   
    public interface ILevelVisibilityCondition
    {
        bool IsMet();
    }

}
