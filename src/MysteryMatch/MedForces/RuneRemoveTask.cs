/*
 * Destroys a set of board pieces as one combo, chosen by the medallion effect's mode and strength,
 * and waits for the board to clear and refill. Modes 2 and 3 let a color chosen by the player
 * replace the medallion color. Modes 4 and 5 split the target into three buckets and top up the
 * list with random pieces. Other modes take Strength pieces of one color. A piece picked by the
 * player is forced to the front of the list, and the task always ends by dequeuing the medallion
 * effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MysteryMatch;
using UnityEngine;

namespace MysteryMatch.MedForces
{
    public class RuneRemoveTask : BoardDelayedTask
    {
        protected RuneRemoveEffect mEffect;
        protected GamePiece mChosenPiece;
        protected GamePiece.MatchValueType mChoosenColor = GamePiece.MatchValueType.Unknown;

        public RuneRemoveTask(LevelBoard board, RuneRemoveEffect effect, GamePiece.MatchValueType choosenColor, GamePiece chosenPiece) : base(board)
        {
            mEffect = effect;
            mChoosenColor = choosenColor;
            mChosenPiece = chosenPiece;
        }

        protected override IEnumerator DoRun()
        {
            Utils.MyLog.AddLog("RuneRemoveTask STARTED, medColor = " + mBoard.Medallion.CurMatchValue);
            // Runs before any of the GetRandomPieceListByColor calls below.
            mBoard.UpdateImportantColors();

            // In modes 4 and 5 the real target is the sum of three strengths, but this value still
            // caps the chosen-piece insertion further down.
            int maxCount = mEffect.Strength;
            GamePiece.MatchValueType selectColor = mBoard.Medallion.CurMatchValue;
            if (mEffect.Mode == 2 ||
                mEffect.Mode == 3)
            {
                if (mChoosenColor != GamePiece.MatchValueType.Unknown) //choosen by player has priority "ant-trecho"
                    selectColor = mChoosenColor;
            }

            List<GamePiece> selectedPieces = null;
            // Random.Range with int bounds returns 0..99, so 65 of the 100 values exclude marked
            // tiles: a 65% chance, drawn once and shared by every selection in this run.
            bool excludeMarkedTiles = UnityEngine.Random.Range(0, 100) < 65;
            if (mEffect.Mode == 4 ||
                mEffect.Mode == 5)
            {
                int[] counts = {
                    mEffect.GetStrengthAt(0),
                    mEffect.GetStrengthAt(1),
                    mEffect.GetStrengthAt(2)
                };
                int realMaxCount = counts[0] + counts[1] + counts[2];

                // In mode 4 every bucket and the top-up loop skip the medallion color line; in
                // mode 5 none of them do.
                bool excludeMedallionColorLine = mEffect.Mode == 4;

                selectedPieces = new List<GamePiece>(realMaxCount);

                //Случайный ЦВЕТ, не совпадающий с цветом гема Медальона «ант-ред»
                LinkedList<int> valuesExceptGiven = new LinkedList<int>();
                // Collects every basic color index except the medallion's. If the medallion value
                // lies outside 0..BASIC_COLORS_COUNT-1, nothing is skipped.
                for (int i = 0; i < BoardStats.BASIC_COLORS_COUNT; ++i)
                {
                    if (i == (int) mBoard.Medallion.CurMatchValue)
                        continue;

                    valuesExceptGiven.AddLast(i);
                }

                selectColor =
                    (GamePiece.MatchValueType) MedEffectHelpers.GetColorExcludingGiven(valuesExceptGiven,
                        (int) mBoard.Medallion.CurMatchValue);

                // A bucket is queried only when its count is positive, and each result is merged
                // into selectedPieces with FastUnion.
                if (counts[0] > 0)
                {
                    List<GamePiece> randomColors = mBoard.GetRandomPieceListByColor(counts[0],
                        selectColor,
                        excludeMarkedTiles,
                        excludeMedallionColorLine,
                        true);

                    ToolBox.CommonUtils.FastUnion(selectedPieces, randomColors);
                    Utils.MyLog.AddLog("RuneRemoveTask LIST01 randomColors: " + ComboInfo.GetDebugItemsText(randomColors));
                }
                
                if (counts[1] > 0)
                {
                    List<GamePiece> medColors =
                        mBoard.GetRandomPieceListByColor(counts[1],
                            mBoard.Medallion.CurMatchValue,
                            excludeMarkedTiles,
                            mEffect.Mode == 4,
                            true);

                    ToolBox.CommonUtils.FastUnion(selectedPieces, medColors);
                    Utils.MyLog.AddLog("RuneRemoveTask LIST02 medColors: " + ComboInfo.GetDebugItemsText(medColors));
                }
                if (counts[2] > 0)
                {
                    // The third bucket passes Unknown as the color and one extra true flag.
                    List<GamePiece> importantColors =
                        mBoard.GetRandomPieceListByColor(counts[2],
                            GamePiece.MatchValueType.Unknown,
                            excludeMarkedTiles,
                            mEffect.Mode == 4,
                            true,
                            true);

                    ToolBox.CommonUtils.FastUnion(selectedPieces, importantColors);
                    Utils.MyLog.AddLog("RuneRemoveTask LIST03 importantColors: " + ComboInfo.GetDebugItemsText(importantColors));
                }

                //fix not enough...
                if (selectedPieces.Count < realMaxCount)
                {
                    int failsafe = 0;
                    // Makes at most 100 attempts and skips null and duplicate pieces, so the list
                    // can still end up shorter than realMaxCount.
                    while (selectedPieces.Count < realMaxCount && failsafe < 100)
                    {
                        ++failsafe;
                        GamePiece gp = mBoard.GetRandomGamePiece(
                            true,
                            excludeMarkedTiles,
                            excludeMedallionColorLine);
                        if (gp != null && !selectedPieces.Contains(gp))
                        {
                            selectedPieces.Add(gp);
                        }
                    }
                }
            }
            else
            {
                // Modes 0 and 2 exclude the medallion color line; other modes in this branch do
                // not.
                selectedPieces = mBoard.GetRandomPieceListByColor(maxCount,
                    selectColor,
                    excludeMarkedTiles,
                    mEffect.Mode == 0
                    || mEffect.Mode == 2,
                    true);
            }

            bool usePickedPieceAllowed = true;
            // Only in modes 0 and 2 is a blocked chosen piece dropped; in the other modes a
            // blocked chosen piece is still inserted.
            if (mEffect.Mode == 0
                || mEffect.Mode == 2)
            {
                if (mChosenPiece != null)
                {
                    //Choosen piece is blocked? Dont use!
                    if (mChosenPiece.IsBlocked)
                    {
                        usePickedPieceAllowed = false;
                    }
                }
            }

            if (usePickedPieceAllowed)
            {
                if (mChosenPiece != null)
                {
                    if (!selectedPieces.Contains(mChosenPiece))
                    {
                        // Replaces only when the list is already full. Example: maxCount 3 with 3
                        // picks removes the first and inserts the chosen piece, giving 3; with 2
                        // picks it just inserts, also giving 3.
                        if (selectedPieces.Count > 0 && selectedPieces.Count >= maxCount)
                        {
                            selectedPieces.RemoveAt(0); //заменим первый
                        }

                        selectedPieces.Insert(0, mChosenPiece); //Выбранный гем обязательно входит в Уничтоженный Комбо
                    }
                }
            }

            // With nothing selected, the clear is skipped, but the medallion queue is still
            // dequeued below.
            if (selectedPieces.Count > 0)
            {
                CombinationsHolder comboHolder = new CombinationsHolder(mBoard,
                    false);
                ComboInfo combo = comboHolder.AddCombination(selectedPieces);
                // The removal does not pull pieces to the center, spawn dust or charge the
                // medallion.
                combo.OnRemoveMoveToCenter = false;
                combo.AddDustOnRemove = false;
                combo.WillChargeMedallion = false;
                // The chosen piece, when inserted, sits at index 0 of the list passed to
                // AddCombination.
                combo.CenterItem = combo.Items[0];
                combo.IsBonusDestroyed = true;

                // Waits for the clear and refill to finish before marks are updated.
                yield return mBoard.StartCoroutine(
                    new ClearAndRefillTask(mBoard, comboHolder, false).Run());

                if (mBoard.MarkButtonsActive)
                {
                    yield return mBoard.StartCoroutine(
                        new UpdateMarksTask(mBoard, TileMarkType.MARK_BUTTON, false).Run());
                }
            }

            Utils.MyLog.AddLog("RuneRemoveTask FINISHED");

            mBoard.DequeueMedallionEffects();
            yield break;
        }
    }
}
