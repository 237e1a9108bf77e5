using System.Collections.Generic;

namespace MysteryMatch
{
    /// <summary>
    /// The combos of one clear step. Matches that share a piece are merged into one combo; before
    /// removal each match gets its shape detected (which may make a bonus), its pieces are flagged
    /// as scheduled for removal, and the bonuses to place are listed.
    /// </summary>
    public class CombinationsHolder
    {
        protected LevelBoard mBoard;
        protected GamePiece[,] mDetectBoard; // shared work grid for ComboInfo shape detection
        protected bool[,] mTileMarks; // tiles whose piece already belongs to a combo

        protected List<ComboInfo> mCombinations = new List<ComboInfo>();
        protected List<BonusPieceInfo> mBonusList = new List<BonusPieceInfo>();
        protected List<ComboInfo> mOverlapBuffer = new List<ComboInfo>();

        /// <summary>
        /// With collectBoardMatches the holder starts with every match standing on the board now;
        /// without it the holder starts empty and is filled by AddCombination.
        /// </summary>
        public CombinationsHolder(LevelBoard board, bool collectBoardMatches)
        {
            mBoard = board;

            int width = System.Math.Max(0, board.Width);
            int height = System.Math.Max(0, board.Height);
            mDetectBoard = new GamePiece[width, height];
            mTileMarks = new bool[width, height];

            if (collectBoardMatches && board.MatchFinder != null)
            {
                board.MatchFinder.FindAllMatches(this);
            }
        }

        public List<ComboInfo> Combinations
        {
            get { return mCombinations; }
        }

        public int ComboCount
        {
            get { return mCombinations.Count; }
        }

        /// <summary>
        /// Bonuses made by the combos, filled by ApplyCombos.
        /// </summary>
        public List<BonusPieceInfo> BonusList
        {
            get { return mBonusList; }
        }

        /// <summary>
        /// Adds a copy of the pieces (null and repeated pieces are dropped) as a combo and marks
        /// their tiles. A list sharing a piece with stored combos is merged into the first of them,
        /// and that combo is returned. Returns null when no piece is left.
        /// </summary>
        public ComboInfo AddCombination(List<GamePiece> pieces)
        {
            if (pieces == null)
            {
                return null;
            }

            List<GamePiece> items = new List<GamePiece>(pieces.Count);
            foreach (GamePiece piece in pieces)
            {
                if (piece == null || items.Contains(piece))
                {
                    continue;
                }
                items.Add(piece);
            }

            if (items.Count < 1)
            {
                return null;
            }

            mOverlapBuffer.Clear();
            foreach (ComboInfo combo in mCombinations)
            {
                if (SharesPiece(combo.Items, items))
                {
                    mOverlapBuffer.Add(combo);
                }
            }

            ComboInfo result = null;
            if (mOverlapBuffer.Count > 0)
            {
                result = mOverlapBuffer[0];
                result.UnionWith(items);
                for (int index = 1; index < mOverlapBuffer.Count; index++)
                {
                    result.UnionWith(mOverlapBuffer[index].Items);
                    mCombinations.Remove(mOverlapBuffer[index]);
                }
                mOverlapBuffer.Clear();
            }
            else
            {
                result = new ComboInfo(items, mDetectBoard, mBoard);
                mCombinations.Add(result);
            }

            foreach (GamePiece piece in items)
            {
                MarkTile(piece.X, piece.Y);
            }

            return result;
        }

        /// <summary>
        /// True if the tile's piece already belongs to a stored combo.
        /// </summary>
        public bool CheckTileForMark(int x, int y)
        {
            if (!IsWithinMarks(x, y))
            {
                return false;
            }
            return mTileMarks[x, y];
        }

        /// <summary>
        /// Drops every combo, bonus and tile mark, so the holder can be filled again.
        /// </summary>
        public void Clear()
        {
            mCombinations.Clear();
            mBonusList.Clear();
            mOverlapBuffer.Clear();

            for (int ix = 0; ix < mTileMarks.GetLength(0); ix++)
            {
                for (int iy = 0; iy < mTileMarks.GetLength(1); iy++)
                {
                    mTileMarks[ix, iy] = false;
                }
            }
        }

        /// <summary>
        /// Counts the combos whose colour is not in ignoringColors (null ignores nothing).
        /// </summary>
        public int CountCombosIgnoringColors(List<GamePiece.MatchValueType> ignoringColors)
        {
            int result = 0;
            foreach (ComboInfo combo in mCombinations)
            {
                if (IsColorIgnored(combo, ignoringColors))
                {
                    continue;
                }
                result++;
            }
            return result;
        }

        /// <summary>
        /// Counts the combos, outside ignoringColors, whose shape would make a bonus.
        /// </summary>
        public int CountBonusCombos(List<GamePiece.MatchValueType> ignoringColors)
        {
            int result = 0;
            foreach (ComboInfo combo in mCombinations)
            {
                if (IsColorIgnored(combo, ignoringColors))
                {
                    continue;
                }
                if (combo.DetectBonusCombo())
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs shape detection on every match combo: it picks the centre piece, may set a bonus
        /// type and may trim the items to the shape found. Bonus-destroyed combos (bonus powers,
        /// boosters, sweeps) are removed as they are.
        /// </summary>
        public void DetectAndFilterCombos()
        {
            foreach (ComboInfo combo in mCombinations)
            {
                if (combo.IsBonusDestroyed || combo.Count < 1)
                {
                    continue;
                }

                combo.FindGeneralCenterItem();
                combo.DetectAndFilter();
            }
        }

        /// <summary>
        /// The distinct columns, in ascending order, of the pieces to be removed.
        /// </summary>
        public List<int> GetColumns()
        {
            List<int> columns = new List<int>();
            foreach (ComboInfo combo in mCombinations)
            {
                foreach (GamePiece piece in combo.Items)
                {
                    if (piece == null || piece.X < 0 || piece.X >= mBoard.Width)
                    {
                        continue;
                    }
                    if (!columns.Contains(piece.X))
                    {
                        columns.Add(piece.X);
                    }
                }
            }
            columns.Sort();
            return columns;
        }

        /// <summary>
        /// Flags every piece of the combos as scheduled for removal and lists a bonus at the
        /// centre of each combo that made one.
        /// </summary>
        public void ApplyCombos()
        {
            mBonusList.Clear();
            foreach (ComboInfo combo in mCombinations)
            {
                combo.MarkScheduledRemovingPieces();

                if (combo.BonusType == GamePiece.MatchValueType.Unknown || combo.CenterItem == null)
                {
                    continue;
                }
                mBonusList.Add(new BonusPieceInfo(combo.CenterItem.X, combo.CenterItem.Y, combo.BonusType));
            }
        }

        protected static bool IsColorIgnored(ComboInfo combo, List<GamePiece.MatchValueType> ignoringColors)
        {
            return ignoringColors != null && ignoringColors.Contains(combo.ComboColor);
        }

        protected static bool SharesPiece(List<GamePiece> first, List<GamePiece> second)
        {
            foreach (GamePiece piece in second)
            {
                if (first.Contains(piece))
                {
                    return true;
                }
            }
            return false;
        }

        protected bool IsWithinMarks(int x, int y)
        {
            return x >= 0 && x < mTileMarks.GetLength(0) && y >= 0 && y < mTileMarks.GetLength(1);
        }

        protected void MarkTile(int x, int y)
        {
            if (IsWithinMarks(x, y))
            {
                mTileMarks[x, y] = true;
            }
        }
    }
}
