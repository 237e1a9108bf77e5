/*
 * Holds one matched group of game pieces and classifies its shape to decide what bonus it creates
 * and which piece is its center. DetectAndFilter measures the items' bounding box and handles
 * three and four pieces directly. For groups of at least FIVE_ROW_SIZE it tries shape detectors in
 * a fixed order and keeps only the first shape found. Each detector paints the items onto a shared
 * scratch grid and lets DetectHelpers matchers fill a shared result list. DetectBonusCombo runs
 * the same tests without changing the combo.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MysteryMatch
{
	public class ComboInfo
	{
		public List<GamePiece> Items = new List<GamePiece>();
		public GamePiece CenterItem;
		public GamePiece.MatchValueType BonusType = GamePiece.MatchValueType.Unknown;
		public bool OnRemoveMoveToCenter = true;
		public bool AddDustOnRemove = true;
		/// <summary>
		/// When true, ComboColor reports Unknown instead of the first item's color; the booster
		/// tasks set it on the combos they build by hand.
		/// </summary>
		public bool IsBonusDestroyed = false;
		public bool CountAsInteracted;

		/// <summary>
		/// Scratch result list shared by every Detect method; the DetectHelpers matchers fill it,
		/// and the detectors return this same instance, not a copy.
		/// </summary>
		private List<GamePiece> mDetectPieces = new List<GamePiece>();

		/// <summary>
		/// Scratch grid supplied by the caller and indexed [X, Y], so it must cover every piece
		/// coordinate; each detector wipes it and paints it again.
		/// </summary>
		protected GamePiece[,] mDetectBoard;
		protected LevelBoard mBoard;

		/// <summary>
		/// Bounding box of Items, recomputed at the start of DetectAndFilter and DetectBonusCombo;
		/// the line checks read it, so they are valid only after one of those methods has run.
		/// </summary>
		protected int minX;
		protected int maxX;
		protected int minY;
		protected int maxY;
		public bool WillChargeMedallion = true;

		/// incomming items: manually builded combo pices: only horz or vert lines! final builded items could be more complex shapes!
		/// incomming center: center item for direct combo order (when items are filled with columns and rows)
		public ComboInfo( List<GamePiece> pieces, GamePiece[,] detectBoard, LevelBoard board )
		{
			mBoard = board;

			Items.Clear();
			Items.AddRange( pieces );
			// The first incoming piece is the provisional center until detection picks another; an
			// empty list throws here.
			CenterItem = pieces[0];

			mDetectBoard = detectBoard;
		}

		public GamePiece.MatchValueType ComboColor
		{
			get
			{
				// A bonus-destroyed combo has no color; otherwise the color is the first item's
				// match value, or Unknown for an empty combo.
				if(IsBonusDestroyed)
				{
					return GamePiece.MatchValueType.Unknown;
				}

				return Items.Count > 0 ? Items[0].MatchValue : GamePiece.MatchValueType.Unknown;
			}
		}

		public void UnionWith( List<GamePiece> pieces )
		{
			// Appends only pieces not already present and keeps the existing order; each Contains
			// call is a linear scan.
			foreach( GamePiece gp in pieces )
			{
				if( Items.Contains( gp ) )
				{
					continue;
				}

				Items.Add( gp );
			}
		}

		public void FindGeneralCenterItem()
		{
			// Sorts Items in place by coordinates and takes the middle element; with 4 items that
			// is index 2, the later of the two middles, and an empty list throws.
			Items.Sort( new GamePieceCoordsComparer() );
			CenterItem = Items[Items.Count / 2];
		}

		public void MarkScheduledRemovingPieces()
		{
			foreach( GamePiece gp in Items )
			{
				gp.MarkedScheduledRemoving = true;
			}
		}

		public int Count
		{
			get
			{
				return Items.Count;
			}
		}

		public void DetectAndFilter()
		{
			// Seeding the box from CenterItem gives the true box only when the center is one of
			// the items.
			minX = CenterItem.X;
			maxX = CenterItem.X;
			minY = CenterItem.Y;
			maxY = CenterItem.Y;

			foreach(GamePiece pc in Items)
			{
				if(pc.X < minX)
				{
					minX = pc.X;
				}

				if(pc.X > maxX)
				{
					maxX = pc.X;
				}

				if(pc.Y < minY)
				{
					minY = pc.Y;
				}

				if(pc.Y > maxY)
				{
					maxY = pc.Y;
				}
			}

			// Three pieces never give a bonus; for a straight line only the center moves, to a
			// piece on a tile the player interacted with, if there is one.
			if(Count == 3)
			{
				if(IsVerticalLine())
				{
					GamePiece interactedPiece = FindInteractedPiece(Items);
					CenterItem = interactedPiece != null ? interactedPiece : CenterItem;
				}
				else if(IsHorizontalLine())
				{
					GamePiece interactedPiece = FindInteractedPiece(Items);
					CenterItem = interactedPiece != null ? interactedPiece : CenterItem;
				}

				return;
			}

			// Four pieces in a line become lightning along their axis: (2,1) to (2,4) all share X
			// = 2, which gives LightningVert. Four pieces that are not in a line get no bonus.
			if(Count == 4)
			{
				if(IsVerticalLine())
				{
					BonusType = GamePiece.MatchValueType.LightningVert;
					GamePiece interactedPiece = FindInteractedPiece(Items);
					CenterItem = interactedPiece != null ? interactedPiece : CenterItem;
				}
				else if(IsHorizontalLine())
				{
					BonusType = GamePiece.MatchValueType.LightningHorz;
					GamePiece interactedPiece = FindInteractedPiece(Items);
					CenterItem = interactedPiece != null ? interactedPiece : CenterItem;
				}

				return;
			}

			// Shapes are tried in this order and the first match wins: Items is replaced by only
			// the matched pieces, and the first of them becomes the center. Reordering the checks
			// changes which bonus a combo gets.
			if(Count >= DetectHelpers.FIVE_ROW_SIZE)
			{
				List<GamePiece> found = null;

				if(Count >= DetectHelpers.SIX_ROW_SIZE)
				{
					found = DetectSixRowShape();
					if(found != null)
					{
						Items.Clear();
						Items.AddRange(found);
						CenterItem = found[0];
						BonusType = GamePiece.MatchValueType.MegaColorBombBoom;
						return;
					}
				}
				if(Count >= DetectHelpers.BIG_TSHAPE_SIZE)
				{
					found = DetectBigTShape();
					if(found != null)
					{
						Items.Clear();
						Items.AddRange(found);
						CenterItem = found[0];
						BonusType = GamePiece.MatchValueType.ColorBombBoom;
						return;
					}
				}
				
				found = DetectFiveRowShape();
				if(found != null)
				{
					Items.Clear();
					Items.AddRange(found);
					CenterItem = found[0];
					BonusType = GamePiece.MatchValueType.ColorBomb;
					return;
				}
				
				found = DetectLShape();
				if(found != null)
				{
					Items.Clear();
					Items.AddRange(found);
					CenterItem = found[0];
					BonusType = GamePiece.MatchValueType.Lightning;
					return;
				}
				
				found = DetectTShape();
				if(found != null)
				{
					Items.Clear();
					Items.AddRange(found);
					CenterItem = found[0];
					BonusType = GamePiece.MatchValueType.Boom;
					return;
				}
				
				// A cross shape trims Items and moves the center but leaves BonusType unchanged;
				// if no shape matches, Items stays as it was.
				found = DetectFiveCrossShape();
				if(found != null)
				{
					Items.Clear();
					Items.AddRange(found);
					CenterItem = found[0];
					return;
				}				
			}
		}

		protected bool IsHorizontalLine()
		{
			return minY == maxY;
		}

		protected bool IsVerticalLine()
		{
			return minX == maxX;
		}

		protected void ClearDetectBoard()
		{
			// Wipes every cell so that pieces painted by an earlier detector or combo cannot be
			// matched again.
			for(int i = 0; i < mDetectBoard.GetLength(0); i++)
			{
				for(int j = 0; j < mDetectBoard.GetLength(1); j++)
				{
					mDetectBoard[i,j] = null;
				}
			}
		}

		protected List<GamePiece> DetectLShape()
		{
			// Each detector paints the items onto the cleared grid, then tries every rotation from
			// each item in turn and stops at the first matcher that reports success.
			ClearDetectBoard();
			foreach(GamePiece gp in Items)
			{
				mDetectBoard[gp.X, gp.Y] = gp;
			}

			foreach(GamePiece gp in Items)
			{
				if( DetectHelpers.FindLShape_Rotation0(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}

				if( DetectHelpers.FindLShape_Rotation1(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}

				if( DetectHelpers.FindLShape_Rotation2(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}

				if( DetectHelpers.FindLShape_Rotation3(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}
			}
			
			// An empty result list means no match, and the method returns null.
			return mDetectPieces.Count > 0 ? mDetectPieces : null;
		}

		protected List<GamePiece> DetectTShape()
		{
			ClearDetectBoard();
			foreach(GamePiece gp in Items)
			{
				mDetectBoard[gp.X, gp.Y] = gp;
			}

			foreach(GamePiece gp in Items)
			{				
				if( DetectHelpers.FindTShape_Rotation0(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}

				if( DetectHelpers.FindTShape_Rotation1(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}

				if( DetectHelpers.FindTShape_Rotation2(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}

				if( DetectHelpers.FindTShape_Rotation3(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}
			}

			return mDetectPieces.Count > 0 ? mDetectPieces : null;
		}

		protected List<GamePiece> DetectBigTShape()
		{
			ClearDetectBoard();
			foreach(GamePiece gp in Items)
			{
				mDetectBoard[gp.X, gp.Y] = gp;
			}

			foreach(GamePiece gp in Items)
			{
				
				if( DetectHelpers.FindBigTShape_Rotation0(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}

				if( DetectHelpers.FindBigTShape_Rotation1(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}

				if( DetectHelpers.FindBigTShape_Rotation2(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}

				if( DetectHelpers.FindBigTShape_Rotation3(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}
			}

			return mDetectPieces.Count > 0 ? mDetectPieces : null;
		}

		protected List<GamePiece> DetectFiveRowShape()
		{
			ClearDetectBoard();
			foreach(GamePiece gp in Items)
			{
				mDetectBoard[gp.X, gp.Y] = gp;
			}

			foreach(GamePiece gp in Items)
			{			
				if( DetectHelpers.FindFiveRowShape_Rotation0(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}

				if( DetectHelpers.FindFiveRowShape_Rotation1(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}
			}

			return mDetectPieces.Count > 0 ? mDetectPieces : null;
		}

		protected List<GamePiece> DetectSixRowShape()
		{
			ClearDetectBoard();
			foreach(GamePiece gp in Items)
			{
				mDetectBoard[gp.X, gp.Y] = gp;
			}

			foreach(GamePiece gp in Items)
			{	
				if( DetectHelpers.FindSixRowShape_Rotation0(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}

				if( DetectHelpers.FindSixRowShape_Rotation1(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}
			}

			return mDetectPieces.Count > 0 ? mDetectPieces : null;
		}

		protected List<GamePiece> DetectFiveCrossShape()
		{
			ClearDetectBoard();
			foreach(GamePiece gp in Items)
			{
				mDetectBoard[gp.X, gp.Y] = gp;
			}

			foreach(GamePiece gp in Items)
			{
				if( DetectHelpers.FindCrossShape_Rotation0(gp, mDetectPieces, mDetectBoard) )
				{
					break;
				}
			}

			return mDetectPieces.Count > 0 ? mDetectPieces : null;
		}

		public string GetDebugItemsText()
		{
			string result = BonusType.ToString() + " ";
			foreach(GamePiece gp in Items)
			{
				result += gp.DebugInfo;
			}

			result += ":CENTER " + CenterItem.DebugInfo;

			return result;
		}

		public static string GetDebugItemsText( List<GamePiece> items )
		{
			string result = "";
			foreach(GamePiece gp in items)
			{
				result += gp.DebugInfo;
			}

			return result;
		}

		protected GamePiece FindLastCollapseColumn( List<GamePiece> combo )
		{
			// Returns null for an empty list. Otherwise it returns the piece whose column has the
			// largest collapse delay, keeping the earlier piece on ties and combo[0] when no delay
			// exceeds zero; delays 0.1, 0.3, 0.3 pick the second piece.
			if(combo.Count < 1)
			{
				return null;
			}

			float maxDelay = 0f;
			GamePiece result = combo[0];

			foreach(GamePiece gp in combo)
			{
				float colDelay = mBoard.GetColumnCollapseDelay(gp.X);
				if(colDelay > maxDelay)
				{
					maxDelay = colDelay;
					result = gp;
				}
			}

			return result;
		}

		protected GamePiece FindInteractedPiece(List<GamePiece> combo)
		{
			foreach(GamePiece gp in combo)
			{
				// Pieces without a tile are skipped; the first piece whose tile the board reports
				// as interacted is returned, else null.
				if(gp.Tile == null)
				{
					continue;
				}

				if(mBoard.WasTileInteracted(gp.Tile))
				{
					return gp;
				}
			}

			return null;
		}

		public static int GetPiecesDistance(GamePiece a, GamePiece b)
		{
			if(a == null || b == null)
			{
				return 0;
			}

			// Chebyshev distance, so diagonal neighbours are 1 apart: (1,1) to (3,2) gives
			// max(2,1) = 2. A null piece gives 0.
			return System.Math.Max(System.Math.Abs(a.X - b.X), System.Math.Abs(a.Y - b.Y));
		}

		public void SetSortingLayerByCenter(int maxStartValue)
		{
			int distance = 0;

			foreach(GamePiece gp in Items)
			{
				distance = GetPiecesDistance( gp, CenterItem );
				// The center gets maxStartValue and each ring further out gets 10 less, for
				// example 100 at the center and 80 two cells away.
				gp.DisappearSortingOrder = maxStartValue - 10 * distance;
			}
		}

		public bool CreatedByPlayer
		{
			get 
			{
				// True as soon as one item sits on a tile the board reports as interacted.
				return FindInteractedPiece(Items) != null;
			}
		}

		/// <summary>
		/// Uses the same tests as DetectAndFilter to report whether the combo would give a bonus,
		/// but leaves Items, CenterItem and BonusType untouched; it still recomputes the bounding
		/// box and repaints the scratch grid.
		/// </summary>
		public bool DetectBonusCombo()
		{
			minX = CenterItem.X;
			maxX = CenterItem.X;
			minY = CenterItem.Y;
			maxY = CenterItem.Y;

			foreach(GamePiece pc in Items)
			{
				if(pc.X < minX)
				{
					minX = pc.X;
				}

				if(pc.X > maxX)
				{
					maxX = pc.X;
				}

				if(pc.Y < minY)
				{
					minY = pc.Y;
				}

				if(pc.Y > maxY)
				{
					maxY = pc.Y;
				}
			}

			if(Count == 3)
			{
				return false;
			}

			if(Count == 4)
			{
				if(IsVerticalLine() || IsHorizontalLine())
				{
					return true;
				}

				return false;
			}

			if(Count >= DetectHelpers.FIVE_ROW_SIZE)
			{
				List<GamePiece> found = null;

				if(Count >= DetectHelpers.SIX_ROW_SIZE)
				{
					found = DetectSixRowShape();
					if(found != null)
					{
						return true;
					}
				}
				if(Count >= DetectHelpers.BIG_TSHAPE_SIZE)
				{
					found = DetectBigTShape();
					if(found != null)
					{
						return true;
					}
				}
				
				// The cross shape is not checked here, since it sets no bonus in DetectAndFilter.
				found = DetectFiveRowShape();
				if(found != null)
				{
					return true;
				}
				
				found = DetectLShape();
				if(found != null)
				{
					return true;
				}
				
				found = DetectTShape();
				if(found != null)
				{
					return true;
				}

				return false;
			}

			return false;
		}
	}
}
