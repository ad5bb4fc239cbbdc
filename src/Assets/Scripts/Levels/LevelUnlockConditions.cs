/*
 * Declares ILevelUnlockCondition, a single parameterless IsMet check returning a bool;
 * implementers decide the rule.
 */
using UnityEngine;

namespace game
{
    public interface ILevelUnlockCondition
    {
        bool IsMet();
    }
}
