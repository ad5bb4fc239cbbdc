namespace game
{
    /// <summary>
    /// Two mutable values. GetSyncPair returns one.
    /// </summary>
    public class Pair<T, U>
    {
        public T First;
        public U Second;

        public Pair(T first, U second)
        {
            First = first;
            Second = second;
        }
    }
}
