/*
 * Names ten clip kinds with fixed integer codes, numbered 0 through 9.
 */
namespace MysteryMatch
{
	public enum SfxClipType
	{
		SFX_GEMMOVE_01 = 0,
		SFX_GEMMOVE_02 = 1,
		SFX_LIGHNING = 2,
		SFX_EXPLOSION = 3,
		SFX_COLORBOMB = 4,
		SFX_HYBRIDDARK = 5,
		SFX_MEDAL_CHARGE1 = 6,
		SFX_MEDAL_CHARGE2 = 7,
		SFX_CLICK = 8,
		SFX_STARTBUTTON = 9
	}
}
