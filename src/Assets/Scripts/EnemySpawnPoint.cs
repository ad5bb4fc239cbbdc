/*
 * Declares EnemyType, seventeen enemy kinds with implicit values 0 to 16, so inserting or
 * reordering members shifts every later value.
 */
namespace game
{
    public enum EnemyType
    {
        SHROOM,
        WOLF,
        APOLLO_WOLF,
        SKELETON,
        GOBLIN,
        SPIRIT,
        SUCCUBUS,
        GOBLIN_THIEF,
        BOAR,
        SCORPION,
        MUMMY,
        EVIL_SCROLL,
        FIRE_SPIRIT,
        BEAR,
        KNIGHT,
        PENGUIN,
        WEREWOLF
    }
}
