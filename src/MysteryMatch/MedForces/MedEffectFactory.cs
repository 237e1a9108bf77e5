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
        /// Rune removal, mark adding and the forest pass get their own effects; every other kind
        /// gets a plain MedallionEffect, which only moves the queue on.
        /// </summary>
        public MedallionEffect CreateEffect(MedEffectType effectId, int[] strength, int mode, int option, bool chooseColor)
        {
            switch (effectId)
            {
                case MedEffectType.ME_RUNE_REMOVE:
                    return new RuneRemoveEffect(mBoard, effectId, strength, mode, option, chooseColor);
                case MedEffectType.ME_MARK_ADD:
                case MedEffectType.ME_FIREFLY_ADD:
                case MedEffectType.ME_LIZARD_ADD:
                case MedEffectType.ME_BUTTON_ADD:
                    return new TileMarkAddEffect(mBoard, effectId, strength, mode, option, chooseColor);
                case MedEffectType.ME_PASS_FOREST:
                    return new ForestPassEffect(mBoard, effectId, strength, mode, option, chooseColor);
                default:
                    return new MedallionEffect(mBoard, effectId, strength, mode, option, chooseColor);
            }
        }
    }
}
