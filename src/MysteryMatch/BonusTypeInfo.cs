using UnityEngine;

namespace MysteryMatch
{
    /// <summary>
    /// A bonus type and its integer weight for random generation. Higher weights are picked more
    /// often.
    /// </summary>
    public class BonusTypeInfo
    {
        /// <summary>
        /// Тип бонуса
        /// </summary>
        public GamePiece.MatchValueType BonusType;
        /// <summary>
        /// Вес для случайной генерации
        /// </summary>
        public int Probability;

        public BonusTypeInfo(GamePiece.MatchValueType bonusType, int probability)
        {
            this.BonusType = bonusType;
            this.Probability = probability;
        }

    }
}
