using MysteryMatch.MedForces;

namespace GameGeneral.Data.JSON
{
    /// <summary>
    /// One effect of a medallion force as read from forces.json.
    /// </summary>
    public class MedEffectDesc
    {
        public MedEffectType EffectId = MedEffectType.ME_EMPTY;

        /// <summary>
        /// One value, or one value per bucket for the bucket modes of rune removal.
        /// </summary>
        public int[] Strength = new int[0];

        public int Mode;
        public int Option;

        /// <summary>
        /// The player picks a piece (and so a colour) before the effect runs.
        /// </summary>
        public bool ChooseColor;

        /// <summary>
        /// Out-of-queue effects are taken alongside the first regular effect of the list.
        /// </summary>
        public bool OutOfQueue;
    }
}
