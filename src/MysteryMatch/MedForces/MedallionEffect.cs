using MysteryMatch;

namespace MysteryMatch.MedForces
{
    /// <summary>
    /// One medallion effect from the queue that LevelBoard runs one by one. This base kind changes
    /// nothing on the board; it only hands over to the next queued effect.
    /// </summary>
    public class MedallionEffect
    {
        protected LevelBoard mBoard;
        protected MedEffectType mEffectType;
        protected int[] mStrength;
        protected int mMode;
        protected int mOption;
        protected bool mChooseColor;

        protected GamePiece.MatchValueType mChosenColor = GamePiece.MatchValueType.Unknown;
        protected GamePiece mChosenPiece;

        public MedallionEffect(LevelBoard board, MedEffectType effectType, int[] strength, int mode, int option, bool chooseColor)
        {
            mBoard = board;
            mEffectType = effectType;
            mStrength = strength != null ? strength : new int[0];
            mMode = mode;
            mOption = option;
            mChooseColor = chooseColor;
        }

        public int Mode { get { return mMode; } }

        /// <summary>
        /// The effect's size (pieces to remove, marks to add): the sum of all strength values.
        /// </summary>
        public int Strength
        {
            get
            {
                int total = 0;
                for (int i = 0; i < mStrength.Length; i++)
                {
                    total += mStrength[i];
                }
                return total;
            }
        }

        /// <summary>
        /// Runs the effect. An effect that needs a colour is parked on the board instead, and the
        /// board calls SetValueType and ApplyWithColor once the player picks a piece.
        /// </summary>
        public void Apply()
        {
            if (mChooseColor)
            {
                mBoard.SetDeferredMedEffect(this);
                mBoard.LevelBoardScreen.SetScreenMode(BoardScreenMode.BOARD_SCREEN_CHOOSE_COLOR);
                return;
            }

            ApplyWithColor();
        }

        /// <summary>
        /// Stores the colour and piece the player picked.
        /// </summary>
        public void SetValueType(GamePiece.MatchValueType valueType, GamePiece chosenPiece)
        {
            mChosenColor = valueType;
            mChosenPiece = chosenPiece;
        }

        /// <summary>
        /// Subclasses do their board work here and must end by calling
        /// board.DequeueMedallionEffects(). The base version only does that.
        /// </summary>
        public virtual void ApplyWithColor()
        {
            mBoard.DequeueMedallionEffects();
        }
    }
}
