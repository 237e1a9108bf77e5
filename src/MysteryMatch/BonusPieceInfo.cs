namespace MysteryMatch
{
    /// <summary>
    /// A bonus piece to be placed on the board after a combo is removed: the bonus type and the
    /// tile it appears on (the combo's centre).
    /// </summary>
    public class BonusPieceInfo
    {
        public int x;
        public int y;
        public GamePiece.MatchValueType BonusType;

        public BonusPieceInfo(int x, int y, GamePiece.MatchValueType bonusType)
        {
            this.x = x;
            this.y = y;
            BonusType = bonusType;
        }
    }
}
