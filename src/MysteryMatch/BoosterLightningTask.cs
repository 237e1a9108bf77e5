/*
 * Turns the chosen piece into a bonus of the given type and strips any blocker from it. The
 * bonus's power is collected into a new combo set and its sound is played. After a 0.25 s pause
 * the board is cleared and refilled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MysteryMatch
{
	public class BoosterLightningTask : BoardDelayedTask
	{
		protected GamePiece mGP;
		protected GamePiece.MatchValueType mBonusType = GamePiece.MatchValueType.Unknown;

		public BoosterLightningTask( LevelBoard board, GamePiece gp, GamePiece.MatchValueType bonusType ) : base( board )
		{
			mGP = gp;
			mBonusType = bonusType;
		}

		protected override IEnumerator DoRun()
		{
			CombinationsHolder bonusCombos = new CombinationsHolder(mBoard, false);
			mGP.RemoveBlocker();
			mGP.SetPieceType( mBonusType );
			mGP.Selected = true;

			mGP.AddBonusPowerCombo(bonusCombos);
			mGP.PlayActivationSfx();

			yield return new WaitForSeconds( 0.25f );			

			yield return mBoard.StartCoroutine( mBoard.ClearAndRefillBoardRoutine(bonusCombos, true) );			
		}
	}
}
