/*
 * Declares DIFFICULTY_NAMES, serializable with NORMAL as zero, and READ_PROFILE_RESULT, four
 * profile-reading outcomes.
 */
namespace game
{
    [System.Serializable]
    public enum DIFFICULTY_NAMES
    {
        NORMAL,
        EASY,
        HARD
    }

    public enum READ_PROFILE_RESULT
    {
        READ_SUCCESS,
        FILE_NOT_FOUND,
        HASH_NOT_FOUND,
        HASH_DOES_NOT_MATCH
    }
}
