/*
 * Holds a board's width, its height and its turn limit, all set once by the constructor.
 */
using MysteryGeneral;

namespace MysteryMatch
{
    public class LevelSettings
    {
        public int BoardWidth;
        public int BoardHeight;
        public int TurnsLimit;

        public LevelSettings(int w, int h, int turns)
        {
            BoardWidth = w;
            BoardHeight = h;
            TurnsLimit = turns;
        }

    }
}
