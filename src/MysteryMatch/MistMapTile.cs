/*
 * Represents one map cell: it holds its grid position, its kind (empty, road or level), its level
 * props and star count, and builds its own sprites as child objects. MistMap resets it with
 * ClearSprites, sets its kind through SetCrossroad or SetLocationBase, then calls the update
 * methods, which check the four neighbours through the map to choose road pieces. Star images show
 * level progress, and a mouse click is passed to the map to start a walk.
 */
using UnityEngine;
using MysteryGeneral;

namespace MysteryMatch 
{
/// <summary>
/// Values index LocRoadPrefabs directly, so that array must follow this order.
/// </summary>
public enum MistLocRoadType
{
	LOCROAD_01_HORZ = 0,
	LOCROAD_02_VERT = 1,
	LOCROAD_03_LEFT = 2,
	LOCROAD_04_RIGHT = 3,
	LOCROAD_05_BOTTOM = 4,
	LOCROAD_06_TOP = 5
}


public class MistMapTile : MonoBehaviour 
{
	public GameObject RoadSpriteParent;
	public GameObject LocBaseSpriteParent;
	public GameObject[] CrossroadsPrefabs;
	public GameObject LocationBasePrefab;

	public GameObject AvatarSpriteParent;
	public GameObject[] ProgressStarImages;


	// Location Roads parameters
	[Header("Location Roads")]
	public GameObject LocRoadParent;
	public GameObject[] LocRoadPrefabs;

	// Location Decor parameters
	[Header("Location Decor")]
	public GameObject LocDecorParent;
	public GameObject[] LocDecorPrefabs;


	protected MistMap mMap;
	protected int mX;
	protected int mY;

	/// <summary>
	/// Changed only by ClearSprites, SetCrossroad and SetLocationBase.
	/// </summary>
	protected MistyTileValue mTileValue;

	/// <summary>
	/// Set by MistMap.LoadMap; the level getters below read it and fall back to null, 0 and -1 when
	/// it is absent.
	/// </summary>
	public MistyTileProps TileProps = null;
	protected int mProgressStarsCount = 0;


	// ===========================================================
	// 	INTERFACE .
	// ===========================================================
	public MistyTileValue TileValue { get { return mTileValue; } }
	public int X 			{ get { return mX; } }
	public int Y 			{ get { return mY; } }
	public string LocLevelName { get { return (TileProps != null) ? TileProps.levelName : null; } }
	public int LocLevelId 	{ get { return (TileProps != null) ? TileProps.levelId : 0; } }
	/// <summary>
	/// The -1 fallback fails the range check in SetLocationDecor, so a tile without props gets no
	/// decor.
	/// </summary>
	public int LocDecorType { get { return (TileProps != null) ? TileProps.decorType : -1; } }

	public int ProgressStarsCount { get { return mProgressStarsCount; } }


	/// <summary>
	/// Must be called before the update methods, which find neighbours through the stored map.
	/// </summary>
	public void Init(MistMap map, int x, int y)
	{
		mMap = map;
		mX = x;
		mY = y;
	}

	// ===========================================================
	// 	INTERNALS .
	// ===========================================================

	public void ClearSprites()
	{
		// Resets the kind to empty, so neighbour checks treat this tile as absent until a kind is
		// set again.
		mTileValue = MistyTileValue.MT_EMPTY;

		ToolBox.CommonUtils.DeleteAllChildren(RoadSpriteParent);
		ToolBox.CommonUtils.DeleteAllChildren(LocBaseSpriteParent);

		ToolBox.CommonUtils.DeleteAllChildren(LocRoadParent);
		ToolBox.CommonUtils.DeleteAllChildren(LocDecorParent);
	}

