/*
 * Declares Edge, a serializable pair of integer Start and End values.
 */
namespace game
{
    [System.Serializable]
    public struct Edge
    {
        public int Start;
        public int End;
    }
}
