/*
 * Ends a failed level and does nothing unless the board state is Failed. It optionally shows a
 * debug float text, waits one second, opens the fail window and closes the board. It then reports
 * the loss to analytics when that service instance exists.
 */
using UnityEngine;
using System.Collections;

namespace MysteryMatch
{
	public class ShowFailPopupTask : BoardDelayedTask
	{
		public ShowFailPopupTask( LevelBoard board ) : base( board )
		{
		}

		protected override IEnumerator DoRun()
		{
			if( mBoard.CurState != BoardState.Failed )
			{
				yield break;
			}

			if( mBoard.GameConfigData.VisualDebugLogEnalbed )
			{
				mBoard.LevelBoardScreen.AddFloatText( "НЕУДАЧНАЯ ПОПЫТКА", ToolBox.FloatMessageType.FM_LEVEL_FAIL, 2.5f, 0.0f, 0.0f, ToolBox.FloatChannelType.CHANNEL_GENERAL );	
			}

			// wait before fail popup
			yield return new WaitForSeconds( 1f );

			// window
			mBoard.LevelBoardScreen.OnAfterFailLevel();
			
			// close board
			mBoard.SetBoardState( BoardState.Closed );

			// analytics
			if( MysteryAnalytics.Instance != null )
			{
				MysteryAnalytics.Instance.DTDLevelLoseEvent( mBoard.LevelBoardScreen.CurrentLevelId );
			}
		}
	}
}
