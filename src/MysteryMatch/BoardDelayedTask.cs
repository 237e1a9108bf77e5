/*
 * Base for board tasks: Run blocks player input and registers itself as the board's current task
 * while the subclass's DoRun coroutine runs, then undoes both.
 */
using System.Collections;
using System.Collections.Generic;

namespace MysteryMatch
{
	public class BoardDelayedTask
	{
		protected LevelBoard mBoard;

		public BoardDelayedTask( LevelBoard board )
		{
			mBoard = board;
		}

		public IEnumerator Run()
		{
			mBoard.DisablePlayerInput();
			mBoard.CurrentBoardDelayedTask = this;

			yield return mBoard.StartCoroutine( DoRun() );

			mBoard.CurrentBoardDelayedTask = null;
			mBoard.EnablePlayerInput();
		}

		protected virtual IEnumerator DoRun()
		{
			yield return null;
		}
	}
}
