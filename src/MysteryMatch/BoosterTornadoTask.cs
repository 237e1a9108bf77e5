/*
 * Reshuffles the board's pieces through the match finder, then runs the board's clear-and-refill
 * routine with a new combo holder created with its flag set to true and no combos added by hand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MysteryMatch
{
	public class BoosterTornadoTask : BoardDelayedTask
	{
		protected GamePiece mGP;

		public BoosterTornadoTask( LevelBoard board, GamePiece gp) : base( board )
		{
			mGP = gp;
		}

		protected override IEnumerator DoRun()
		{
			Utils.MyLog.AddLog("BoosterTornadoTask started, gp: " + mGP.DebugInfo);

			yield return mBoard.StartCoroutine( mBoard.MatchFinder.ReshufflePiecesRoutine() );

			CombinationsHolder comboHolder = new CombinationsHolder(mBoard, true);
			yield return mBoard.StartCoroutine( mBoard.ClearAndRefillBoardRoutine(comboHolder, true) );			
		}
	}
}
