/*
 * Finds runs of equal MatchValue on a LevelBoard by walking outward from a tile in each of four
 * directions. FindMatchesAt joins the horizontal and vertical runs through one tile.
 * FindAllMatches feeds every tile's result into a CombinationsHolder. CountAvailableMoves tries
 * each adjacent swap by exchanging colors, checking and restoring them. Other routines reshuffle
 * pieces and recolor pieces to break matches. The default overloads share three buffer lists, so a
 * returned list is overwritten by the next search and must be used or copied first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Collections;
using System.Linq;

using ToolBox;
using Utils;

namespace MysteryMatch
{
    public class MatchFinder
    {
        /// <summary>
        /// FindMatches clamps each component to -1..1, so each loop step moves exactly one tile.
        /// </summary>
        protected static Vector2 DIR_UP = new Vector2(0, 1);
        protected static Vector2 DIR_DOWN = new Vector2(0, -1);
        protected static Vector2 DIR_RIGHT = new Vector2(1, 0);
        protected static Vector2 DIR_LEFT = new Vector2(-1, 0);

        protected LevelBoard mBoard;
        /// <summary>
        /// Scratch grid handed to each ComboInfo built during swap checks, sized to the board's
        /// width and height.
        /// </summary>
        protected GamePiece[,] mDetectBoard;
        /// <summary>
        /// Only used here to supply BoardWidth and BoardHeight through its dimensions.
        /// </summary>
        protected BoardTile[,] mTiles = new BoardTile[0, 0];

        //  match reusable buffers
        protected List<ColorCountInfo> mColorsBuffer = new List<ColorCountInfo>();
        /// <summary>
        /// FindMatchesAt writes its result into mBufferA and uses mBufferB and mBufferC as scratch.
        /// </summary>
        protected List<GamePiece> mBufferA = new List<GamePiece>();
        protected List<GamePiece> mBufferB = new List<GamePiece>();
        protected List<GamePiece> mBufferC = new List<GamePiece>();

        /// <summary>
        /// mColorsBuffer gets one entry per basic color, in index order, for CountAvailableMoves to
        /// fill.
        /// </summary>
        public MatchFinder(LevelBoard board, BoardTile[,] tiles)
        {
            mBoard = board;
            mTiles = tiles;

            mColorsBuffer.Clear();
            for (int i = 0; i < BoardStats.BASIC_COLORS_COUNT; ++i)
            {
                mColorsBuffer.Add(new ColorCountInfo((GamePiece.MatchValueType)i));
            }

            mDetectBoard = new GamePiece[mBoard.Width, mBoard.Height];
        }

        public int BoardHeight { get => mTiles.GetLength(1); }
        public int BoardWidth { get => mTiles.GetLength(0); }

        /// <summary>
        /// The run starts with the start piece and adds each next piece of the same MatchValue
        /// until a gap, a different value or the board edge. For example, start x=2 going right,
        /// with x=3 and 4 equal and x=5 different, gives [2,3,4]. The method returns null when the
        /// start is off-board, empty or a bonus piece. In those cases the passed list is still left
        /// cleared.
        /// </summary>
        protected List<GamePiece> FindMatches(List<GamePiece> matches, int startX, int startY, Vector2 searchDirection, int minLength = 3)
        {
            matches.Clear();
            GamePiece startPiece = null;
            if (mBoard.IsWithinBounds(startX, startY))
            {
                startPiece = mBoard.GetTileAt(startX, startY).CurPiece;
            }

            if (startPiece != null && startPiece.IsBonusPiece())
                return null;

            if (startPiece != null)
            {
                matches.Add(startPiece);
            }
            else
            {
                return null;
            }

            int nextX;
            int nextY;
            int maxValue = (BoardWidth > BoardHeight) ? BoardWidth : BoardHeight;
            // A run can reach the full length of the board's longer side.
            for (int i = 1; i < maxValue; i++)
            {
                nextX = startX + (int)Mathf.Clamp(searchDirection.x, -1, 1) * i;
                nextY = startY + (int)Mathf.Clamp(searchDirection.y, -1, 1) * i;

                if (!mBoard.IsWithinBounds(nextX, nextY))
                {
                    break;
                }

                GamePiece nextPiece = mBoard.GetTileAt(nextX, nextY).CurPiece;
                if (nextPiece == null)
                {
                    break;
                }


                // The Contains check keeps a piece from being added twice.
                if (nextPiece.MatchValue == startPiece.MatchValue && !matches.Contains(nextPiece))
                {
                    matches.Add(nextPiece);
                }
                else
                {
                    break;
                }
            }

            // Short runs come back as an empty list, not null, so callers can test Count.
            if (matches.Count < minLength)
            {
                matches.Clear();
            }

            return matches;
        }

        /// <summary>
        /// Each half is searched with minLength 2, so a half holding only the start piece is
        /// dropped. The halves are then joined into upwardMatches. For example, one equal piece
        /// above and one below gives two 2-piece halves; with the shared start counted once they
        /// make 3, which passes minLength 3.
        /// </summary>
        protected List<GamePiece> FindVerticalMatches(List<GamePiece> upwardMatches, List<GamePiece> downwardMatches, int startX, int startY, int minLength = 3)
        {
            FindMatches(upwardMatches, startX, startY, DIR_UP, 2);
            FindMatches(downwardMatches, startX, startY, DIR_DOWN, 2);
            CommonUtils.FastUnion(upwardMatches, downwardMatches);
            if (upwardMatches.Count < minLength)
            {
                upwardMatches.Clear();
            }
            return upwardMatches;
        }

        /// <summary>
        /// Mirrors FindVerticalMatches along the x axis, leaving the result in rightMatches.
        /// </summary>
        protected List<GamePiece> FindHorizontalMatches(List<GamePiece> rightMatches, List<GamePiece> leftMatches, int startX, int startY, int minLength = 3)
        {
            FindMatches(rightMatches, startX, startY, DIR_RIGHT, 2);
            FindMatches(leftMatches, startX, startY, DIR_LEFT, 2);
            CommonUtils.FastUnion(rightMatches, leftMatches);

            if (rightMatches.Count < minLength)
            {
                rightMatches.Clear();
            }

            return rightMatches;
        }

        public List<GamePiece> FindMatchesAt(int x, int y, int minLength = 3)
        {
            return FindMatchesAt(mBufferA, mBufferB, mBufferC, x, y, minLength);
        }

        /// <summary>
        /// The order is required: bufB is scratch for the horizontal search before it holds the
        /// vertical result. Each axis must reach minLength on its own. A horizontal pair plus a
        /// vertical pair through the same tile gives nothing, while a 3-run on each axis gives an L
        /// or T shape. The joined shape ends up in bufA.
        /// </summary>
        public List<GamePiece> FindMatchesAt(List<GamePiece> bufA, List<GamePiece> bufB, List<GamePiece> bufC, int x, int y, int minLength = 3)
        {
            FindHorizontalMatches(bufA, bufB, x, y, minLength);
            FindVerticalMatches(bufB, bufC, x, y, minLength);
            CommonUtils.FastUnion(bufA, bufB);
            return bufA;
        }

        /// <summary>
        /// Tiles for which holder.CheckTileForMark is true are skipped. Every non-empty result is
        /// passed as mBufferA itself, which the next tile's search clears.
        /// </summary>
        public void FindAllMatches(CombinationsHolder holder)
        {
            for (int i = 0; i < BoardWidth; ++i)
            {
                for (int j = 0; j < BoardHeight; ++j)
                {
                    if (holder.CheckTileForMark(i, j))
                        continue;

                    var match = FindMatchesAt(mBufferA, mBufferB, mBufferC, i, j);
                    if (match.Count > 0)
                    {
                        holder.AddCombination(match);
                    }
                }
            }
        }

        /// <summary>
        /// Only MatchValues are exchanged, through SetPieceTypeLight; the pieces stay on their
        /// tiles. colorB comes from the match at gp1's tile, which then shows gp2's old color, and
        /// colorA comes from gp2's tile.
        /// </summary>
        protected bool SwapAndCheckImmediate(GamePiece gp1, GamePiece gp2, out int colorA, out int colorB, out bool hasBonus)
        {
            colorA = 7;
            colorB = 7;
            hasBonus = false;

            // A missing piece on either side, such as an empty tile, means no swap.
            if (gp1 == null || gp2 == null)
                return false;

            BoardTile tile1 = gp1.Tile;
            BoardTile tile2 = gp2.Tile;
            // Blocked tiles never take part in a swap.
            if (tile1.IsBlocked || tile2.IsBlocked)
                return false;

            GamePiece.MatchValueType tmp = gp1.MatchValue;
            gp1.SetPieceTypeLight(gp2.MatchValue);
            gp2.SetPieceTypeLight(tmp);

            var combo1 = FindMatchesAt(mBufferA, mBufferB, mBufferC, tile1.X, tile1.Y);
            bool hasMatch = combo1.Count > 0;
            if (combo1.Count > 0)
            {
                colorB = (int)combo1[0].MatchValue;

                // ComboInfo must be built here, before the next FindMatchesAt call overwrites
                // mBufferA, which combo1 refers to.
                ComboInfo info1 = new ComboInfo(combo1, mDetectBoard, mBoard);
                hasBonus = info1.DetectBonusCombo();
            }

            var combo2 = FindMatchesAt(mBufferA, mBufferB, mBufferC, tile2.X, tile2.Y);
            hasMatch |= combo2.Count > 0;
            if (combo2.Count > 0)
            {
                colorA = (int)combo2[0].MatchValue;

                ComboInfo info2 = new ComboInfo(combo2, mDetectBoard, mBoard);
                hasBonus |= info2.DetectBonusCombo();
            }

            //  revert swap
            tmp = gp1.MatchValue;
            // Restoring the colors before returning leaves the board exactly as found, even when
            // both sides matched.
            gp1.SetPieceTypeLight(gp2.MatchValue);
            gp2.SetPieceTypeLight(tmp);

            return hasMatch;
        }

        //  computes how many color moves (swaps) are possible on a board
        public int CountAvailableMoves(List<ColorCountInfo> colorCounts, out int matchBonusCount)
        {
            // Each tile tries its right neighbour and its upper neighbour, so every adjacent pair
            // is tested once. A swap that matches on both sides counts as one move but adds to two
            // color counts. matchBonusCount counts the swaps whose result includes a bonus combo.
            int moves = 0;
            matchBonusCount = 0;

            //  reset values
            for (int i = 0; i < colorCounts.Count; ++i)
            {
                // PieceColor is reassigned by position because the Sort at the end reorders the
                // list. Without this reset, colorCounts[colorA] would point at the wrong color on
                // the next call.
                colorCounts[i].PieceColor = (GamePiece.MatchValueType)i;
                colorCounts[i].Count = 0;
            }

            bool hasBonus = false;
            int colorA = 7;
            int colorB = colorA;

            for (int x = 0; x < BoardWidth; ++x)
            {
                for (int y = 0; y < BoardHeight; ++y)
                {
                    if (SwapAndCheckImmediate(mBoard.GetPieceAt(x, y), mBoard.GetPieceAt(x + 1, y), out colorA, out colorB, out hasBonus))
                    {
                        ++moves;
                        // A color index outside the list is not counted.
                        if (colorA >= 0 && colorA < colorCounts.Count)
                            ++colorCounts[colorA].Count;
                        if (colorB >= 0 && colorB < colorCounts.Count)
                            ++colorCounts[colorB].Count;
                        if (hasBonus)
                            ++matchBonusCount;
                    }

                    if (SwapAndCheckImmediate(mBoard.GetPieceAt(x, y), mBoard.GetPieceAt(x, y + 1), out colorA, out colorB, out hasBonus))
                    {
                        ++moves;
                        if (colorA >= 0 && colorA < colorCounts.Count)
                            ++colorCounts[colorA].Count;
                        if (colorB >= 0 && colorB < colorCounts.Count)
                            ++colorCounts[colorB].Count;
                        if (hasBonus) 
                            ++matchBonusCount;
                    }
                }
            }

            // After sorting, list positions no longer equal color values.
            colorCounts.Sort(BoardStats.CountComparer);
            return moves;
        }

        /// <summary>
        /// Counts the board's bonus pieces, skipping empty tiles.
        /// </summary>
        public int CountBonusPieces()
        {
            int bonusPieces = 0;
            for (int x = 0; x < BoardWidth; ++x)
            {
                for (int y = 0; y < BoardHeight; ++y)
                {
                    GamePiece gp = mBoard.GetPieceAt(x, y);
                    if (gp == null)
                        continue;

                    if (gp.IsBonusPiece())
                    {
                        ++bonusPieces;
                    }
                }
            }
            return bonusPieces;
        }

        /// <summary>
        /// Coroutine that gathers every piece and sends them all to the center tile, waiting for
        /// the moves to finish. It then moves a random remaining piece onto each tile and waits
        /// again.
        /// </summary>
        public IEnumerator ReshufflePiecesRoutine()
        {
            //  first, collect all pieces
            List<GamePiece> allPieces = new List<GamePiece>();

            for (int x = 0; x < BoardWidth; ++x)
            {
                for (int y = 0; y < BoardHeight; ++y)
                {
                    GamePiece gp = mBoard.GetPieceAt(x, y);
                    if (gp == null)
                        continue;

                    allPieces.Add(gp);
                }
            }

            // Any empty tile aborts the reshuffle with a warning. This guarantees the piece list
            // is exactly as long as the tile count, so every tile gets one piece and the list ends
            // empty.
            if (allPieces.Count < (BoardHeight * BoardWidth))
            {
                MyLog.AddWarning("[DEBUG] ReshufflePiecesRoutine() is in invalid state, pieces found: " + allPieces.Count);
                yield break;
            }

            //  second - relocate all of them to free tiles in square sequence
            BoardTile centerTile = mBoard.GetTileAt(BoardWidth / 2, BoardHeight / 2);
            float reshuffleMoveTime = mBoard.GetReshuffleMoveTime();

            foreach (GamePiece gp in allPieces)
            {
                gp.Move(centerTile, reshuffleMoveTime, true);
            }

            yield return mBoard.StartCoroutine(mBoard.WaitForPiecesMoveCompleted());

            for (int x = 0; x < BoardWidth; ++x)
            {
                for (int y = 0; y < BoardHeight; ++y)
                {
                    BoardTile tile = mBoard.GetTileAt(x, y);

                    // Random.Range with int arguments excludes the upper bound, so the index is
                    // always valid. Removing the chosen piece keeps it from being placed twice.
                    GamePiece gp = allPieces[UnityEngine.Random.Range(0, allPieces.Count)];
                    gp.Move(tile, reshuffleMoveTime, true);
                    allPieces.Remove(gp);
                }
            }

            yield return mBoard.StartCoroutine(mBoard.WaitForPiecesMoveCompleted());
        }

        /// <summary>
        /// Fills combos from a cleared holder, then derives the counts. ignoringColors affects only
        /// matches and bonusCount; moves counts every color. mColorsBuffer is left sorted by
        /// BoardStats.CountComparer.
        /// </summary>
        public void ComputeMatchesAndMoves(CombinationsHolder combos, out int matches, out int moves, out int bonusCount, out int matchBonusCount, List<GamePiece.MatchValueType> ignoringColors)
        {
            combos.Clear();

            FindAllMatches(combos);
            matches = combos.CountCombosIgnoringColors(ignoringColors);
            bonusCount = combos.CountBonusCombos(ignoringColors);
            moves = CountAvailableMoves(mColorsBuffer, out matchBonusCount);
        }

        /// <summary>
        /// For each found combination containing a piece from fillPieces, the first such piece is
        /// recolored. It gets a random color whose colorChances entry is at least 1 and which none
        /// of its neighbours has. Combinations with no fillPieces member are left alone.
        /// </summary>
        public void TryToEliminateMatches(CombinationsHolder combos, List<GamePiece> fillPieces, int[] colorChances)
        {
            combos.Clear();

            FindAllMatches(combos);
            LinkedList<GamePiece.MatchValueType> neighbourColors = new LinkedList<GamePiece.MatchValueType>();
            LinkedList<GamePiece.MatchValueType> candidateColors = new LinkedList<GamePiece.MatchValueType>();

            //  Go through all possible combinations on the board, and change piece on combo to avoid matching
            //  fillPieces is an important list - do not fix combos which aren't contain it.
            foreach (var comboInfo in combos.Combinations)
            {
                neighbourColors.Clear();
			    candidateColors.Clear ();

                GamePiece fixedPiece = null;
                foreach (var piece in comboInfo.Items)
                {
                    if (fillPieces.Contains(piece))
                    {
                        fixedPiece = piece;
                        break;
                    }
                }

                if (fixedPiece == null)
                    continue;

                fixedPiece.FillNeighboursColors(neighbourColors);

                // colorChances is indexed by color value. For example, {5,0,3,2} with neighbour
                // colors 0 and 2 leaves only color 3 as a candidate.
                for (int i = 0; i < colorChances.Length; ++i)
                {
                    if (colorChances[i] < 1)
                        continue;

                    if (neighbourColors.Contains((GamePiece.MatchValueType)i))
                        continue;

                    candidateColors.AddLast((GamePiece.MatchValueType)i);
                }

                // With no candidate color, the piece keeps its color and the match stays.
                if (candidateColors.Count < 1)
                    continue;

                //  Get random color
                var color = candidateColors.ElementAt(UnityEngine.Random.Range(0, candidateColors.Count));
                // The board is not searched again after the recolor.
                fixedPiece.SetPieceTypeLight(color);
                MyLog.AddLog("ELIMINATION color found for " + fixedPiece.DebugInfo + " -- " + color.ToString());
            }
        }
    }
}
