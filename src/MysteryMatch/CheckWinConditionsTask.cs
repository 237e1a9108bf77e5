/*
 * Waits one frame, then has the board check its win conditions while input stays blocked.
 */
using System.Collections;

namespace MysteryMatch
{
	public class CheckWinConditionsTask : BoardDelayedTask
	{
		public CheckWinConditionsTask( LevelBoard board ) : base( board )
		{
		}

		protected override IEnumerator DoRun()
		{
			yield return null;

			mBoard.DoCheckWinConditions();
		}
	}
}