	public void SetCrossroad()
	{
		mTileValue = MistyTileValue.MT_ROAD;

		// Places the first crossroad prefab; UpdateRoadTile may later swap it for a shaped piece.
		GameObject go = Object.Instantiate(CrossroadsPrefabs[0], Vector3.zero, Quaternion.identity);
		go.transform.SetParent(RoadSpriteParent.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
	}

	public void SetLocationBase()
	{
		mTileValue = MistyTileValue.MT_LEVEL;

		GameObject go = Object.Instantiate(LocationBasePrefab, Vector3.zero, Quaternion.identity);
		go.transform.SetParent(LocBaseSpriteParent.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
	}

	
	/// <summary>
	/// Unity calls this on mouse release over the tile's collider; the map decides whether a walk
	/// starts.
	/// </summary>
	void OnMouseUp()
	{
		Debug.Log("MistMap Tile clicked [" + mX + ":" + mY + "]");
		mMap.OnTileClicked(this);
	}

	public void AssignAvatar(GameObject avatar)
	{
	}


	public string Info { get { return "TILE [" + mX + ":" + mY + "]"; } }

	public void SetProgressStarsCount(int value)
	{
		mProgressStarsCount = value;
		// Shows the first value of the three star images: 2 turns on images 0 and 1 and hides
		// image 2, 0 hides all, and anything above 3 shows all three while the stored count keeps
		// the raw value. The array needs at least three entries.
		for (int i = 0; i < 3; i++) {
			ProgressStarImages[i].SetActive(i < value);
		}
	}



	// update road tile by its neighbour tiles
	public void UpdateRoadTile()
	{
		if (TileValue != MistyTileValue.MT_ROAD)
			return;

		// Y+1 counts as bottom and Y-1 as top; off-grid neighbours come back null and count as
		// absent.
		MistMapTile tileLeft = mMap.GetTile(X-1, Y);
		MistMapTile tileRight = mMap.GetTile(X+1, Y);
		MistMapTile tileBottom = mMap.GetTile(X, Y+1);
		MistMapTile tileTop = mMap.GetTile(X, Y-1);

		// Any non-empty neighbour, road or level, counts as connected.
		bool left = (tileLeft == null) ? false : (tileLeft.TileValue != MistyTileValue.MT_EMPTY);
		bool right = (tileRight == null) ? false : (tileRight.TileValue != MistyTileValue.MT_EMPTY);
		bool bottom = (tileBottom == null) ? false : (tileBottom.TileValue != MistyTileValue.MT_EMPTY);
		bool top = (tileTop == null) ? false : (tileTop.TileValue != MistyTileValue.MT_EMPTY);

		MistMapRoadType roadType = MistMapRoadType.ROAD_01;

		// THREE neighbour tiles
		if (left && right && top && !bottom)	roadType = MistMapRoadType.ROAD_02;
		if (left && right && !top && bottom)	roadType = MistMapRoadType.ROAD_03;
		if (!left && right && top && bottom)	roadType = MistMapRoadType.ROAD_04;
		if (left && !right && top && bottom)	roadType = MistMapRoadType.ROAD_05;
		if (!left && right && !top && bottom)	roadType = MistMapRoadType.ROAD_06_LEFT;
		if (!left && right && top && !bottom)	roadType = MistMapRoadType.ROAD_07_LEFT;
		if (left && !right && !top && bottom)	roadType = MistMapRoadType.ROAD_08_RIGHT;
		if (left && !right && top && !bottom)	roadType = MistMapRoadType.ROAD_09_RIGHT;

		// Later checks override earlier ones: no top and no bottom gives horizontal, and no left
		// and no right gives vertical, which also wins for an isolated tile. A tile with only a
		// left neighbour matches none of the shaped cases and ends horizontal.
		if (!top && !bottom)					roadType = MistMapRoadType.ROAD_11_HORZ;
		if (!left && !right)					roadType = MistMapRoadType.ROAD_12_VERT;

		// With all four neighbours no case matches, so ROAD_01 remains and the crossroad placed by
		// SetCrossroad is kept.
		if (roadType != MistMapRoadType.ROAD_01)
			SetRoadSprite(roadType);
	}

	protected void SetRoadSprite(MistMapRoadType roadType)
	{
		// The old piece is deleted first so only one road sprite remains.
		ToolBox.CommonUtils.DeleteAllChildren(RoadSpriteParent);

		// The enum value indexes CrossroadsPrefabs, so that array must follow the order of
		// MistMapRoadType.
		GameObject go = Object.Instantiate(CrossroadsPrefabs[(int)roadType], Vector3.zero, Quaternion.identity);
		go.transform.SetParent(RoadSpriteParent.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
	}



	// UPDATE LOCATION ROAD tile by its neighbour tiles
	public void UpdateLocationRoadTile()
	{
		if (TileValue != MistyTileValue.MT_LEVEL)
			return;

		MistMapTile tileLeft = mMap.GetTile(X-1, Y);
		MistMapTile tileRight = mMap.GetTile(X+1, Y);
		MistMapTile tileBottom = mMap.GetTile(X, Y+1);
		MistMapTile tileTop = mMap.GetTile(X, Y-1);

		bool left = (tileLeft == null) ? false : (tileLeft.TileValue != MistyTileValue.MT_EMPTY);
		bool right = (tileRight == null) ? false : (tileRight.TileValue != MistyTileValue.MT_EMPTY);
		bool bottom = (tileBottom == null) ? false : (tileBottom.TileValue != MistyTileValue.MT_EMPTY);
		bool top = (tileTop == null) ? false : (tileTop.TileValue != MistyTileValue.MT_EMPTY);

		// Cleared first because this call can add up to two pieces, one per axis.
		ToolBox.CommonUtils.DeleteAllChildren(LocRoadParent);

		// - determine road type for left & right -
		if (left && right)	AddLocationRoadSprite(MistLocRoadType.LOCROAD_01_HORZ);
		// Horizontal and vertical pieces are chosen independently; neighbours only on the left and
		// below give LOCROAD_03_LEFT plus LOCROAD_06_TOP, and an axis with no neighbours adds
		// nothing.
		if (left && !right)	AddLocationRoadSprite(MistLocRoadType.LOCROAD_03_LEFT);
		if (!left && right)	AddLocationRoadSprite(MistLocRoadType.LOCROAD_04_RIGHT);
		
		
		// - determine road type for top & bottom -
		if (top && bottom)	AddLocationRoadSprite(MistLocRoadType.LOCROAD_02_VERT);
		if (!top && bottom)	AddLocationRoadSprite(MistLocRoadType.LOCROAD_06_TOP);
		if (top && !bottom)	AddLocationRoadSprite(MistLocRoadType.LOCROAD_05_BOTTOM);
	}

	protected void AddLocationRoadSprite(MistLocRoadType roadType)
	{
		// The enum value indexes LocRoadPrefabs.
		GameObject go = Object.Instantiate(LocRoadPrefabs[(int)roadType], Vector3.zero, Quaternion.identity);
		go.transform.SetParent(LocRoadParent.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
	}




	// SET LOCATION DECOR ***
	public void SetLocationDecor(int decorType)
	{
		if (TileValue != MistyTileValue.MT_LEVEL)
			return;

		// Rejects the -1 from missing props and any type past the prefab array; existing decor is
		// not removed here but by ClearSprites on the next load.
		if (decorType < 0 || decorType >= LocDecorPrefabs.Length) 
			return;
		
		GameObject go = Object.Instantiate(LocDecorPrefabs[decorType], Vector3.zero, Quaternion.identity);
		go.transform.SetParent(LocDecorParent.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
	}





}
}
