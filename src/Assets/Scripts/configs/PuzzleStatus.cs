/*
 * Declares PuzzleStatus with three states, NONE being the default zero value.
 */
namespace game
{
    public enum PuzzleStatus
    {
        NONE,
        HIDDEN,
        FOUND
    }
}
