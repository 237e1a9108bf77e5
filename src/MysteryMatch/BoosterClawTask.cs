/*
 * Applies a claw booster to one piece. The booster type sets a power of 1 to 3, and a blocker on
 * the piece absorbs part of it. Any power left either triggers the piece's bonus or destroys the
 * piece as a one-piece combo through the board's clear-and-refill routine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MysteryMatch
{
	public class BoosterClawTask : BoardDelayedTask
	{
		protected GamePiece mGP;
		protected ItemType mBoosterType;

		public BoosterClawTask( LevelBoard board, GamePiece gp, ItemType boosterType) : base( board )
		{
			mGP = gp;
			mBoosterType = boosterType;
		}

		protected override IEnumerator DoRun()
		{
			Utils.MyLog.AddLog("BoosterClawTask started, gp: " + mGP.DebugInfo);

			// Power example: GOLD_CLAW gives 3, and a BlockerTwo takes 2 of it, which leaves 1 to
			// destroy the piece.
			int power = 1;
			if(mBoosterType == ItemType.SILVER_CLAW)
			{
				power = 2;
			}
			if(mBoosterType == ItemType.GOLD_CLAW)
			{
				power = 3;
			}

			if(mGP.IsBlocked)
			{
				if(mGP.GetBlockerSwitcher().BlockerType == BlockerTileType.BlockerOne)
				{
					mGP.DecreaseBlockerStrength();
					power--;
				}
				else if(mGP.GetBlockerSwitcher().BlockerType == BlockerTileType.BlockerTwo)
				{
					if(power >= 2)
					{
						mGP.GetBlockerSwitcher().SetBlockerType(BlockerTileType.BlockerNone, 0.3f);
						power -= 2;
					}
					else
					{
						mGP.DecreaseBlockerStrength();
						power--;
					}
				}

				// A blocker removal is reported only when no blocker remains on the piece after
				// this hit.
				if(!mGP.IsBlocked)
				{
					mBoard.ProcessBlockerRemovementInc(1);
				}
			}

			if(power > 0)
			{
				if(mGP.IsBonusPiece())
				{
					mBoard.ApplyBonusPowerOf(mGP);
				}
				else
				{
					CombinationsHolder bonusCombos = new CombinationsHolder(mBoard, false);
					List<GamePiece> pieces = new List<GamePiece>();
					pieces.Add(mGP);
					ComboInfo combo = bonusCombos.AddCombination(pieces);
					combo.IsBonusDestroyed = true;

					mGP.Selected = true;

					yield return mBoard.StartCoroutine( mBoard.ClearAndRefillBoardRoutine(bonusCombos, true) );
				}
			}

			yield return null;
		}
	}
}
