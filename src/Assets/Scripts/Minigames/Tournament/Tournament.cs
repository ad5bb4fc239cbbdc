using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace tournament
{
    /// <summary>
    /// NONE is 0, the default. The RIGHT and LEFT groups each list the same three outcomes.
    /// </summary>
    public enum FightResult
    {
        NONE,

        RIGHT_FALL,
        RIGHT_SHILD,
        RIGHT_SPEAR,
        LEFT_FALL,
        LEFT_SHILD,
        LEFT_SPEAR
    }

    /// <summary>
    /// Описание состояний для главного меню выбора целей.
    /// </summary>
    public enum HitMenuState
    {
        NONE,
        TARGETING,
        MISS,
        HIT_SHILD,
        HIT_BODY,
        HIT_HEAD,
        HIT_HEAD_THROUGH_SHILD
    }

    /// <summary>
    /// Описание состояний для кнопки удара мыши.
    /// </summary>
    public enum MouseClick
    {
        /// <summary>
        /// none is last (3), so default(MouseClick) is left, not none.
        /// </summary>
        left,
        right,
        both,
        none
    }
}
