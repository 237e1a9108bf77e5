/*
 * Codes float message kinds 0 to 17; colors occupy 0 to 6, the FLOAT_MESSAGE_ entries 14 to 16,
 * and FM_UNDEFINED is last.
 */
namespace ToolBox
{
	public enum FloatMessageType
	{
		FM_YELLOW = 0,
		FM_BLUE = 1,
		FM_VIOLET = 2,
		FM_GREEN = 3,
		FM_RED = 4,
		FM_CYAN = 5,
		FM_PINK = 6,
		FM_LIGHTING = 7,
		FM_BOOM = 8,
		FM_LEVEL_WON = 9,
		FM_LEVEL_FAIL = 10,
		FM_LASTTURN = 11,
		FM_LOCATION_UNAVAILABLE = 12,
		FM_NODUST = 13,
		FLOAT_MESSAGE_GOOD = 14,
		FLOAT_MESSAGE_WARNING = 15,
		FLOAT_MESSAGE_ERROR = 16,
		FM_UNDEFINED = 17
	}
}
