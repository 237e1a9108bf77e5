namespace MysteryMatch
{
	/// <summary>
	/// The board's play state; BoardController_Default is another name of Playfield.
	/// </summary>
	public enum BoardState
	{
		Undefined = 0,
		Playfield = 1,
		BoardController_Default = Playfield,
		Won = 2,
		Failed = 3,
		Closed = 4
	}
}
