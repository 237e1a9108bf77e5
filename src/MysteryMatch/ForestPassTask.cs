using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MysteryMatch
{
	public class ForestPassTask : BoardDelayedTask
	{
		public ForestPassTask( LevelBoard board ) : base( board )
		{
		}

		protected override IEnumerator DoRun()
		{
			// Does nothing once the level is no longer in progress.
			if( !mBoard.IsLevelInProgress )
			{
				yield break;
			}

			// Show float text
			mBoard.LevelBoardScreen.AddFloatText( GameGeneral.Managers.LocaleManager.Instance.Resolve( "$DeepToForest" ),
				ToolBox.FloatMessageType.FM_LEVEL_WON, 4.0f, 0.0f, 0.0f, ToolBox.FloatChannelType.CHANNEL_GENERAL );			

			// Sweep all the pieces
			List<GamePiece> allPieces = new List<GamePiece>();
			// columnIndex runs over Width and rowIndex over Height. GetPieceAt takes (width index,
			// height index).
			for( int columnIndex = 0; columnIndex < mBoard.Width; columnIndex++ )
			{
				for( int rowIndex = 0; rowIndex < mBoard.Height; rowIndex++ )
				{
					allPieces.Add( mBoard.GetPieceAt( columnIndex, rowIndex ) );
				}
			}

			// Start forest
			mBoard.OnForestPass();

			// Combo
			CombinationsHolder combos = new CombinationsHolder( mBoard, false );
			// The whole board is cleared as one bonus-destroyed combo.
			ComboInfo newCombo = combos.AddCombination( allPieces );
			newCombo.IsBonusDestroyed = true;
			// Pieces are destroyed one by one instead of flying to a center, and the sweep does
			// not charge the medallion.
			newCombo.OnRemoveMoveToCenter = false;		// random destroy
			newCombo.WillChargeMedallion = false;		// do not charge medallion

			// Prejump
			yield return mBoard.StartCoroutine( mBoard.ClearAndRefillBoardRoutine( combos, true ) );

			// Reset Medallion
			mBoard.Medallion.ResetState();

			// Schedule tasks
			mBoard.AddDelayedTask( new UpdateMarksTask( mBoard, TileMarkType.MARK_BUTTON, false ) );			
		}
	}
}
