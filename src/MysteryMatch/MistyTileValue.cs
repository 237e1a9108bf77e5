namespace MysteryMatch
{
	/// <summary>
	/// A misty-way tile as the mist files give it: nothing, a road, or a level.
	/// </summary>
	public enum MistyTileValue
	{
		MT_EMPTY = 0,
		MT_ROAD = 1,
		MT_LEVEL = 2
	}
}
