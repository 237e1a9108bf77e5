using MysteryMatch;

namespace MysteryMatch.MedForces
{
    /// <summary>
    /// Passes into the forest Strength times, while the level has passes left; each pass is a
    /// ForestPassTask. Then the next effect is dequeued.
    /// </summary>
    public class ForestPassEffect : MedallionEffect
    {
        public ForestPassEffect(LevelBoard board, MedEffectType effectType, int[] strength, int mode, int option, bool chooseColor)
            : base(board, effectType, strength, mode, option, chooseColor)
        {
        }

        public override void ApplyWithColor()
        {
            for (int i = 0; i < Strength; i++)
            {
                mBoard.TryToPassForest();
            }

            base.ApplyWithColor();
        }
    }
}
