using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace MysteryMatch
{
    /// <summary>
    /// Colour statistics of the board and the weighted random picks used by the smart refill.
    /// </summary>
    public static class BoardStats
    {
        /// <summary>
        /// Number of plain gem colours (Yellow..Pink).
        /// </summary>
        public const int BASIC_COLORS_COUNT = 7;

        /// <summary>
        /// Rich-text colour of each gem colour, indexed by MatchValueType 0..6.
        /// </summary>
        public static string[] mFontColors = new string[]
        {
            "#ffff00ff", // Yellow
            "#3399ffff", // Blue
            "#b266ffff", // Violet
            "#33ff33ff", // Green
            "#ff3333ff", // Red
            "#00ffffff", // Cyan
            "#ff80c0ff"  // Pink
        };

        /// <summary>
        /// Ascending by count; equal counts keep the colour order.
        /// </summary>
        public static int CountComparer(ColorCountInfo a, ColorCountInfo b)
        {
            if (a.Count != b.Count)
            {
                return a.Count.CompareTo(b.Count);
            }
            return ((int)a.PieceColor).CompareTo((int)b.PieceColor);
        }

        /// <summary>
        /// A new list with one entry per gem colour 0..6, absent colours included with count 0,
        /// sorted from the rarest to the most common. Bonus pieces are not counted.
        /// </summary>
        public static List<ColorCountInfo> GetSortedBasicColorsOnBoard(BoardTile[,] tiles)
        {
            List<ColorCountInfo> result = new List<ColorCountInfo>(BASIC_COLORS_COUNT);
            for (int colorIndex = 0; colorIndex < BASIC_COLORS_COUNT; colorIndex++)
            {
                result.Add(new ColorCountInfo((GamePiece.MatchValueType)colorIndex));
            }

            if (tiles != null)
            {
                foreach (BoardTile tile in tiles)
                {
                    if (tile == null || tile.CurPiece == null)
                    {
                        continue;
                    }
                    int colorIndex = (int)tile.CurPiece.MatchValue;
                    if (colorIndex >= 0 && colorIndex < BASIC_COLORS_COUNT)
                    {
                        result[colorIndex].Count++;
                    }
                }
            }

            result.Sort(CountComparer);
            return result;
        }

        /// <summary>
        /// Weighted random index: index i is picked with chance weights[i] / sum. Negative weights
        /// count as 0. When every weight is 0 the last index is returned.
        /// </summary>
        public static int GetIndexByPoss(int[] weights)
        {
            if (weights == null || weights.Length < 1)
            {
                return 0;
            }

            int total = 0;
            for (int index = 0; index < weights.Length; index++)
            {
                total += System.Math.Max(0, weights[index]);
            }
            if (total <= 0)
            {
                return weights.Length - 1;
            }

            int roll = Random.Range(0, total);
            for (int index = 0; index < weights.Length; index++)
            {
                int weight = System.Math.Max(0, weights[index]);
                if (roll < weight)
                {
                    return index;
                }
                roll -= weight;
            }
            return weights.Length - 1;
        }

        /// <summary>
        /// Refill weight of each gem colour 0..6. It starts from the level's possibility (0 keeps
        /// the colour out), is raised for colours below their target share and lowered for colours
        /// above it (devCoef = coverage / target, scaled by RefillDeviatMultiplier and limited by
        /// RefillDeviatMax), then multiplied by the turn's important or common colour coefficient.
        /// A permitted colour keeps a weight of at least 1.
        /// </summary>
        public static int[] GenerateSmartColorChances(LevelBoard board, int[] possibilities, float[] devCoef, RefillTurnParams turnParams)
        {
            int[] chances = new int[BASIC_COLORS_COUNT];

            float deviatMax = 0f;
            float deviatMultiplier = 0f;
            if (board != null && board.RefillCfg != null)
            {
                deviatMax = System.Math.Max(0f, board.RefillCfg.RefillDeviatMax);
                deviatMultiplier = System.Math.Max(0f, board.RefillCfg.RefillDeviatMultiplier);
            }

            for (int colorIndex = 0; colorIndex < BASIC_COLORS_COUNT; colorIndex++)
            {
                int baseChance = (possibilities != null && colorIndex < possibilities.Length) ? possibilities[colorIndex] : 0;
                if (baseChance <= 0)
                {
                    chances[colorIndex] = 0;
                    continue;
                }

                float coef = (devCoef != null && colorIndex < devCoef.Length) ? devCoef[colorIndex] : 1f;
                if (coef <= 0f)
                {
                    coef = 1f;
                }

                // Positive when the colour is short of its target share, negative when it is over.
                float deviation = Mathf.Clamp((1f - coef) * deviatMultiplier, -deviatMax, deviatMax);
                float deviationFactor = deviation >= 0f ? 1f + deviation : 1f / (1f - deviation);

                float colorCoef = 1f;
                if (turnParams != null)
                {
                    colorCoef = (board != null && board.IsColorImportant(colorIndex)) ? turnParams.CoefImportantColor : turnParams.CoefCommonColor;
                }

                int chance = Mathf.RoundToInt(baseChance * deviationFactor * colorCoef);
                chances[colorIndex] = System.Math.Max(1, chance);
            }

            return chances;
        }

        /// <summary>
        /// Weighted random gem colour from the chances of GenerateSmartColorChances. A colour with
        /// a weight below 1 is never picked; with no weight at all a random gem colour is used.
        /// </summary>
        public static GamePiece.MatchValueType GetColorRefillValueSmart(int[] chances)
        {
            int total = 0;
            if (chances != null)
            {
                for (int index = 0; index < chances.Length; index++)
                {
                    total += System.Math.Max(0, chances[index]);
                }
            }
            if (total <= 0)
            {
                return (GamePiece.MatchValueType)Random.Range(0, BASIC_COLORS_COUNT);
            }

            return (GamePiece.MatchValueType)GetIndexByPoss(chances);
        }

        /// <summary>
        /// Hint text for a hovered piece: its colour, how many pieces of it are on the board and
        /// their share, then the counts of every colour from the most common down.
        /// </summary>
        public static string CompileColorsInfoString(GamePiece piece, int colorCount, BoardTile[,] tiles)
        {
            if (piece == null)
            {
                return "NONE";
            }

            int totalPieces = 0;
            if (tiles != null)
            {
                foreach (BoardTile tile in tiles)
                {
                    if (tile != null && tile.CurPiece != null)
                    {
                        totalPieces++;
                    }
                }
            }

            StringBuilder builder = new StringBuilder();
            AppendColorName(builder, piece.MatchValue, piece.MatchValue.ToString());
            builder.Append(" [");
            builder.Append(piece.X);
            builder.Append(":");
            builder.Append(piece.Y);
            builder.Append("] ");
            builder.Append(colorCount);
            builder.Append("/");
            builder.Append(totalPieces);
            if (totalPieces > 0)
            {
                builder.Append(" (");
                builder.Append(colorCount * 100 / totalPieces);
                builder.Append("%)");
            }
            if (piece.IsBlocked)
            {
                builder.Append(" blocked");
            }
            if (piece.CurrentMark != null)
            {
                builder.Append(" ");
                builder.Append(piece.CurrentMark.MarkType.ToString());
            }

            List<ColorCountInfo> colors = GetSortedBasicColorsOnBoard(tiles);
            builder.Append("\n");
            for (int index = colors.Count - 1; index >= 0; index--)
            {
                ColorCountInfo info = colors[index];
                AppendColorName(builder, info.PieceColor, info.PieceColor.ToString().Substring(0, 2) + ": " + info.Count);
                builder.Append(" ");
            }

            return builder.ToString();
        }

        // Wraps the text in the colour's rich-text tag; bonus and unknown values stay plain.
        private static void AppendColorName(StringBuilder builder, GamePiece.MatchValueType value, string text)
        {
            int colorIndex = (int)value;
            if (colorIndex < 0 || colorIndex >= mFontColors.Length)
            {
                builder.Append(text);
                return;
            }

            builder.Append("<color=");
            builder.Append(mFontColors[colorIndex]);
            builder.Append(">");
            builder.Append(text);
            builder.Append("</color>");
        }
    }
}
