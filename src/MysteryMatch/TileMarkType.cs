/*
 * Codes tile mark kinds 0 to 3; the default value is MARK_FIREFLY, not MARK_UNKNOWN.
 */
namespace MysteryMatch
{
	public enum TileMarkType
	{
		MARK_FIREFLY = 0,
		MARK_LIZARD = 1,
		MARK_BUTTON = 2,
		MARK_UNKNOWN = 3
	}
}
