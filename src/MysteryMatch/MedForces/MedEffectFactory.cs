using MysteryMatch;

namespace MysteryMatch.MedForces
{
    /// <summary>
    /// Creates medallion effects for one board from forces.json effect descriptors.
    /// </summary>
    public class MedEffectFactory
    {
        protected LevelBoard mBoard;

        public MedEffectFactory(LevelBoard board)
        {
            mBoard = board;
        }

        /// <summary>
        /// Rune removal gets its own effect; every other kind gets a plain MedallionEffect, which
        /// only moves the queue on.
        /// </summary>
        public MedallionEffect CreateEffect(MedEffectType effectId, int[] strength, int mode, int option, bool chooseColor)
        {
            switch (effectId)
            {
                case MedEffectType.ME_RUNE_REMOVE:
                    return new RuneRemoveEffect(mBoard, effectId, strength, mode, option, chooseColor);
                default:
                    return new MedallionEffect(mBoard, effectId, strength, mode, option, chooseColor);
            }
        }
    }
}
