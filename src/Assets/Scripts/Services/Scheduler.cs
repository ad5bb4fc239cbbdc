using UnityEngine;

namespace game
{
    internal enum BAT_MOVE_TYPE
    {
        MOVE_DOWN=0,
        MOVE_UP
    }
}
