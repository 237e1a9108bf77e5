/*
 * Turns a level's flat refill table into per-turn parameter rows and answers lookups for any turn
 * number. The constructor reads the table in fixed strides and keeps only rows whose turn is at
 * least 1. A lookup returns a copy of the exact row, a copy of the nearest row when the turn lies
 * outside the configured range, or otherwise a blend of the two neighbouring rows.
 */
using System.Collections.Generic;
using UnityEngine;
using ToolBox;

namespace MysteryMatch {
    public class RefillConfig {
        public float RefillDeviatMax;
        public float RefillDeviatMultiplier;

        public RefillTurnParams[] TurnParams;
        /// <summary>
        /// Scratch row reused by every blended lookup; each such call overwrites and returns this
        /// same instance.
        /// </summary>
        protected RefillTurnParams mTempParams;

        public RefillConfig(MysteryGeneral.LevelData levelData) {
            // Both deviation settings are parsed with 0f passed as the fallback value.
            RefillDeviatMax = CommonUtils.ParseFloatSafe(levelData.RefillDeviatMax, 0f);
            RefillDeviatMultiplier = CommonUtils.ParseFloatSafe(levelData.RefillDeviatMultiplier, 0f);

            List<RefillTurnParams> listParams = new List<RefillTurnParams>();
            // Each row takes 14 consecutive entries of the table, so i is the start offset of a
            // row.
            for (int i = 0; i < levelData.RefillConfigItems.Length; i += 14) {
                var itemParam = new RefillTurnParams(levelData.RefillConfigItems, i);
                // Rows with a turn below 1 are dropped and can never be matched or blended.
                if (itemParam.TurnNo < 1) {
                    continue;
                }
                listParams.Add(itemParam);
            }
            TurnParams = listParams.ToArray();
            // Built from the row at offset 0 whether or not that row was kept, so the scratch
            // object exists before any lookup.
            mTempParams = new RefillTurnParams(levelData.RefillConfigItems, 0);
        }

        public RefillTurnParams GetParamsForTurn(int turnNo) {
            RefillTurnParams srcParams = null;
            RefillTurnParams dstParams = null;

            for (int i = 0; i < TurnParams.Length; i++) {
                if (turnNo == TurnParams[i].TurnNo) {
                    return TurnParams[i].Copy();
                }
                // The first two checks seed the nearest lower and higher rows, and the later two
                // tighten them. After the loop srcParams holds the largest turn below turnNo and
                // dstParams the smallest above it. With duplicate turns, the first exact match
                // wins.
                if (srcParams == null && TurnParams[i].TurnNo < turnNo) {
                    srcParams = TurnParams[i];
                }
                if (dstParams == null && TurnParams[i].TurnNo > turnNo) {
                    dstParams = TurnParams[i];
                }
                if (srcParams != null && srcParams.TurnNo < TurnParams[i].TurnNo && TurnParams[i].TurnNo < turnNo) {
                    srcParams = TurnParams[i];
                }
                if (dstParams != null && dstParams.TurnNo > TurnParams[i].TurnNo && TurnParams[i].TurnNo > turnNo) {
                    dstParams = TurnParams[i];
                }
            }

            // Past the last configured turn the last one is used; before the first, the first.
            // With no usable turns at all both stay null and the blend below fails. Stored rows
            // are handed out as copies, so a caller's changes never reach the level's config.
            if (srcParams != null && dstParams == null) {
                return srcParams.Copy();
            } else if (srcParams == null && dstParams != null) {
                return dstParams.Copy();
            }

            // Fraction of the way from the lower turn to the higher. For rows at turns 5 and 10,
            // turn 7 gives (7-5)/(10-5) = 0.4.
            float deviation = ((float)turnNo - srcParams.TurnNo) / ((float)dstParams.TurnNo - srcParams.TurnNo);

            mTempParams.TurnNo = turnNo;
            mTempParams.CoefCommonColor = Mathf.Lerp(srcParams.CoefCommonColor, dstParams.CoefCommonColor, deviation);
            mTempParams.CoefImportantColor = Mathf.Lerp(srcParams.CoefImportantColor, dstParams.CoefImportantColor, deviation);
            // Integer fields are truncated after blending. With AutoMatchPoss at 20 and 47, the
            // blend is 20 + 27*0.4 = 30.8, which becomes 30.
            mTempParams.AutoMatchPoss = (int)Mathf.Lerp(srcParams.AutoMatchPoss, dstParams.AutoMatchPoss, deviation);
            mTempParams.BonusValuePoss = (int)Mathf.Lerp(srcParams.BonusValuePoss, dstParams.BonusValuePoss, deviation);
            mTempParams.AutoBonusPoss = (int)Mathf.Lerp(srcParams.AutoBonusPoss, dstParams.AutoBonusPoss, deviation);
            mTempParams.MinimumPoss = (int)Mathf.Lerp(srcParams.MinimumPoss, dstParams.MinimumPoss, deviation);

            mTempParams.AutoMatchCommonColorChance = (int)Mathf.Lerp(srcParams.AutoMatchCommonColorChance, dstParams.AutoMatchCommonColorChance, deviation);
            mTempParams.AutoMatchImportantColorChance = (int)Mathf.Lerp(srcParams.AutoMatchImportantColorChance, dstParams.AutoMatchImportantColorChance, deviation);
            mTempParams.WinCond01_Percent = (int)Mathf.Lerp(srcParams.WinCond01_Percent, dstParams.WinCond01_Percent, deviation);
            mTempParams.WinCond02_Percent = (int)Mathf.Lerp(srcParams.WinCond02_Percent, dstParams.WinCond02_Percent, deviation);
            mTempParams.WinCond03_Percent = (int)Mathf.Lerp(srcParams.WinCond03_Percent, dstParams.WinCond03_Percent, deviation);
            mTempParams.Medallion_Percent = (int)Mathf.Lerp(srcParams.Medallion_Percent, dstParams.Medallion_Percent, deviation);
            mTempParams.MaxDink = Mathf.Lerp(srcParams.MaxDink, dstParams.MaxDink, deviation);

            // Not a copy. The next blended lookup changes the values a caller already holds.
            return mTempParams;
        }
    }

}
