/*
 * Ends a won level and exits at once unless the board state is Won. It may show a debug float
 * text, then pauses one second before opening the win window and closing the board. Analytics logs
 * the completion only when its instance exists.
 */
using System.Collections;

namespace MysteryMatch
{
	public class ShowWinPopupTask : BoardDelayedTask
	{
		public ShowWinPopupTask( LevelBoard board ) : base( board )
		{
		}

		protected override IEnumerator DoRun()
		{
			if( mBoard.CurState != BoardState.Won )
			{
				yield break;
			}

			if( mBoard.GameConfigData.VisualDebugLogEnalbed )
			{
				mBoard.LevelBoardScreen.AddFloatText( "УРОВЕНЬ ПРОЙДЕН", ToolBox.FloatMessageType.FM_LEVEL_WON, 3.0f, 0.0f, 0.0f, ToolBox.FloatChannelType.CHANNEL_GENERAL );	
			}

			// wait before win popup
			yield return new UnityEngine.WaitForSeconds( 1f );

			// window
			mBoard.LevelBoardScreen.OnAfterWinLevel();
			
			// close board
			mBoard.SetBoardState( BoardState.Closed );

			// analytics
			if( MysteryAnalytics.Instance != null )
			{
				MysteryAnalytics.Instance.DTDLevelCompleteEvent( mBoard.LevelBoardScreen.CurrentLevelId );
			}
		}
	}
}
