namespace MysteryMatch
{
	/// <summary>
	/// What a tap on the board does: swap pieces (the default), pick a colour, or aim a booster.
	/// </summary>
	public enum BoardScreenMode
	{
		BOARD_SCREEN_SWITCH = 0,
		BOARD_SCREEN_CHOOSE_COLOR = 1,
		CHOOSE_BOOSTER_TARGET = 2
	}
}
