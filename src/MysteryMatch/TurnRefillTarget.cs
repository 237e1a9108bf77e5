/*
 * Codes refill targets 0 to 3; the default value is REFILL_AUTOMATCH.
 */
namespace MysteryMatch
{
	public enum TurnRefillTarget
	{
		REFILL_AUTOMATCH = 0,
		REFILL_BONUS = 1,
		REFILL_AUTOBONUS = 2,
		REFILL_MIN = 3,
	}
}
