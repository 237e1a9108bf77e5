/*
 * Builds a fixed 20 by 20 grid of tile objects once, refills it from map data on each load, and
 * walks an avatar along grid paths by scrolling the panels beneath it. A click asks AStar, fed by
 * a MistMapDataProvider over this grid, for a path from the current tile. MoveByPathTiles then
 * pops one position at a time and starts a scroll tween to it. Update polls that tween, and each
 * time it stops the next step is taken, until the emptied path may load a locked level. While a
 * walk runs, mPath stays non-null and new clicks are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Utils;
using MysteryGeneral;
using Pathfinder;

namespace MysteryMatch
{
public class MistMap : MonoBehaviour 
{
	/// <summary>
	/// Used for both width and height; the centring formula in CenterMapOnTile treats index 10 as
	/// the middle of this size.
	/// </summary>
	public const int MAP_SIZE = 20;

	// EXTERNAL REFERENCES ***
	public MapScreen MapScreenRef;

	public GameObject GridPanel;
	public GameObject BackgroundPanel;

	public GameObject MistMapTilePrefab;
	public GameObject MistMapAvatarPrefab;
	public GameObject AvatarParent;


	// PROTECTED ***
	protected int mMapWidth;
	protected int mMapHeight;
	protected MistMapTile[,] mTiles;

	protected GameObject mAvatar;
	/// <summary>
	/// Set by CenterMapOnTile to the tile the panels were last sent to, so it is also the avatar's
	/// current tile and the start of the next path search.
	/// </summary>
	protected MistMapTile mTargetTile;  // target where avatar is moving
	protected MistMapDataProvider mMapDataProvider;
	/// <summary>
	/// Remaining path positions; null when no walk is in progress.
	/// </summary>
	protected LinkedList<Position2D> mPath;   // path tiles to move avatar
	/// <summary>
	/// Read by MistMapDataProvider.isNodeAvailable so the clicked tile counts as passable even when
	/// it is a locked level.
	/// </summary>
	protected MistMapTile mPathTargetTile;    // target tile to move avatar

	/// <summary>
	/// Kept so a new move can pause the running one, and polled by CheckTileArrived to detect
	/// arrival.
	/// </summary>
	protected Tween mGridPanelTween;
	protected Tween mBackPanelTween;



	// INTERFACE ***
	public int MapHeight 	{ get { return mMapHeight; } }
	public int MapWidth 	{ get { return mMapWidth; } }

	public MistMapTile PathTargetTile { get { return mPathTargetTile; } }


	// =================================================================================
	// 	<<MonoBehaviour>> INTERNALS
	// =================================================================================
	private void Update() 
	{ 
		// Polling each frame is what advances the path walk; no tween completion callback is used.
		CheckTileArrived();
	}




	// =================================================================================
	// 	INTERNALS
	// =================================================================================
	protected void CreateInitialTiles()
	{
		// Tiles are created only on the first load; later loads reuse them and ClearTiles resets
		// them.
		if (mTiles != null)
			return;

		mMapWidth = MAP_SIZE;
		mMapHeight = MAP_SIZE;
		mTiles = new MistMapTile[mMapWidth, mMapHeight];

		for (int x = 0; x < mMapWidth; x++)
		{
			for (int y = 0; y < mMapHeight; y++)
			{
				GameObject go = Object.Instantiate(MistMapTilePrefab, Vector3.zero, Quaternion.identity);
				go.transform.SetParent(GridPanel.transform);
				go.transform.localScale = Vector3.one;

				MistMapTile tile = go.GetComponent<MistMapTile>();
				mTiles[x, y] = tile;

				// Init must run before any road update, because tiles look up their neighbours
				// through the map reference stored here.
				tile.Init(this, x, y);

				go.name = "MistMapTile_" + x + "_" + y;	// for debugging in Hierarchy
			}
		}


	}


	// PROTECTED ***
	protected void ClearTiles()
	{
		for (int x = 0; x < mMapWidth; x++)
		{
			for (int y = 0; y < mMapHeight; y++)
			{
				MistMapTile tile = mTiles[x, y];
				tile.ClearSprites();
				tile.TileProps = null;
				tile.SetProgressStarsCount(0);
			}
		}
	}

	// load mist map on main Map Panel
	public void LoadMap(MistyWayData mistyData)
	{
		// Clearing runs on every load, even with null data, so each tile starts empty with no
		// props and no stars.
		CreateInitialTiles();
		ClearTiles();

		if (mistyData == null)
			return;

		// road & location tiles
		foreach (MistyTileData tileData in mistyData.tiles)
		{
			// Entries outside the grid are skipped rather than raising an index error.
			if (tileData.x < 0 || tileData.x >= mTiles.GetLength(0)
				|| tileData.y < 0 || tileData.y >= mTiles.GetLength(1))
				continue;

			MistMapTile tile = mTiles[ tileData.x, tileData.y ];
			// Only MT_ROAD and MT_LEVEL change a tile; any other value leaves it empty.
			MistyTileValue tileValue = (MistyTileValue) tileData.value;

			if (tileValue == MistyTileValue.MT_ROAD)
				tile.SetCrossroad();

			if (tileValue == MistyTileValue.MT_LEVEL)
				tile.SetLocationBase();
		}

		// tile props
		foreach (MistyTileProps lprop in mistyData.props)
		{
			if (lprop.x < 0 || lprop.x >= mTiles.GetLength(0)
				|| lprop.y < 0 || lprop.y >= mTiles.GetLength(1))
				continue;

			MistMapTile tile = mTiles[ lprop.x, lprop.y ];

			// Props are attached whatever the tile kind, but their level name, id and decor only
			// matter for MT_LEVEL tiles.
			tile.TileProps = lprop;
		}


		// update roads sprites
		for (int x = 0; x < mMapWidth; x++)
		{
			// This pass runs only after every tile kind is set, because each road or location
			// sprite depends on the final kinds of its four neighbours.
			for (int y = 0; y < mMapHeight; y++)
			{
				MistMapTile tile = mTiles[x, y];

				if (tile.TileValue == MistyTileValue.MT_ROAD)
				{
					tile.UpdateRoadTile();
				}
				else
				if (tile.TileValue == MistyTileValue.MT_LEVEL)
				{
					tile.UpdateLocationRoadTile();
					tile.SetLocationDecor(tile.LocDecorType);
				}
			}
		}
		// update roads END ***


		// teleport avatar & center map on start tile
		GetMapAvatar();

		// A start outside the grid gives null, so the map is not centred and mTargetTile keeps its
		// previous value.
		MistMapTile startTile = GetTile(mistyData.startX, mistyData.startY);
		if (startTile != null)
			CenterMapOnTile(startTile, true);

		// Created last; with null data the method returns earlier and any previous provider is
		// kept.
		mMapDataProvider = new MistMapDataProvider(this);
	}

	public void OnTileClicked(MistMapTile tile)
	{
		if (mPath != null)  // move to target
			return;

		// quick fix: disable pathfinding from 'locked' tile
		// ***
		if (mTargetTile != null)
		{
			// A walk may not start from a level tile that has a level name and no stars; the
			// avatar can enter such a tile as a path target but stays there until progress is set.
			if (mTargetTile.TileValue == MistyTileValue.MT_LEVEL)
			{
				if (mTargetTile.ProgressStarsCount < 1 && !string.IsNullOrEmpty(mTargetTile.LocLevelName))
				{
					MapScreenRef.GameBoardScreen.AddFloatText("Дороги нет (FAIL)", ToolBox.FloatMessageType.FLOAT_MESSAGE_ERROR, 1.0f, 0f, 0f, ToolBox.FloatChannelType.CHANNEL_GENERAL);
					return;
				}
			}
		}
		// ***

		// A start outside the grid leaves the avatar with no tile to walk from.
		if (mTargetTile == null)
			return;

		mPathTargetTile = tile;

		// The route runs from the current tile to the clicked one over cells the provider reports
		// as available, with orthogonal steps only.
		mPath = new AStar(new Position2D(mTargetTile.X, mTargetTile.Y), 
								new Position2D(tile.X, tile.Y), 
								mMapDataProvider).buildPath();

		// No route: mPath is reset so later clicks are accepted again.
		if (mPath.Count == 0)
		{
			MapScreenRef.GameBoardScreen.AddFloatText("Дороги нет", ToolBox.FloatMessageType.FLOAT_MESSAGE_ERROR, 1.0f, 0f, 0f, ToolBox.FloatChannelType.CHANNEL_GENERAL);
			mPath = null;
			return;
		}

		MoveByPathTiles();
	}

	protected void MoveByPathTiles()
	{
		if (mPath == null)
			return;

		// The walk ends here: mPath is cleared before OnPathEndReached so a level load or a new
		// click starts from an idle state.
		if (mPath.Count == 0)
		{
			mPath = null;
			OnPathEndReached();
			return;
		}

		// Each finished tween consumes one position, so the walk advances one tile per tween.
		Position2D p = mPath.First.Value;
		mPath.RemoveFirst();

		CenterMapOnTile(GetTile(p.x, p.y), false);
	}


	protected void CenterMapOnTile(MistMapTile tile, bool moveFast)
	{
		// Pausing the old tweens keeps them from moving the same transforms as the new ones.
		if (mGridPanelTween != null)
			mGridPanelTween.Pause();

		if (mBackPanelTween != null)
			mBackPanelTween.Pause();

		// Places the tile at panel origin with 200 units per tile: X 10 gives -100, X 0 gives
		// 1900, X 19 gives -1900.
		float x = -100 - (tile.X-10)*200;
		float y = -100 - (tile.Y-10)*200;

		Vector3 toPos = new Vector3(x, y, 0); 

		float distance = Vector3.Distance(GridPanel.transform.localPosition, toPos);
		float speedFactor = (moveFast == true) ? 0.01f : 0.25f;
		// Duration scales with distance in tiles: one tile (200 units) takes 0.25 s on a walk step
		// and 0.01 s on a fast jump, so the load-time centring is almost instant.
		float animshortTime = (distance / 200.0f) * speedFactor;
		mGridPanelTween = GridPanel.transform.DOLocalMove(toPos, animshortTime);
		// The background always takes 0.25 s whatever the distance; arrival is judged by the grid
		// tween alone.
		mBackPanelTween = BackgroundPanel.transform.DOLocalMove(toPos, 0.25f);

		mTargetTile = tile;
	}


	public MistMapTile GetTile(int x, int y)
	{
		// Returns null before the first load and for off-grid coordinates; edge tiles rely on this
		// when checking neighbours.
		if (mTiles == null)
			return null;

		if (x < 0 || x >= mTiles.GetLength(0)
			|| y < 0 || y >= mTiles.GetLength(1))
			return null;

		return mTiles[ x, y ];
	}

	protected GameObject GetMapAvatar()
	{
		// Created once under AvatarParent at its local origin and reused on later loads.
		if (mAvatar == null)
		{
			mAvatar = Object.Instantiate(MistMapAvatarPrefab, Vector3.zero, Quaternion.identity);
			mAvatar.transform.SetParent(AvatarParent.transform);
			mAvatar.transform.localScale = Vector3.one;
			mAvatar.transform.localPosition = Vector3.zero;
		}

		return mAvatar;
	}



	protected void CheckTileArrived()
	{
		if (mGridPanelTween == null)
			return;

		// IsPlaying turns false when the tween completes or is paused; the reference is dropped so
		// each arrival is handled once, and after the load-time centring MoveByPathTiles finds no
		// path and does nothing.
		if (mGridPanelTween.IsPlaying() == false)
		{
			Debug.Log("ARRIVE TO TILE -- " + mTargetTile.Info);

			mGridPanelTween = null;
			MoveByPathTiles();
		}
	}


	protected void OnPathEndReached()
	{
		if (mTargetTile != null)
		{
			// Only a locked level tile, one with a level name and no stars, starts a level load
			// when reached.
			if (mTargetTile.TileValue == MistyTileValue.MT_LEVEL 
				&& string.IsNullOrEmpty(mTargetTile.LocLevelName) == false
				&& mTargetTile.ProgressStarsCount < 1)
			{
				MapScreenRef.GameBoardScreen.AddFloatText("LoadLevel on MistMap: " + mTargetTile.LocLevelName, ToolBox.FloatMessageType.FLOAT_MESSAGE_WARNING, 1.0f, 0f, 0f, ToolBox.FloatChannelType.CHANNEL_GENERAL);
				MapScreenRef.LoadLevelByShortName( mTargetTile.LocLevelName, mTargetTile.LocLevelId );
			}
		}
	}


	/// <summary>
	/// Updates every level tile with this id; before the first load width and height are zero, so
	/// nothing runs.
	/// </summary>
	public void SetLevelProgress(int levelId, int starsCount)
	{
		for (int x = 0; x < mMapWidth; x++)
		{
			for (int y = 0; y < mMapHeight; y++)
			{
				MistMapTile tile = mTiles[x, y];
				if (tile.TileValue == MistyTileValue.MT_LEVEL && tile.LocLevelId == levelId)
				{
					tile.SetProgressStarsCount(starsCount);
				}
			}
		}
	}




}
}
