/*
 * Names the effect kinds with fixed integer codes 0 to 22; the rune, firefly, lizard and button
 * entries each form one contiguous block.
 */
namespace MysteryMatch.MedForces
{
	public enum MedEffectType
	{
		/// <summary>
		/// Being zero, this is the value default(MedEffectType) and any unassigned field of this
		/// type hold.
		/// </summary>
		ME_EMPTY = 0,
		ME_MEDALLION_RESET = 1,
		ME_RUNE_MOVE = 2,
		ME_RUNE_ADD = 3,
		ME_RUNE_REMOVE = 4,
		ME_RUNE_MATCH = 5,
		ME_MARK_ADD = 6,
		ME_PASS_FOREST = 7,
		ME_FIREFLY_ADD = 8,
		ME_FIREFLY_MOVE = 9,
		ME_FIREFLY_GATHER = 10,
		ME_FIREFLY_CHANGE = 11,
		ME_LIZARD_ADD = 12,
		ME_LIZARD_MOVE = 13,
		ME_LIZARD_GATHER = 14,
		ME_LIZARD_CHANGE = 15,
		ME_BUTTON_ADD = 16,
		ME_BUTTON_MOVE = 17,
		ME_BUTTON_GATHER = 18,
		ME_BUTTON_CHANGE = 19,
		ME_BUTTON_RESTORE = 20,
		ME_BUTTON_MOVERUNE = 21,
		ME_UNKNOWN = 22
	}
}
