namespace MysteryMatch
{
	/// <summary>
	/// Background music; UNDEFINED means silence.
	/// </summary>
	public enum MusicTrack
	{
		UNDEFINED = 0,
		MUSIC_MAP = 1,
		MUSIC_BOARD = 2
	}
}
