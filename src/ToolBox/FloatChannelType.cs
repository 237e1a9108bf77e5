/*
 * Codes two channels, 0 general and 1 board score; 0 is the default.
 */
namespace ToolBox
{
	public enum FloatChannelType
	{
		CHANNEL_GENERAL = 0,
		CHANNEL_BOARD_SCORE = 1,
	}
}
