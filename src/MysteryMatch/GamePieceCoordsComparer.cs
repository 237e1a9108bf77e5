using System.Collections.Generic;

namespace MysteryMatch
{
    /// <summary>
    /// Orders pieces by board column (X), then by row (Y). A null piece sorts first.
    /// </summary>
    public class GamePieceCoordsComparer : IComparer<GamePiece>
    {
        public int Compare(GamePiece a, GamePiece b)
        {
            if (ReferenceEquals(a, b))
            {
                return 0;
            }
            if (ReferenceEquals(a, null))
            {
                return -1;
            }
            if (ReferenceEquals(b, null))
            {
                return 1;
            }

            if (a.X != b.X)
            {
                return a.X.CompareTo(b.X);
            }
            return a.Y.CompareTo(b.Y);
        }
    }
}
