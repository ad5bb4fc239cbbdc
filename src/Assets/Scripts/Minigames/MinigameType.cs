/*
 * Declares MINIGAME_TYPE, NONE plus six minigame kinds, with implicit values 0 to 6.
 */
namespace game
{
    public enum MINIGAME_TYPE
    {
        NONE,
        MG_CARDS,
        MG_BATTLESHIPS,
        MG_SHOOTING,
        MG_TOURNAMENT,
        MG_RACE,
        MG_POTIONCRAFT
    }
}
