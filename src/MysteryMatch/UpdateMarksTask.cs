using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace MysteryMatch
{
	public class UpdateMarksTask : BoardDelayedTask
	{
		protected TileMarkType mMarkType;
		protected bool mMoveMarks;

		public UpdateMarksTask( LevelBoard board, TileMarkType markType, bool moveMarks ) : base( board )
		{
			mMarkType = markType;
			mMoveMarks = moveMarks;
		}

		protected override IEnumerator DoRun()
		{
			if(!mBoard.IsLevelInProgress)
			{
				yield break;
			}
			
			// jump live lizards
			bool wereMoved = mMoveMarks ? MoveLizards() : false;

			// wait if lizard jump animated
			if(wereMoved)
			{
				yield return mBoard.StartCoroutine( WaitMarkMovementComplete( mBoard.LiveTileMarks ) );
			}

			// additional checks for button
			if( mMarkType == TileMarkType.MARK_BUTTON && !mBoard.IsMarksButtonsSpawnAllowed )
			{
				if( mBoard.GetCurMarkCount( mMarkType ) == 0 )
				{
					mBoard.TryToPassForest();
				}

				yield break;				
			}

			// count marks of this type
			int liveMarksCount = mBoard.GetCurMarkCount(mMarkType);
			int maxMarksCount = mBoard.GetMaxMarkCount(mMarkType);

			// need
			int marksNeeded = mMarkType == TileMarkType.MARK_BUTTON ? ( liveMarksCount > 0 ? 0 : maxMarksCount ) : System.Math.Max(0, maxMarksCount - liveMarksCount); 

			// Bonus marks are used up only by a mark type that has a maximum above zero. Otherwise
			// they are kept for a later task.
			if( mBoard.TileMarksBonusCount > 0 && mBoard.GetMaxMarkCount( mMarkType ) > 0 )
			{
				marksNeeded += mBoard.TileMarksBonusCount;
				mBoard.TileMarksBonusCount = 0;
			}
			
			if(marksNeeded < 1)
			{
				yield break;
			}

			// create new marks
			List<TileMark> newMarks = new List<TileMark>();
			// When no spawn spot is found, that mark is skipped, so fewer than marksNeeded may be
			// created.
			for(int i = 0; i < marksNeeded; i++)
			{
				// try find good spawn spot
				GamePiece markSpawnSpot = mBoard.GetRandomMarkSpawnPiece( mMarkType );

				// when mark has no good spot
				if( markSpawnSpot == null )
				{
					continue;
				}
				
				// create mark
				TileMark newMark = CreateMark( markSpawnSpot );

				// add to living
				mBoard.LiveTileMarks.Add( newMark );

				// store
				newMarks.Add( newMark );

			}

			// Level specific
			if( mMarkType == TileMarkType.MARK_BUTTON )
			{
				mBoard.OnButtonsSpawned();
			}

			// wait for those new marks that are in MoveTo tween at the moment
			yield return mBoard.StartCoroutine(WaitMarkMovementComplete(newMarks));

			// then wait for all the marks unbusy
			foreach( TileMark tileMark in newMarks )
			{
				while( tileMark.State != MarkState.MARK_ONPIECE )
				{
					yield return null;
				}
			}
		}		

		/// <summary>
		/// Each tween is waited on in turn and then cleared, so the same tween is never waited on
		/// twice.
		/// </summary>
		protected IEnumerator WaitMarkMovementComplete( List<TileMark> markList )
		{
			foreach( TileMark tileMark in markList )
			{
				// No MoveTo tween
				if( tileMark.CurrentMoveTween == null )
				{
					continue;
				}

				// Wait until MoveTween for spawned mark completed
				yield return tileMark.CurrentMoveTween.WaitForCompletion();

				// Clear tween
				tileMark.CurrentMoveTween = null;
			}
		}

		protected TileMark CreateMark( GamePiece gp )
		{
			GameObject markObj = Utils.ResourceManager.Instance.GetObject( mBoard.TileMarkPrefab );

			Utils.MyLog.AddLog( "CreateMark -- " + markObj.GetInstanceID() );
			TileMark mark = markObj.GetComponent<TileMark>();
			mark.Init( mBoard, mMarkType, gp.MatchValue );
			mark.MoveToPiece( gp );

			return mark;
		}

		protected bool MoveLizards()
		{
			bool wereMoved = false;

			// The loop counts down every mark's jump timer, not only the lizards'.
			for(int i = mBoard.LiveTileMarks.Count - 1; i >= 0; i--)
			{
				TileMark mark = mBoard.LiveTileMarks[i];
				mark.DecrementTurnsToJump();
				if(mark.MarkType == TileMarkType.MARK_LIZARD && mark.IsReadyToJump)
				{
					// get random gp
					GamePiece gp = mBoard.GetRandomGamePiece(true, true, true);
					if(gp == null)
					{
						// no good position for lizard. it is sitting still
						// (mark.TurnsToJump is 0 now so it will be jumped on next turn)
						continue;
					}

					mark.JumpToPiece(gp);
					wereMoved = true;
				}
			}

			return wereMoved;
		}
	}
}
