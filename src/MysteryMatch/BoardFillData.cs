using System.Collections.Generic;

namespace MysteryMatch
{
    /// <summary>
    /// One refill trial: the colours tried for the freshly filled pieces and the board statistics
    /// they gave, so the best trial can be restored later.
    /// </summary>
    public class BoardFillData
    {
        protected GamePiece.MatchValueType[] mValues;
        protected int mCount;

        protected int mSavedMoves;
        protected int mSavedAutoMatches;
        protected int mSavedMatchBonusCount;
        protected int mSavedAutoBonuses;

        public BoardFillData(int capacity)
        {
            mValues = new GamePiece.MatchValueType[capacity > 0 ? capacity : 0];
            mCount = 0;
        }

        /// <summary>
        /// Possible player moves on the tried board.
        /// </summary>
        public int SavedMoves
        {
            get { return mSavedMoves; }
        }

        /// <summary>
        /// Matches standing on the tried board (they would clear on their own).
        /// </summary>
        public int SavedAutoMatches
        {
            get { return mSavedAutoMatches; }
        }

        /// <summary>
        /// Possible player moves that would make a bonus.
        /// </summary>
        public int SavedMatchBonusCount
        {
            get { return mSavedMatchBonusCount; }
        }

        /// <summary>
        /// Standing matches that would make a bonus on their own.
        /// </summary>
        public int SavedAutoBonuses
        {
            get { return mSavedAutoBonuses; }
        }

        /// <summary>
        /// Stores the current value of each piece, in list order, with the trial's statistics.
        /// </summary>
        public void SaveFillToSlot(List<GamePiece> pieces, int moves, int autoMatches, int matchBonusCount, int autoBonuses)
        {
            mCount = pieces != null ? pieces.Count : 0;
            if (mCount > mValues.Length)
            {
                mValues = new GamePiece.MatchValueType[mCount];
            }

            for (int index = 0; index < mCount; index++)
            {
                GamePiece piece = pieces[index];
                mValues[index] = piece != null ? piece.MatchValue : GamePiece.MatchValueType.Unknown;
            }

            mSavedMoves = moves;
            mSavedAutoMatches = autoMatches;
            mSavedMatchBonusCount = matchBonusCount;
            mSavedAutoBonuses = autoBonuses;
        }

        /// <summary>
        /// Gives the pieces back the saved values (value only, no sprite change). The list must be
        /// the one that was saved, in the same order.
        /// </summary>
        public void RestoreFillFromSlot(List<GamePiece> pieces)
        {
            if (pieces == null)
            {
                return;
            }

            int count = System.Math.Min(mCount, pieces.Count);
            for (int index = 0; index < count; index++)
            {
                GamePiece piece = pieces[index];
                if (piece == null)
                {
                    continue;
                }
                piece.SetPieceTypeLight(mValues[index]);
            }
        }
    }
}
