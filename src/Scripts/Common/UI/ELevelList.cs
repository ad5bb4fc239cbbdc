namespace game
{
    public enum ELevelList
    {
        // the last level of the standard edition; the collector's edition goes on from 46
        LEVEL_E_STANDARD = 45
    }
}
