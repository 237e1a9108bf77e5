using MysteryMatch;

namespace MysteryMatch.MedForces
{
    /// <summary>
    /// Adds fireflies, lizards or buttons to the field: Strength marks of the effect's kind, kept
    /// for good when the mode is above zero. ME_MARK_ADD adds one of each active kind by mode.
    /// The marks' update task shows them; then the next effect is dequeued.
    /// </summary>
    public class TileMarkAddEffect : MedallionEffect
    {
        public TileMarkAddEffect(LevelBoard board, MedEffectType effectType, int[] strength, int mode, int option, bool chooseColor)
            : base(board, effectType, strength, mode, option, chooseColor)
        {
        }

        public override void ApplyWithColor()
        {
            if (mEffectType == MedEffectType.ME_MARK_ADD)
            {
                // Queues the marks' update tasks itself.
                mBoard.ApplyMarkAddEffect(mMode);
            }
            else
            {
                TileMarkType markType = mEffectType == MedEffectType.ME_FIREFLY_ADD ? TileMarkType.MARK_FIREFLY
                    : mEffectType == MedEffectType.ME_LIZARD_ADD ? TileMarkType.MARK_LIZARD
                    : TileMarkType.MARK_BUTTON;
                mBoard.AddTileMarkToField(markType, Strength, mMode > 0);
                mBoard.AddDelayedTask(new UpdateMarksTask(mBoard, markType, false));
            }

            base.ApplyWithColor();
        }
    }
}
