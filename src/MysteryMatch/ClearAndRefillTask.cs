/*
 * Runs the board's clear-and-refill routine on the given combo set, with optional medallion
 * charging. When that finishes, it queues a ReshuffleBoardTask to run afterwards.
 */
using System.Collections;

namespace MysteryMatch
{
	public class ClearAndRefillTask : BoardDelayedTask
	{
		protected CombinationsHolder mComboHolder;
		protected bool mDoMedallionCharging;

		public ClearAndRefillTask( LevelBoard board, CombinationsHolder comboHolder, bool doMedallionCharging ) : base( board )
		{
			mComboHolder = comboHolder;
			mDoMedallionCharging = doMedallionCharging;
		}

		protected override IEnumerator DoRun()
		{
			Utils.MyLog.AddLog( "ClearAndRefillTask START" );

			yield return mBoard.ClearAndRefillBoardRoutine( mComboHolder, mDoMedallionCharging );

			mBoard.AddDelayedTask( new ReshuffleBoardTask( mBoard ) );

			Utils.MyLog.AddLog( "ClearAndRefillTask FINISH" );
		}
	}
}
