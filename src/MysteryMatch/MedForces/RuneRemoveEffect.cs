using MysteryMatch;

namespace MysteryMatch.MedForces
{
    /// <summary>
    /// Removes runes from the board through a RuneRemoveTask; the task dequeues the next effect
    /// when it ends.
    /// </summary>
    public class RuneRemoveEffect : MedallionEffect
    {
        public RuneRemoveEffect(LevelBoard board, MedEffectType effectType, int[] strength, int mode, int option, bool chooseColor)
            : base(board, effectType, strength, mode, option, chooseColor)
        {
        }

        /// <summary>
        /// The strength of one bucket of modes 4 and 5 (0 random colour, 1 medallion colour,
        /// 2 important colours); a missing bucket gives 0.
        /// </summary>
        public int GetStrengthAt(int bucket)
        {
            if (bucket < 0 || bucket >= mStrength.Length)
            {
                return 0;
            }

            return mStrength[bucket];
        }

        /// <summary>
        /// Queues the removal; the colour is Unknown and the piece null unless the player picked one.
        /// </summary>
        public override void ApplyWithColor()
        {
            mBoard.AddDelayedTask(new RuneRemoveTask(mBoard, this, mChosenColor, mChosenPiece));
        }
    }
}
