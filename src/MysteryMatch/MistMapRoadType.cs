namespace MysteryMatch
{
	/// <summary>
	/// Road pieces of the misty way; ROAD_nn is nn - 1 and indexes the road prefabs.
	/// </summary>
	public enum MistMapRoadType
	{
		ROAD_01 = 0,
		ROAD_02 = 1,
		ROAD_03 = 2,
		ROAD_04 = 3,
		ROAD_05 = 4,
		ROAD_06_LEFT = 5,
		ROAD_07_LEFT = 6,
		ROAD_08_RIGHT = 7,
		ROAD_09_RIGHT = 8,
		ROAD_10 = 9,
		ROAD_11_HORZ = 10,
		ROAD_12_VERT = 11
	}
}
