/*
 * Runs the board's reshuffle routine to completion, then updates the medallion, with input blocked
 * the whole time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MysteryMatch
{
	public class ReshuffleBoardTask : BoardDelayedTask
	{
		public ReshuffleBoardTask( LevelBoard board ) : base( board )
		{
		}

		protected override IEnumerator DoRun()
		{
			yield return mBoard.ReshuffleRoutine();
			mBoard.UpdateMedallion();
		}
	}
}
