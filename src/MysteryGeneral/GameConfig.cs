/*
 * Holds game-wide settings filled from the config JSON. Field initializers act as the defaults for
 * keys the file leaves out, and fractional values are kept as strings.
 */
namespace MysteryGeneral
{
    public class GameConfig
    {

        /// <summary>
        /// This is the only key ConvertToConfigJson reads without first checking that it exists.
        /// </summary>
        public string collapseTimeValues;

        /// <summary>
        /// ParseScreenResolutionData turns this into width and height pairs and skips entries that
        /// have no colon.
        /// </summary>
        public string ScreenResolutions = "800:480"; //resolyution string - "800:480;1024:768" //special parsing is needed

        public int ThreeComboReward = 5;

        public int SinglePieceReward = 1;
        public int FourComboReward = 10;
        public int TShapeComboReward = 15;
        public int LShapeComboReward = 20;
        public int FiveRowComboReward = 25;
        public int BigTShapeComboReward = 35;
        public int SixRowComboReward = 50;

        public int HintModeInvisColorValue = 128;

        public string MusicMaxVolume = "0.5";
        public string VideoPlaybackSpeed = "1.0";

        public string BoardFallDelayCoef = "0.3";
		public string BoardFallYOffsetCoef = "1.5";
        public bool ShowDebugControls = false;
        /// <summary>
        /// This field has no initializer. ConvertToConfigJson falls back to 300 when the key is
        /// missing, as it also does for RuneMoveEffectMoveTimeMillis.
        /// </summary>
        public int ReshuffleMoveTimeMillis;

        public bool TutorialEnabled = true;

        public string RemovePieceDivider = "3.0"; //for piece removal animation

        public string RemoveWiggleMotionMultiplier = "1.0";

        public int DustCostPerTurn = 1;

        public bool SaveTutorialCompletion = true;
        public int RoundMenuElementDurationMillis = 300;
        public int RoundMenuBackDurationMillis = 1000;

        public bool VisualDebugLogEnalbed = true;

        public int RuneMoveEffectMoveTimeMillis;

        public string Lang = "EN"; //localozation strings file name
        public bool AndroidFileLogEnabled = false;
    }
}
