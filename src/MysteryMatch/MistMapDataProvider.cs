/*
 * Adapts MistMap's grid to the queries AStar makes: which cells are passable, the cost between
 * cells, the map width, and that diagonal moves are off.
 */
using UnityEngine;
using Pathfinder;
using MysteryGeneral;

namespace MysteryMatch 
{
public class MistMapDataProvider : IMapDataProvider 
{
	public const int PATH_VERTICAL_COST = 10;

	protected MistMap mMap;

	// ===========================================================
	// 	PUBLIC INTERFACE .
	// ===========================================================
	public MistMapDataProvider(MistMap mistMap)
	{
		mMap = mistMap;
	}


	#region IMapDataProvider implementation
	
	/// <summary>
	/// Cells sharing a row or a column cost 10; any other pair costs 0.
	/// </summary>
	public int getCostBetweenNodes(Position2D a, Position2D b)
	{
		if (a.x == b.x || a.y == b.y)
			return PATH_VERTICAL_COST;

		return 0;	// free move
	}


	/// <summary>
	/// Off-grid and empty cells block. The current path target passes even when locked, while other
	/// level tiles with a name and no stars block, so a path can end on a locked level but never
	/// cross one.
	/// </summary>
	public bool isNodeAvailable(int x, int y)
	{
		MistMapTile tile = mMap.GetTile(x, y);
		if (tile == null)
			return false;

		if (tile.TileValue == MistyTileValue.MT_EMPTY)
			return false;

		if (tile.TileValue == MistyTileValue.MT_LEVEL && mMap.PathTargetTile == tile)
			return true;

		// - check if case 'locked'
		if (tile.TileValue == MistyTileValue.MT_LEVEL && string.IsNullOrEmpty(tile.LocLevelName) == false
			&& tile.ProgressStarsCount < 1)
			return false;

		return true;
	}

	public int getMapSizeX()
	{
		return mMap.MapWidth;
	}

	public bool allowDiagonalMove()
	{
		return false;
	}

	#endregion
}
}
