/*
 * Plays the first fill of the board with both fill flags true, and places the blockers only after
 * the falling fill has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MysteryMatch
{
	// task to make 1st initial falling anim on start screen
	public class InitialBoardFillTask : BoardDelayedTask
	{
		public InitialBoardFillTask( LevelBoard board ) : base( board )
		{
		}

		protected override IEnumerator DoRun()
		{
			Utils.MyLog.AddLog( "InitialBoardFillTask START" );

			yield return mBoard.StartCoroutine( mBoard.FillBoardCoroutine( true, true ) );
			mBoard.PlaceBlockers();

			Utils.MyLog.AddLog( "InitialBoardFillTask FINISH" );
		}
	}
}
