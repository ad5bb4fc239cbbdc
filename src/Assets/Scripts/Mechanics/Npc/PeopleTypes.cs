/*
 * Declares three enumerations: E_PEOPLE_TYPE, used by IWorker.WorkerType and
 * IWorkerTarget.RequiredWorkerType; E_UPGRADE_TYPE for upgrade kinds; and NpcMoveType for loop,
 * ping-pong or idle movement.
 */
namespace game
{
    public enum E_PEOPLE_TYPE
    {
        E_WORKER,
        E_HERO,
        E_TIME,
        E_MERCENARY,
        E_WIFE,
        E_DOG,
        E_UNICORN,
        E_KNIGHT,
        E_CLICK,
        E_TIME_MANUAL,
        E_GREMLIN,
        E_GREMLIN_BIG,
        E_MILITIA,
        E_FLYING_CARPET,
        E_RAVEN,
        E_MAGIC_BOOK,
        E_MAIN
    }

    public enum E_UPGRADE_TYPE
    {
        E_FOOD_UPGRADE,
        E_WOOD_UPGRADE,
        E_GOLD_UPGRADE,
        E_MANA_UPGRADE,
        E_WORKER_UPGRADE,
        E_TOWER_UPGRADE,
        E_BARRACK_UPGRADE,
        E_CARPET_UPGRADE
    }

    public enum NpcMoveType
    {
        LOOP,
        PING_PONG,
        IDLE
    }
}
