/*
 * Static shape tests that check whether a fixed pattern of cells around a given piece is fully
 * occupied in the grid cb, and write those pieces into the caller's list. Each test clears the
 * list, adds every in-bounds non-null cell through TryToAddPiece, then empties the list unless all
 * cells were found, so it returns true only for a complete shape. Only occupancy decides the
 * result; colors are not compared. x runs along the first array dimension and y along the second,
 * and gp must be non-null because its X and Y are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MysteryMatch
{
  public class DetectHelpers
  {
    /// <summary>
    /// Cell counts of the complete shapes; the L, T and cross tests also use FIVE_ROW_SIZE as their
    /// five-cell threshold.
    /// </summary>
    public const int BIG_TSHAPE_SIZE = 7;
    public const int FIVE_ROW_SIZE = 5;
    public const int SIX_ROW_SIZE = 6;

		/// <summary>
		/// Adds cb[x, y] only when it lies inside both dimensions and holds a piece; out-of-range
		/// or empty cells return false and leave the list alone.
		/// </summary>
		protected static bool TryToAddPiece(int x, int y, GamePiece[,] cb, List<GamePiece> pieces)
		{
			if(x < 0 || x >= cb.GetLength(0))
				return false;

			if(y < 0 || y >= cb.GetLength(1))
				return false;

			GamePiece gp = cb [x, y];
			if(gp == null)
				return false;

			pieces.Add (gp);
			return true;
		}

		/// <summary>
		/// L with its corner at gp, two cells toward +x and two toward -y. The offsets are
		/// distinct, so reaching five pieces means every cell is filled. For example, gp at x = 9
		/// on a 10-wide board loses both +x cells, leaves 3 pieces, and the list is cleared.
		/// </summary>
		public static bool FindLShape_Rotation0(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
			pieces.Clear ();

			TryToAddPiece (gp.X, gp.Y, cb, pieces);
			TryToAddPiece (gp.X + 1, gp.Y, cb, pieces);
			TryToAddPiece (gp.X + 2, gp.Y, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 1, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 2, cb, pieces);

			if(pieces.Count < FIVE_ROW_SIZE)
				pieces.Clear ();

			return pieces.Count > 0;
		}

		/// <summary>
		/// Arms run toward -x and -y.
		/// </summary>
		public static bool FindLShape_Rotation1(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
			pieces.Clear ();

			TryToAddPiece (gp.X, gp.Y, cb, pieces);
			TryToAddPiece (gp.X - 1, gp.Y, cb, pieces);
			TryToAddPiece (gp.X - 2, gp.Y, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 1, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 2, cb, pieces);

			if(pieces.Count < FIVE_ROW_SIZE)
				pieces.Clear ();

			return pieces.Count > 0;
		}

		/// <summary>
		/// Arms run toward -x and +y.
		/// </summary>
		public static bool FindLShape_Rotation2(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
			pieces.Clear ();

			TryToAddPiece (gp.X, gp.Y, cb, pieces);
			TryToAddPiece (gp.X - 1, gp.Y, cb, pieces);
			TryToAddPiece (gp.X - 2, gp.Y, cb, pieces);
			TryToAddPiece (gp.X, gp.Y + 1, cb, pieces);
			TryToAddPiece (gp.X, gp.Y + 2, cb, pieces);

			if(pieces.Count < FIVE_ROW_SIZE)
				pieces.Clear ();

			return pieces.Count > 0;
		}

		/// <summary>
		/// Arms run toward +x and +y.
		/// </summary>
		public static bool FindLShape_Rotation3(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
			pieces.Clear ();

			TryToAddPiece (gp.X, gp.Y, cb, pieces);
			TryToAddPiece (gp.X + 1, gp.Y, cb, pieces);
			TryToAddPiece (gp.X + 2, gp.Y, cb, pieces);
			TryToAddPiece (gp.X, gp.Y + 1, cb, pieces);
			TryToAddPiece (gp.X, gp.Y + 2, cb, pieces);

			if(pieces.Count < FIVE_ROW_SIZE)
				pieces.Clear ();

			return pieces.Count > 0;
		}

		/// <summary>
		/// T with gp in the middle of a three-cell bar along y (y-1..y+1) and a two-cell stem
		/// toward +x.
		/// </summary>
		public static bool FindTShape_Rotation0(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
			pieces.Clear ();

			TryToAddPiece (gp.X, gp.Y, cb, pieces);
			TryToAddPiece (gp.X + 1, gp.Y, cb, pieces);
			TryToAddPiece (gp.X + 2, gp.Y, cb, pieces);
			TryToAddPiece (gp.X, gp.Y + 1, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 1, cb, pieces);

			if(pieces.Count < FIVE_ROW_SIZE)
				pieces.Clear ();

			return pieces.Count > 0;
		}

		/// <summary>
		/// Bar along x (x-1..x+1), with the stem running two cells toward -y.
		/// </summary>
		public static bool FindTShape_Rotation1(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
			pieces.Clear ();

			TryToAddPiece (gp.X, gp.Y, cb, pieces);
			TryToAddPiece (gp.X + 1, gp.Y, cb, pieces);
			TryToAddPiece (gp.X - 1, gp.Y, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 1, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 2, cb, pieces);

			if(pieces.Count < FIVE_ROW_SIZE)
				pieces.Clear ();

			return pieces.Count > 0;
		}

		/// <summary>
		/// Bar along y, with the stem running two cells toward -x.
		/// </summary>
		public static bool FindTShape_Rotation2(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
			pieces.Clear ();

			TryToAddPiece (gp.X, gp.Y, cb, pieces);
			TryToAddPiece (gp.X - 1, gp.Y, cb, pieces);
			TryToAddPiece (gp.X - 2, gp.Y, cb, pieces);
			TryToAddPiece (gp.X, gp.Y + 1, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 1, cb, pieces);

			if(pieces.Count < FIVE_ROW_SIZE)
				pieces.Clear ();

			return pieces.Count > 0;
		}

		/// <summary>
		/// Bar along x, with the stem running two cells toward +y.
		/// </summary>
		public static bool FindTShape_Rotation3(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
			pieces.Clear ();

			TryToAddPiece (gp.X, gp.Y, cb, pieces);
			TryToAddPiece (gp.X - 1, gp.Y, cb, pieces);
			TryToAddPiece (gp.X + 1, gp.Y, cb, pieces);
			TryToAddPiece (gp.X, gp.Y + 1, cb, pieces);
			TryToAddPiece (gp.X, gp.Y + 2, cb, pieces);

			if(pieces.Count < FIVE_ROW_SIZE)
				pieces.Clear ();

			return pieces.Count > 0;
		}
  
    /// <summary>
    /// Seven-cell T: a five-cell bar along y centred on gp (y-2..y+2) and a two-cell stem toward
    /// +x, all of which must be present.
    /// </summary>
    public static bool FindBigTShape_Rotation0(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
    {
      pieces.Clear ();

      TryToAddPiece (gp.X, gp.Y, cb, pieces);
      TryToAddPiece (gp.X + 1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X + 2, gp.Y, cb, pieces);
      TryToAddPiece (gp.X, gp.Y + 1, cb, pieces);
      TryToAddPiece (gp.X, gp.Y + 2, cb, pieces);
      TryToAddPiece (gp.X, gp.Y - 1, cb, pieces);
      TryToAddPiece (gp.X, gp.Y - 2, cb, pieces);

      if(pieces.Count < BIG_TSHAPE_SIZE)
				pieces.Clear ();

      return pieces.Count > 0;
    }

		/// <summary>
		/// Five-cell bar along x centred on gp, with the stem two cells toward -y.
		/// </summary>
		public static bool FindBigTShape_Rotation1(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
    {
      pieces.Clear ();

      TryToAddPiece (gp.X, gp.Y, cb, pieces);
      TryToAddPiece (gp.X+1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X+2, gp.Y, cb, pieces);
      TryToAddPiece (gp.X-1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X-2, gp.Y, cb, pieces);
      TryToAddPiece (gp.X, gp.Y - 1, cb, pieces);
      TryToAddPiece (gp.X, gp.Y - 2, cb, pieces);

      if(pieces.Count < BIG_TSHAPE_SIZE)
				pieces.Clear ();

      return pieces.Count > 0;
    }

		/// <summary>
		/// Five-cell bar along y, with the stem two cells toward -x.
		/// </summary>
		public static bool FindBigTShape_Rotation2(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
    {
      pieces.Clear ();

      TryToAddPiece (gp.X, gp.Y, cb, pieces);
      TryToAddPiece (gp.X - 1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X - 2, gp.Y, cb, pieces);
      TryToAddPiece (gp.X, gp.Y + 1, cb, pieces);
      TryToAddPiece (gp.X, gp.Y + 2, cb, pieces);
      TryToAddPiece (gp.X, gp.Y - 1, cb, pieces);
      TryToAddPiece (gp.X, gp.Y - 2, cb, pieces);

      if(pieces.Count < BIG_TSHAPE_SIZE)
				pieces.Clear ();

      return pieces.Count > 0;
    }

		/// <summary>
		/// Five-cell bar along x, with the stem two cells toward +y.
		/// </summary>
		public static bool FindBigTShape_Rotation3(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
    {
      pieces.Clear ();

      TryToAddPiece (gp.X, gp.Y, cb, pieces);
      TryToAddPiece (gp.X+1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X+2, gp.Y, cb, pieces);
      TryToAddPiece (gp.X-1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X-2, gp.Y, cb, pieces);
      TryToAddPiece (gp.X, gp.Y + 1, cb, pieces);
      TryToAddPiece (gp.X, gp.Y + 2, cb, pieces);

      if(pieces.Count < BIG_TSHAPE_SIZE)
				pieces.Clear ();

      return pieces.Count > 0;
    }

		/// <summary>
		/// Straight line of five along y centred on gp, from y-2 through y+2.
		/// </summary>
		public static bool FindFiveRowShape_Rotation0(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
			pieces.Clear ();

			TryToAddPiece (gp.X, gp.Y, cb, pieces);
			TryToAddPiece (gp.X, gp.Y + 1, cb, pieces);
			TryToAddPiece (gp.X, gp.Y + 2, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 1, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 2, cb, pieces);

			if(pieces.Count < FIVE_ROW_SIZE)
				pieces.Clear ();

			return pieces.Count > 0;
		}
    
    /// <summary>
    /// Straight line of five along x, from x-2 through x+2.
    /// </summary>
    public static bool FindFiveRowShape_Rotation1(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
      pieces.Clear ();

      TryToAddPiece (gp.X, gp.Y, cb, pieces);
      TryToAddPiece (gp.X + 1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X + 2, gp.Y, cb, pieces);
      TryToAddPiece (gp.X - 1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X - 2, gp.Y, cb, pieces);

			if(pieces.Count < FIVE_ROW_SIZE)
				pieces.Clear ();

      return pieces.Count > 0;
    }
    
    /// <summary>
    /// Line of six along y that is not centred: three cells on the -y side and two on the +y side,
    /// so the run covers y-3 through y+2.
    /// </summary>
    public static bool FindSixRowShape_Rotation0(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
      pieces.Clear ();

      TryToAddPiece (gp.X, gp.Y, cb, pieces);
      TryToAddPiece (gp.X, gp.Y + 1, cb, pieces);
      TryToAddPiece (gp.X, gp.Y + 2, cb, pieces);
      TryToAddPiece (gp.X, gp.Y - 1, cb, pieces);
      TryToAddPiece (gp.X, gp.Y - 2, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 3, cb, pieces);

			if(pieces.Count < SIX_ROW_SIZE)
				pieces.Clear ();

      return pieces.Count > 0;
    }
    
    /// <summary>
    /// Line of six along x from x-2 through x+3, with the extra cell on the +x side.
    /// </summary>
    public static bool FindSixRowShape_Rotation1(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
    {
      pieces.Clear ();

      TryToAddPiece (gp.X, gp.Y, cb, pieces);
      TryToAddPiece (gp.X - 1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X - 2, gp.Y, cb, pieces);
      TryToAddPiece (gp.X + 1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X + 2, gp.Y, cb, pieces);
			TryToAddPiece (gp.X + 3, gp.Y, cb, pieces);

			if(pieces.Count < SIX_ROW_SIZE)
				pieces.Clear ();

      return pieces.Count > 0;
    }
    
    /// <summary>
    /// Plus sign of five with gp in the centre and one neighbour in each direction; it shares the
    /// five-cell threshold with the straight line.
    /// </summary>
    public static bool FindCrossShape_Rotation0(GamePiece gp, List<GamePiece> pieces, GamePiece[,] cb)
		{
      pieces.Clear ();

      TryToAddPiece (gp.X, gp.Y, cb, pieces);
      TryToAddPiece (gp.X + 1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X - 1, gp.Y, cb, pieces);
      TryToAddPiece (gp.X, gp.Y + 1, cb, pieces);
			TryToAddPiece (gp.X, gp.Y - 1, cb, pieces);

			if(pieces.Count < FIVE_ROW_SIZE)
				pieces.Clear ();

      return pieces.Count > 0;
    }
  }
}
