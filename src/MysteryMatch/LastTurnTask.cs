using System.Collections;

namespace MysteryMatch
{
	// task to show off the last turn effect
	public class LastTurnTask : BoardDelayedTask
	{
		public LastTurnTask( LevelBoard board ) : base( board )
		{
		}

		protected override IEnumerator DoRun()
		{
			// make effect
			yield return mBoard.MakeLastTurnEffect();

			// return to regular checking for win conditions
			mBoard.AddDelayedTask( new ShowWinPopupTask( mBoard ) );
		}
	}
}
