namespace MysteryMatch
{
	/// <summary>
	/// Blocker layers on a tile; BLOCKER_SINGLE and BLOCKER_DOUBLE are other names of one and two layers.
	/// </summary>
	public enum BlockerTileType
	{
		BlockerNone = 0,
		BlockerOne = 1,
		BlockerTwo = 2,
		BLOCKER_SINGLE = BlockerOne,
		BLOCKER_DOUBLE = BlockerTwo
	}
}
