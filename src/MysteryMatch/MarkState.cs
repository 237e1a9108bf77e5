namespace MysteryMatch
{
	/// <summary>
	/// Life of a tile mark, from creation to its release into the pool.
	/// </summary>
	public enum MarkState
	{
		MARK_CREATED = 0,
		MARK_INITED = 1,
		MARK_ONPIECE = 2,
		MARK_IDLING = 3,
		MARK_REMOVING = 4,
		MARK_RELEASED = 5
	}
}
