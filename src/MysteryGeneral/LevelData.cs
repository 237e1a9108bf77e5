/*
 * Data holders for one puzzle level as parsed from JSON: per-tile placement and spawn settings,
 * screen resolution pairs, and the level's size, turn limit, win conditions, bonus, medallion and
 * refill settings. Once parsed, the per-piece arrays have PIECE_COUNT entries.
 */
namespace MysteryGeneral
{
    public class TileData
    {
        public int x;
        public int y;

        public int value;
        public int blocker;
        /// <summary>
        /// ParseLevelData also sets this to 100 when a tile omits prob.
        /// </summary>
        public int prob = 100; //probability of spawn, 0- 100 (percentage)
     
		/// <summary>
		/// Packed digit flags. ParseSpawnInfo splits the hundreds, tens and ones into three
		/// booleans.
		/// </summary>
		public int spawn;

        public TileData(int x, int y, int value)
        {
            this.x = x;
            this.y = y;
            this.value = value;
        }
    }


    public class ScreenResolutionData
    {
        public int Width;
        public int Height;
        public ScreenResolutionData(int w, int h)
        {
            Width = w;
            Height = h;
        }
    }

    public class LevelData
    {
        /// <summary>
        /// ParseLevelData pads shorter possibilities and flag arrays up to this count, and keeps
        /// longer ones whole.
        /// </summary>
        public const int PIECE_COUNT = 7;
        
        public string levelName;
        public string folderName;
        
        public int width;
        public int height;
        
        public int turnsLimit;

        public string refillCheatValues;

        public int[] possibilities = new int[PIECE_COUNT];

        //$light sources
        public bool firefliesActive;
        public int firefliesMinValue;
        public int firefliesMaxValue;

		public bool lizardsActive;
		public int lizardsMinValue;
		public int lizardsMaxValue;

        //$magic artifacts
        public bool medallionActive;
        public bool marksButtonsActive;
        public int marksButtonsMinValue;
        public int marksButtonsMaxValue;

        //$bonus activation
		public int forestPassCount;
        public int lastMoveBonusCount;
        public int lastMoveCyclesMin;
        public int lastMoveCyclesMax;


        public bool[] firefliesSpawnColors = new bool[PIECE_COUNT];
        public bool[] lizardsSpawnColors = new bool[PIECE_COUNT];
        public bool[] marksButtonsSpawnColors = new bool[PIECE_COUNT];

        public string lastMoveBonusTypes = string.Empty;

        //$win conditions

        public int mainWinConditionType01;
        public int mainWinConditionType02;

        public int mainWinConditionValue01;
        public int mainWinConditionValue02;


        public int secondWinConditionType01;
        public int secondWinConditionType02;

        public int secondWinConditionValue01;
        public int secondWinConditionValue02;

        public bool bonusPermitted = true;

        /// <summary>
        /// ParseLevelData sets this to PIECE_COUNT when it is absent, which is one past the last
        /// index of the per-piece arrays.
        /// </summary>
        public int medallionStartColor;

        public string diaryText = string.Empty;

        public bool[] medallionColors = new bool[PIECE_COUNT];

        public bool boostersAvailable = true;
        public bool inventoryAvailable = true;

        /// <summary>
        /// This is -1 here and also when the level omits the key. GameConfig has its own
        /// DustCostPerTurn.
        /// </summary>
        public int DustCostPerTurn = -1;
        
        

        /// <summary>
        /// Taken from the JSON only when it has exactly 70 entries. Otherwise ParseLevelData
        /// supplies its built-in 70-entry table.
        /// </summary>
        public string[] RefillConfigItems;

        public string RefillDeviatMax;
        public string RefillDeviatMultiplier;


        public TileData[] tiles;
    }

}
