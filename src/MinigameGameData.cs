/*
 * Carries one finished minigame's results to MinigameResult.Show; Win defaults to true.
 */
using game;

namespace CardGame
{
    public class MinigameGameData
    {
        public int Score;
        public float LevelTime;
        public int Medal;
        public int Counter1;
        public int Counter2;
        public MINIGAME_TYPE Type;
        public bool Win = true;
    }
}
