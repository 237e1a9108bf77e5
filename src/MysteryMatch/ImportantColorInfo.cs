namespace MysteryMatch
{
    /// <summary>
    /// Why one colour matters right now: one flag per goal counter that still needs it, and one
    /// for the charging medallion.
    /// </summary>
    public class ImportantColorInfo
    {
        /// <summary>
        /// The board has at most four goal counters (main 1-2, second 1-2).
        /// </summary>
        public const int REASONS_COUNT = 4;

        /// <summary>
        /// Indexed like the board's list of active goal counters.
        /// </summary>
        public bool[] Reasons = new bool[REASONS_COUNT];

        /// <summary>
        /// The colour is the medallion's colour and the medallion is charging.
        /// </summary>
        public bool MedReason;

        public void Reset()
        {
            for (int index = 0; index < Reasons.Length; index++)
            {
                Reasons[index] = false;
            }
            MedReason = false;
        }

        /// <summary>
        /// True when an unfinished goal needs the colour.
        /// </summary>
        public bool IsImportantByReasons
        {
            get
            {
                for (int index = 0; index < Reasons.Length; index++)
                {
                    if (Reasons[index])
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when a goal or the medallion needs the colour.
        /// </summary>
        public bool IsImportant
        {
            get { return MedReason || IsImportantByReasons; }
        }
    }
}
