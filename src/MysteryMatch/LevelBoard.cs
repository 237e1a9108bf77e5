using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using ToolBox;
using UnityEngine;
using Utils;
using WCT = MysteryGeneral.WinConditionType;
using MysteryMatch.MedForces;
using GameGeneral.Managers;

namespace MysteryMatch
{
    public class LevelBoard : MonoBehaviour
    {
        public BoardScreen LevelBoardScreen;

        public GameObject TilePrefab;

        public GameObject GeneralPiecePrefab;

        public GameObject TileMarkPrefab;

        public BoardMedallion Medallion;

        public Gui.DebugCheatPanel CheatPanelRef;

        [HideInInspector]
        public MysteryGeneral.GameConfig GameConfigData;

        protected BoardTile[,] mTiles; // data is here

        // used for animations
        protected float[] mColumnCollapseDelays;
        protected const int REFILL_MAX = 100;
        protected const int BOARD_MAX_SIZE = 121;
        protected BoardFillData[] mFillSlots;
        protected float[] mColumnCollapseSpeedValues = new float[] { 0.05f, 0.07f, 0.09f, 0.11f, 0.13f, 0.15f };
        public float SwapTime = 0.2f;
        protected float FallDelayCoef = 0.3f;
        protected float FallFalseYOffsetCoef = 1.5f;
        protected float RemovePieceDivider = 3f;
        public int RefillInterruptInterval = 10;
        // end region

        // Board playfield parameters
        protected int mWidth = -1; // playfield width
        protected int mHeight = -1; // playfield height
        protected LevelSettings mLevelSettings;
        protected int mTurnsLeftCount; // passive, depends of turns decrement
        protected int mCurrentTurnNumber; // incrementing on each player turn
        protected int mCurrentTurnDink; // incrementing on each refill, reset on each turn
        protected int mTutorialTurnShown;
        protected int mScoreValue; // silver

        public int Height
        { get { return mHeight; } }
        public int Width
        { get { return mWidth; } }

        // Filling and refill parameters
        protected int[] mPiecePossibleList; // probabilities bar, length = REFILL_MAX
        protected float[] mColorPercentageTarget; //color percentage target
        protected LinkedList<int> mCumulativePieceColors = new LinkedList<int>();

        // Level configuration
        protected MysteryGeneral.LevelData mLevelData; // level parameters of current screen

        protected MatchFinder mMatchFinder; // module, finds matches on fill or shuffle

        public bool BonusPermitted
        { get { return mLevelData != null ? mLevelData.bonusPermitted : true; } }
        public bool InventoryAvailable
        { get { return mLevelData != null ? mLevelData.inventoryAvailable : true; } }
        public int MedallionStartColor
        { get { return mLevelData != null ? mLevelData.medallionStartColor : (int)GamePiece.MatchValueType.Unknown; } }
        public MatchFinder MatchFinder
        { get { return mMatchFinder; } }

        // STATE FLAGS
        // Option #1
        protected bool mPlayerInputEnabled = true;
        public bool PlayerInputEnabled
        { get { return mPlayerInputEnabled; } }

        // Option #2
        protected BoardTile mLastClickedTile; // previous clicked tile
        protected BoardTile mLastTargetTile; // previous target tile
        protected BoardTile mClickedTile; // currently clicked/touched tile
        protected BoardTile mTargetTile; // tile beging dragged to
        // Option #3
        protected bool mWinConditionsComplete = false;
        protected bool mMainWinConditionsComplete = false;

        [HideInInspector]
        public int ScoreValue
        { get { return mScoreValue; } }

        // Debug cheat fields
        protected int[] mRefillCheatValues = new int[1]; // values for debug cheat to forcing color refilling
        protected int mRefillCheatIndex;

        protected List<BonusTypeInfo> mLastMoveBonusTypes;
        protected List<GamePiece.MatchValueType> mLastMoveBonusTypeProbabilities;

        // Refill configurations
        protected RefillConfig mRefillConfig;
        public RefillConfig RefillCfg
        { get { return mRefillConfig; } }

        protected BoardState mBoardState = BoardState.Undefined;
        public BoardState CurState
        { get { return mBoardState; } }
        public int CurrentTurnNumber
        { get { return mCurrentTurnNumber; } }

        protected Queue<BoardDelayedTask> mDelayedTasksQueue = new Queue<BoardDelayedTask>();
        protected bool mLastTurnStarted = false;

        [HideInInspector]
        public BoardDelayedTask CurrentBoardDelayedTask = null;

        protected string mCurrentSessionLogFileName = string.Empty;

        // Tile Mark info
        protected int mCurFirefliesCount;
        protected int mCurLizardsCount;
        protected int mCurMarkButtonsCount;
        public List<TileMark> LiveTileMarks = new List<TileMark>();
        public int TileMarksBonusCount;

        protected bool mMarksButtonsSpawnAllowed = true; // set false for one turn when 5 green matched
        protected int mForestPassCountLeft; // if > 0 forest pass can be triggered

        // log fields
        protected int mPlayerMatchCounter;
        protected int mPlayerBonusCounter;
        protected int mPlayerBonusActivationCounter;
        protected int mTotalBonusActivationCounter;
        protected int mAutoMatchCounter;
        protected int mAutoBonusCounter;
        protected int mAutoMatchOnRefillCounter;
        protected int mAutoBonusOnRefillCounter;

        protected ImportantColorInfo[] mImportantColors;

        protected int[] mMedallionUsages = new int[] { 0, 0, 0 };
        protected Queue<MedallionEffect> mMedallionEffectsQueue = new Queue<MedallionEffect>();

        // Refill buffers
        protected float[] mDevCoefArr = new float[BoardStats.BASIC_COLORS_COUNT];
        protected List<GamePiece> mFillPieces = new List<GamePiece>();
        protected int[] mTempTargetChances = new int[] { 10, 10, 10, 10 };
        protected List<GamePiece.MatchValueType> mImportantColorsOnly = new List<GamePiece.MatchValueType>();

        // Match search buffers
        protected List<GamePiece> mBufferA1 = new List<GamePiece>();
        protected List<GamePiece> mBufferB1 = new List<GamePiece>();
        protected List<GamePiece> mBufferC1 = new List<GamePiece>();
        protected List<GamePiece> mBufferA2 = new List<GamePiece>();
        protected List<GamePiece> mBufferB2 = new List<GamePiece>();
        protected List<GamePiece> mBufferC2 = new List<GamePiece>();

        protected List<GamePiece> mRandomListPieces = new List<GamePiece>();
        protected List<ColorCountInfo> mReshuffleColorsBuf = new List<ColorCountInfo>();
        protected List<BoardTile> mProbabilityField = new List<BoardTile>();
        protected List<GamePiece> mMarksFilteredList = new List<GamePiece>();
        protected List<ScoreCounter> mScoreCounters = new List<ScoreCounter>();

        // Mark spawn points
        protected List<BoardTile> mSpawnPointsFireflies = new List<BoardTile>();
        protected List<BoardTile> mSpawnPointsLizards = new List<BoardTile>();
        protected List<BoardTile> mSpawnPointsButtons = new List<BoardTile>();

        protected GamePiece mCurHintOverGP;

        // DUST INCREMENTING & STATS
        protected int mRemoveAnimationCount;
        protected int mTotalDustScoreTemp;
        protected void ApplyDustScore(ComboInfo combo)
        {
            if (combo == null)
            {
                return;
            }
            if (combo.CenterItem == null)
            {
                return;
            }
            if (!combo.AddDustOnRemove)
            {
                return;
            }

            int inc = 0;
            Vector3 itemPos = combo.CenterItem.transform.position;
            GamePiece.MatchValueType itemType = combo.CenterItem.MatchValue;
            if (combo.Count == 3)
            {
                inc = GameConfigData.ThreeComboReward;
                mScoreValue += inc;
                DisplayDustMsg("DUST +" + inc + " by combo 3", "+" + inc, itemPos, itemType);
            }
            else if (combo.Count == 4)
            {
                inc = GameConfigData.FourComboReward;
                mScoreValue += inc;
                DisplayDustMsg("DUST +" + inc + " by combo 4", "+" + inc, itemPos, itemType);
            }
            else if (combo.BonusType == GamePiece.MatchValueType.Lightning)
            {
                inc = GameConfigData.LShapeComboReward;
                mScoreValue += inc;
                DisplayDustMsg("DUST +" + inc + " by combo L shape", "+" + inc, itemPos, itemType);
            }
            else if (combo.BonusType == GamePiece.MatchValueType.Boom)
            {
                inc = GameConfigData.TShapeComboReward;
                mScoreValue += inc;
                DisplayDustMsg("DUST +" + inc + " by combo T shape", "+" + inc, itemPos, itemType);
            }
            else if (combo.BonusType == GamePiece.MatchValueType.ColorBomb)
            {
                inc = GameConfigData.FiveRowComboReward;
                mScoreValue += inc;
                DisplayDustMsg("DUST +" + inc + " by combo 5-in-line", "+" + inc, itemPos, itemType);
            }
            else if (combo.BonusType == GamePiece.MatchValueType.ColorBombBoom)
            {
                inc = GameConfigData.BigTShapeComboReward;
                mScoreValue += inc;
                DisplayDustMsg("DUST +" + inc + " by combo Big T shape", "+" + inc, itemPos, itemType);
            }
            else if (combo.BonusType == GamePiece.MatchValueType.MegaColorBombBoom)
            {
                inc = GameConfigData.SixRowComboReward;
                mScoreValue += inc;
                DisplayDustMsg("DUST +" + inc + " by combo 6-in-line", "+" + inc, itemPos, itemType);
            }
            else if (combo.IsBonusDestroyed)
            {
                inc = combo.Count * GameConfigData.SinglePieceReward;
                mScoreValue += inc;
                DisplayDustMsg("DUST +" + inc + " by bonus destroying", "+" + inc, itemPos, itemType);
            }

            ProcessDustInc(inc);
            OnScoreValueChanged(inc);
        }

        protected void DisplayDustMsg(string fileLogText, string floatMsgText, Vector3 gpPos, GamePiece.MatchValueType gpValue)
        {
            AddFileLogRecord(fileLogText);
            Vector2 floatMsgPos = CommonUtils.WorldToCanvasPosition(gpPos);
            LevelBoardScreen.AddFloatText(
                floatMsgText, CommonUtils.GetMsgTypeFromPieceValue(gpValue), 0.5f,
                floatMsgPos.x, floatMsgPos.y,
                FloatChannelType.CHANNEL_BOARD_SCORE);
        }

        protected int[] mColorScoreCounts = new int[6];
        protected void AddFileLogRecord(string msgTxt)
        {
        }
        //
        // Give score reward by color and possible mark
        // Channge player's quest state
        //
        protected void IncrementScoreValue(int incValue, GamePiece.MatchValueType valueType, TileMark tileMark, ComboInfo combo)
        {
            if ((int)valueType < (int)GamePiece.MatchValueType.Unknown)
            {
                // score counters
                int index = (int)valueType;
                mColorScoreCounts[index] = mColorScoreCounts[index] + 1;
                AddFileLogRecord("" + valueType + " +1");
                ProcessValueGPInc(incValue, valueType);
            }

            if (tileMark != null)
            {
                if (tileMark.MarkType == TileMarkType.MARK_BUTTON)
                {
                    // remove only on non-bonus clear, conterpart of bonus disappeared button
                    if (!combo.IsBonusDestroyed && !mLastTurnStarted)
                    {
                        ProcessRemoveButton(valueType);
                    }
                }
                else
                {
                    ProcessMarkTileInc(1, tileMark.MarkType, valueType);
                }
            }
        }

        protected void OnTurnsLeftChanged()
        {
            LevelBoardScreen.UpdateTurnsInfo(mTurnsLeftCount);
        }

        protected void OnScoreValueChanged(int addValue)
        {
            mTotalDustScoreTemp = LevelBoardScreen.UpdateScoreInfo(addValue);

            string displayStrings = string.Empty;
            int cind = 0;
            for (cind = 0; cind < mColorScoreCounts.Length; cind++)
            {
                GamePiece.MatchValueType colorType = (GamePiece.MatchValueType)cind;
                string colorTypeName = colorType.ToString().Substring(0, 2);
                displayStrings += colorTypeName + ": " + mColorScoreCounts[cind] + " ";
            }
            if (mLevelData != null)
            {
                displayStrings += " DUST: " + mScoreValue + "/ xxx";
            }
            else
            {
                displayStrings += " DUST: " + mScoreValue;
            }
            LevelBoardScreen.UpdateWinConditionsInfo(displayStrings);
        }

        protected void CheckWinConditions()
        {
            bool conditionsComplete = true;
            conditionsComplete = conditionsComplete && LevelBoardScreen.ScoreCounterMain01.IsCompleted;
            conditionsComplete = conditionsComplete && LevelBoardScreen.ScoreCounterMain02.IsCompleted;
            conditionsComplete = conditionsComplete && LevelBoardScreen.ScoreCounterSecond01.IsCompleted;
            conditionsComplete = conditionsComplete && LevelBoardScreen.ScoreCounterSecond02.IsCompleted;

            if (!mWinConditionsComplete)
            {
                mWinConditionsComplete = conditionsComplete;
                if (mWinConditionsComplete)
                {
                    OnWinLevel();
                }
            }

            // main condition check
            if (!mMainWinConditionsComplete)
            {
                mMainWinConditionsComplete = true;
                mMainWinConditionsComplete = mMainWinConditionsComplete && LevelBoardScreen.ScoreCounterMain01.IsCompleted;
                mMainWinConditionsComplete = mMainWinConditionsComplete && LevelBoardScreen.ScoreCounterMain02.IsCompleted;
                if (mMainWinConditionsComplete)
                {
                    AddFileLogRecord("Main WIN conditions completed");
                }
            }

            // forced fail checks
            if (LevelBoardScreen.ScoreCounterMain01.IsPenaltyCounter())
            {
                if (LevelBoardScreen.ScoreCounterMain01.IsPenaltyFailed())
                {
                    ForceFailLevel();
                }
            }
            if (LevelBoardScreen.ScoreCounterMain02.IsPenaltyCounter())
            {
                if (LevelBoardScreen.ScoreCounterMain02.IsPenaltyFailed())
                {
                    ForceFailLevel();
                }
            }
        }

        protected MedallionEffect mDeferredMedEffect = null;
        public void SetDeferredMedEffect(MedallionEffect effect)
        {
            mDeferredMedEffect = effect;
        }

        protected int mAvailableMovesCount;
        protected int mCountAvailableMovesTurn;
        protected GamePiece mSelectedGP = null;
        protected void ResetToSwitchState()
        {
            // Turn off selected piece, if player changing mind
            if (mSelectedGP != null)
            {
                mSelectedGP.Selected = false;
                mSelectedGP = null;
            }

            LevelBoardScreen.SetScreenMode(BoardScreenMode.BOARD_SCREEN_SWITCH);
        }

        public void OnGamePieceSelectClick(GamePiece gp)
        {
            if (!PlayerInputEnabled)
            {
                return;
            }
            if (mTurnsLeftCount < 1)
            {
                return;
            }
            if (LevelBoardScreen.TutorialPanel.IsTutorialActive)
            {
                return;
            }           
            if (gp != null)
            {
                if (LevelBoardScreen.TutorialPanel.IsTileBlocked(gp.X, gp.Y))
                {
                    return;
                }
            }

            if (LevelBoardScreen.ScreenMode == BoardScreenMode.BOARD_SCREEN_CHOOSE_COLOR)
            {
                if (mDeferredMedEffect != null)
                {
                    ResetToSwitchState();
                    if (gp != null)
                    {
                        mDeferredMedEffect.SetValueType(gp.MatchValue, gp);
                        mDeferredMedEffect.ApplyWithColor();
                        mDeferredMedEffect = null;
                    }
                }
                else if (gp != null && gp != mSelectedGP && !gp.IsBonusPiece())
                {
                    mSelectedGP.ColorBombValueType = gp.MatchValue;
                    ApplyBonusPowerOf(mSelectedGP);
                    DecTurnsLeft();
                    LevelBoardScreen.SetScreenMode(BoardScreenMode.BOARD_SCREEN_SWITCH);
                }
                else
                {
#if UNITY_EDITOR
                    Debug.Log("CLICK ON SPECIAL, OR ON NULL!!!");
#endif
                    // Decided to restore to previous state instead of rejecting ChooseColor state
                    ResetToSwitchState();
                }
            }
            else if (LevelBoardScreen.ScreenMode == BoardScreenMode.BOARD_SCREEN_SWITCH)
            {
                // cheat handling here
                if (CheatPanelRef.SelectedType != GamePiece.MatchValueType.Unknown)
                {
                    OnCheatTransformPiece(gp);
                    return;
                }

                if (gp != null && !gp.IsBonusPiece())
                {
                    // Don't Clear Selection
                    gp = null;
                }
                if (mSelectedGP == gp && gp != null)
                {
                    ApplyBonusPowerOf(mSelectedGP);
                    DecTurnsLeft();
                }

                // No double selecting
                if (mSelectedGP != null) // not null value can be here only in BoardScreenMode.BOARD_SCREEN_SWITCH
                {
                    // Reset Selection
                    mSelectedGP.Selected = false;
                    mSelectedGP = null;
                }

                if (gp != null) // if click on bonus item, or 2nd clear click
                {
                    mSelectedGP = gp;
                    mSelectedGP.Selected = true;

                    if (mSelectedGP.ChooseColorNeeded())
                    {
                        LevelBoardScreen.SetScreenMode(BoardScreenMode.BOARD_SCREEN_CHOOSE_COLOR);
                    }

                    TutorialHelper.TriggerSelectBonus(LevelBoardScreen.TutorialPanel, mSelectedGP.MatchValue);
                }
            }
            else if (LevelBoardScreen.ScreenMode == BoardScreenMode.CHOOSE_BOOSTER_TARGET)
            {
                if (gp != null)
                {
                    var curSelectedItemType = LevelBoardScreen.GetBoosterItemTypeBySlotId(LevelBoardScreen.SelectedBoosterId);
                    if ((curSelectedItemType == ItemType.CLAW)
                        || (curSelectedItemType == ItemType.SILVER_CLAW)
                        || (curSelectedItemType == ItemType.GOLD_CLAW))
                    {
                        AddDelayedTask(new BoosterClawTask(this, gp, curSelectedItemType));
                    }
                    if (curSelectedItemType == ItemType.HORIZONTAL_LIGHTNING)
                    {
                        AddDelayedTask(new BoosterLightningTask(this, gp, GamePiece.MatchValueType.LightningHorz));
                    }
                    if (curSelectedItemType == ItemType.VERTICAL_LIGHTNING)
                    {
                        AddDelayedTask(new BoosterLightningTask(this, gp, GamePiece.MatchValueType.LightningVert));
                    }
                    if (curSelectedItemType == ItemType.LIGHTNING)
                    {
                        AddDelayedTask(new BoosterLightningTask(this, gp, GamePiece.MatchValueType.Lightning));
                    }
                    if (curSelectedItemType == ItemType.TORNADO)
                    {
                        AddDelayedTask(new BoosterTornadoTask(this, gp));
                    }

                    LevelBoardScreen.OnBoosterUsed(LevelBoardScreen.SelectedBoosterId);
                    ScheduleEveryTurnTasks();
                }
                LevelBoardScreen.SetScreenMode(BoardScreenMode.BOARD_SCREEN_SWITCH);
            }
            EnablePlayerInput();
        }
        //
        // Feeds program with the all information about end state of game
        //
        public void OnWinLevel()
        {
            if (mBoardState != BoardState.Playfield)
            {
                return;
            }

            SetBoardState(BoardState.Won);
            MyLog.AddLog("OnWinLevel");
            AddFileLogRecord("WIN conditions reached");

            AddDelayedTask(new LastTurnTask(this));
        }

        protected void ForceFailLevel()
        {
            if (mBoardState != BoardState.Playfield)
            {
                return;
            }

            mTurnsLeftCount = 0;
            OnTurnsLeftChanged();
            OnFailLevel();
        }

        public void OnFailLevel()
        {
            if (mBoardState != BoardState.Playfield)
            {
                return;
            }
            MyLog.AddWarning("OnFailLevel");
            SetBoardState(BoardState.Failed);
            AddDelayedTask(new ShowFailPopupTask(this));
        }

        protected void SetTileCollidersEnabled(bool enabled)
        {
            for (int ix = 0; ix < mWidth; ix++)
            {
                for (int iy = 0; iy < mHeight; iy++)
                {
                    mTiles[ix, iy].SetColliderEnabled(enabled);
                }
            }
        }
        //
        // disables player input on absent animations or some other options
        //
        public void DisablePlayerInput()
        {
            mPlayerInputEnabled = false;
            SetTileCollidersEnabled(false);
        }

        // enables player input if there is no scheduled animation
        public void EnablePlayerInput()
        {
            mPlayerInputEnabled = true;
            SetTileCollidersEnabled(true);

        }

        public void AddDelayedTask(BoardDelayedTask task)
        {
            mDelayedTasksQueue.Enqueue(task);
        }

        void Start()
        {
            mFillSlots = new BoardFillData[REFILL_MAX];
            for (int index = 0; index < REFILL_MAX; index++)
            {
                mFillSlots[index] = new BoardFillData(BOARD_MAX_SIZE);
            }
        }

        void Update()
        {
            if (PlayerInputEnabled && CurrentBoardDelayedTask == null && mDelayedTasksQueue.Count > 0)
            {
                BoardDelayedTask task = mDelayedTasksQueue.Dequeue();
                StartCoroutine(task.Run());
            }

            // debug shortcuts
            bool ctrlPressed = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            if (Input.GetKeyDown(KeyCode.W) && ctrlPressed)
            {
                foreach (ScoreCounter counter in mScoreCounters)
                {
                    if (!counter.IsPenaltyCounter() && counter.WinDesc.WinType != WCT.WIN_NONE)
                    {
                        counter.AddValue(counter.WinDesc.ConditionCount);
                    }
                }
            }
            if (Input.GetKeyDown(KeyCode.Q) && ctrlPressed)
            {
                mTurnsLeftCount = 1;
                OnTurnsLeftChanged();
            }
            if (Input.GetKeyDown(KeyCode.D) && ctrlPressed)
            {
                LevelBoardScreen.GameController.OnDebugButtonClick();
            }
        }

        public void CreateBoard(LevelSettings settings, MysteryGeneral.LevelData levelData)
        {
            SetBoardState(BoardState.Playfield);
            mLastTurnStarted = false;
            DisablePlayerInput();

            mRefillCheatValues = new int[1];
            mRefillCheatIndex = 0;
            mColorScoreCounts = new int[BoardStats.BASIC_COLORS_COUNT];
            mWinConditionsComplete = false;
            mMainWinConditionsComplete = false;

            FallDelayCoef = CommonUtils.ParseFloatSafe(GameConfigData.BoardFallDelayCoef, 0f);
            FallFalseYOffsetCoef = CommonUtils.ParseFloatSafe(GameConfigData.BoardFallYOffsetCoef, 0f);
            RemovePieceDivider = CommonUtils.ParseFloatClamp(GameConfigData.RemovePieceDivider, 0.1f, 20f);

            mCurrentSessionLogFileName = System.DateTime.Now.ToString("yyyyMMdd_HH_mm_ss_") + Random.Range(1000, 9999) + ".log";
            FileRoutines.CreateDir("/Logs");
            AddFileLogRecord("Level session started");

            mLevelData = levelData;
            mRefillConfig = new RefillConfig(levelData);
            CreatePiscesPossibilityList();
            InitTileMarksCount();

            mLevelSettings = settings;
            mWidth = mLevelSettings.BoardWidth;
            mHeight = mLevelSettings.BoardHeight;
            mTurnsLeftCount = mLevelSettings.TurnsLimit;
            mMedallionUsages = new int[] { 0, 0, 0 };
            mScoreValue = 0;

            mPlayerMatchCounter = 0;
            mPlayerBonusCounter = 0;
            mPlayerBonusActivationCounter = 0;
            mTotalBonusActivationCounter = 0;
            mAutoMatchCounter = 0;
            mAutoBonusCounter = 0;
            mAutoMatchOnRefillCounter = 0;
            mAutoBonusOnRefillCounter = 0;

            mTiles = new BoardTile[mWidth, mHeight];
            mMatchFinder = new MatchFinder(this, mTiles);
            CreateTiles();
            LiveTileMarks.Clear();

            mCurrentTurnNumber = 0;
            mTutorialTurnShown = 0;
            OnTurnsLeftChanged();

            Medallion.Init(mLevelData);
            Medallion.ResetState();
            CreateProbabilityField();

            mLastMoveBonusTypes = GamePiece.ParseBonusTypes(mLevelData.lastMoveBonusTypes);
            FillLastMoveBonusTypeProbabilities(mLastMoveBonusTypes);
            MyLog.AddLog("LastMove bonus types parsed: " + mLastMoveBonusTypes.Count);

            InitWinConditions();
            Medallion.Visible = mLevelData.medallionActive;

            if (!LevelBoardScreen.MistyWayLevel)
            {
                LevelBoardScreen.TutorialPanel.OnStartLevel(LevelBoardScreen.CurrentLevelId);
                if (!LevelBoardScreen.GameController.CurrentProfile.IsTutorialCompleted(LevelBoardScreen.CurrentLevelId)
                    && MysteryAnalytics.Instance != null)
                {
                    MysteryAnalytics.Instance.DTDTutorialStartEvent(LevelBoardScreen.CurrentLevelId);
                }
            }

            IncCurrentTurnNumber();

            mImportantColors = new ImportantColorInfo[BoardStats.BASIC_COLORS_COUNT];
            for (int index = 0; index < mImportantColors.Length; index++)
            {
                mImportantColors[index] = new ImportantColorInfo();
            }

            OnScoreValueChanged(0);

            mDelayedTasksQueue.Clear();
            AddDelayedTask(new InitialBoardFillTask(this));
            InitMarkSpawnTiles();
            ScheduleEveryTurnTasks();
            EnablePlayerInput();
        }

        protected void IncCurrentTurnNumber()
        {
            mCurrentTurnNumber++;
            mCurrentTurnDink = 0;
            AddFileLogRecord("NEW TURN: " + mCurrentTurnNumber);
        }

        public void SetBoardState(BoardState state)
        {
            mBoardState = state;
        }

        protected void FillLastMoveBonusTypeProbabilities(List<BonusTypeInfo> bonusTypes)
        {
            if (bonusTypes.Count < 1)
            {
                bonusTypes.Add(new BonusTypeInfo(GamePiece.MatchValueType.Boom, 1));
                bonusTypes.Add(new BonusTypeInfo(GamePiece.MatchValueType.Lightning, 1));
            }

            mLastMoveBonusTypeProbabilities = new List<GamePiece.MatchValueType>();
            foreach (BonusTypeInfo bonusInfo in bonusTypes)
            {
                for (int index = 0; index < bonusInfo.Probability; index++)
                {
                    mLastMoveBonusTypeProbabilities.Add(bonusInfo.BonusType);
                }
            }
        }

        protected void CreatePiscesPossibilityList()
        {
            List<int> possibleList = new List<int>();
            float totalPossibility = 0f;
            for (int colorIndex = 0; colorIndex < BoardStats.BASIC_COLORS_COUNT; colorIndex++)
            {
                int possibility = mLevelData == null ? REFILL_MAX : mLevelData.possibilities[colorIndex];
                for (int index = 0; index < possibility; index++)
                {
                    possibleList.Add(colorIndex);
                }
                totalPossibility += possibility;
            }
            mPiecePossibleList = possibleList.ToArray();

            mColorPercentageTarget = new float[BoardStats.BASIC_COLORS_COUNT];
            for (int colorIndex = 0; colorIndex < BoardStats.BASIC_COLORS_COUNT; colorIndex++)
            {
                float possibility = mLevelData.possibilities[colorIndex];
                mColorPercentageTarget[colorIndex] = possibility / totalPossibility;
            }
        }

        public void ClearBoard()
        {
            if (mHeight < 0 || mWidth < 0)
            {
                return;
            }

            for (int ix = 0; ix < mWidth; ix++)
            {
                for (int iy = 0; iy < mHeight; iy++)
                {
                    BoardTile tile = mTiles[ix, iy];
                    GamePiece piece = tile.ClearPiece();
                    if (piece != null)
                    {
                        piece.ReleaseAllAssets();
                        Destroy(piece.gameObject);
                    }
                    ResourceManager.Instance.ReleaseObject(tile.gameObject);
                }
            }
        }

        protected void CreateTiles()
        {
            for (int ix = 0; ix < mWidth; ix++)
            {
                for (int iy = 0; iy < mHeight; iy++)
                {
                    GameObject tileObject = ResourceManager.Instance.GetObject(TilePrefab);
                    tileObject.transform.localScale = new Vector3(0.68f, 0.68f, 0.68f);
                    tileObject.transform.position = new Vector3(ix, iy, 0f);
                    tileObject.name = "Tile [" + ix + ":" + iy + "]";
                    mTiles[ix, iy] = tileObject.GetComponent<BoardTile>();
                    tileObject.transform.parent = transform;
                    mTiles[ix, iy].Init(this, ix, iy);
                }
            }

            mColumnCollapseDelays = new float[mWidth];
            for (int ix = 0; ix < mWidth; ix++)
            {
                mColumnCollapseDelays[ix] = 0f;
            }
        }

        public bool IsWithinBounds(int x, int y)
        {
            return x >= 0 && x < mWidth && y >= 0 && y < mHeight;
        }

        public BoardTile GetTileAt(int x, int y)
        {
            if (!IsWithinBounds(x, y))
            {
                return null;
            }
            return mTiles[x, y];
        }

        public GamePiece GetPieceAt(int x, int y)
        {
            BoardTile tile = GetTileAt(x, y);
            return tile != null ? tile.CurPiece : null;
        }

        public int GetRandomGamePieceIndex()
        {
            int randomIndex = mPiecePossibleList.Length > 0 ? Random.Range(0, mPiecePossibleList.Length) : 0;
            return mPiecePossibleList.Length > 0 ? mPiecePossibleList[randomIndex] : 0;
        }

        protected GamePiece FillGivenPieceAt(int x, int y, GamePiece.MatchValueType valueType, float falseYOffset = 0f, float moveTime = 0.1f)
        {
            BoardTile tile = GetTileAt(x, y);
            if (tile.CurPiece != null)
            {
                MyLog.AddWarning("TILE is already occupied at " + tile.X + ":" + tile.Y);
                return null;
            }

            GameObject pieceObject = ResourceManager.Instance.GetObject(GeneralPiecePrefab);
            if (pieceObject != null)
            {
                GamePiece piece = pieceObject.GetComponent<GamePiece>();
                piece.Init(this);
                piece.SetPieceType(valueType);
                tile.AssignPiece(piece, falseYOffset, moveTime, GetColumnCollapseDelay(x) * y * FallDelayCoef);
                pieceObject.transform.parent = transform;
                AddToCumulativeColors(valueType);
                return pieceObject.GetComponent<GamePiece>();
            }
            return null;
        }

        protected void AddToCumulativeColors(GamePiece.MatchValueType value)
        {
            if ((int)value >= (int)GamePiece.MatchValueType.Unknown)
            {
                return;
            }

            mCumulativePieceColors.AddLast((int)value);
            while (mCumulativePieceColors.Count > mWidth * mHeight * 3)
            {
                mCumulativePieceColors.RemoveFirst();
            }
        }

        protected int GetNextRefillCheatValue()
        {
            int value = mRefillCheatValues[mRefillCheatIndex];
            mRefillCheatIndex++;
            if (mRefillCheatIndex >= mRefillCheatValues.Length)
            {
                mRefillCheatIndex = 0;
            }
            return value;
        }

        public void SetColumnCollapseValues(List<float> values)
        {
            if (values.Count < 1)
            {
                return;
            }
            mColumnCollapseSpeedValues = values.ToArray();
        }

        public void SetRefillCheatValues(List<int> values)
        {
            mRefillCheatValues = values.ToArray();
            string valuesText = string.Empty;
            foreach (int value in mRefillCheatValues)
            {
                valuesText += ((float)value).ToString() + "; ";
            }
            MyLog.AddLog("Refill cheat values loaded: " + valuesText);
        }

        public GamePiece.MatchValueType GetFirstColorOnBoard(int coverageIndex, bool excludeUnallowedMedColors)
        {
            List<ColorCountInfo> sortedColors = BoardStats.GetSortedBasicColorsOnBoard(mTiles);
            if (excludeUnallowedMedColors)
            {
                for (int index = sortedColors.Count - 1; index >= 0; index--)
                {
                    if (!Medallion.IsColorPermitted(sortedColors[index].PieceColor))
                    {
                        sortedColors.RemoveAt(index);
                    }
                }
            }

            if (sortedColors.Count < 1)
            {
                MyLog.AddWarning("GetFirstColorOnBoard: no available colors found, returns the default one = YELLOW");
                return GamePiece.MatchValueType.Yellow;
            }

            int lastIndex = sortedColors.Count - 1;
            return sortedColors[Mathf.Clamp(lastIndex - coverageIndex, 0, lastIndex)].PieceColor;
        }

        public int GetColorPiecesCount(GamePiece.MatchValueType valueType)
        {
            int result = 0;
            for (int ix = 0; ix < mWidth; ix++)
            {
                for (int iy = 0; iy < mHeight; iy++)
                {
                    GamePiece piece = GetPieceAt(ix, iy);
                    if (piece == null)
                    {
                        continue;
                    }
                    if (piece.MatchValue == valueType)
                    {
                        result++;
                    }
                }
            }
            return result;
        }

        protected GamePiece.MatchValueType GetTileFromLevelData(int x, int y)
        {
            if (mLevelData == null)
            {
                return GamePiece.MatchValueType.Unknown;
            }

            foreach (MysteryGeneral.TileData tileData in mLevelData.tiles)
            {
                GamePiece.MatchValueType value = (GamePiece.MatchValueType)tileData.value;
                if (x == tileData.x && y == tileData.y)
                {
                    return value;
                }
            }
            return GamePiece.MatchValueType.Unknown;
        }

        protected void FillPredefinedPieces()
        {
            float[] columnSpeeds = new float[mWidth];
            for (int ix = 0; ix < columnSpeeds.GetLength(0); ix++)
            {
                columnSpeeds[ix] = mColumnCollapseSpeedValues[Random.Range(0, mColumnCollapseSpeedValues.Length)];
            }

            foreach (MysteryGeneral.TileData tileData in mLevelData.tiles)
            {
                GamePiece.MatchValueType value = (GamePiece.MatchValueType)tileData.value;
                if (value == GamePiece.MatchValueType.Unknown)
                {
                    continue;
                }

                int x = tileData.x;
                int y = tileData.y;
                BoardTile tile = GetTileAt(x, y);
                if (tile == null)
                {
                    continue;
                }
                FillGivenPieceAt(x, y, value, 1.5f, columnSpeeds[x]);
            }
        }

        protected GamePiece.MatchValueType GetColorBasedOnRefillCheatValue(List<ColorCountInfo> sortedColors, int refillValue)
        {
            if (refillValue == 0)
            {
                return (GamePiece.MatchValueType)GetRandomGamePieceIndex();
            }

            GamePiece.MatchValueType firstColor = GamePiece.MatchValueType.Blue;
            GamePiece.MatchValueType secondColor = GamePiece.MatchValueType.Blue;
            int lastIndex = sortedColors.Count - 1;
            switch (refillValue)
            {
                case -3:
                    firstColor = sortedColors[0].PieceColor;
                    secondColor = sortedColors[0].PieceColor;
                    break;
                case -2:
                    firstColor = sortedColors[0].PieceColor;
                    secondColor = sortedColors[1].PieceColor;
                    break;
                case -1:
                    firstColor = sortedColors[1].PieceColor;
                    secondColor = sortedColors[2].PieceColor;
                    break;
                case 1:
                    firstColor = sortedColors[lastIndex - 2].PieceColor;
                    secondColor = sortedColors[lastIndex - 1].PieceColor;
                    break;
                case 2:
                    firstColor = sortedColors[lastIndex - 1].PieceColor;
                    secondColor = sortedColors[lastIndex].PieceColor;
                    break;
                case 3:
                    firstColor = sortedColors[lastIndex].PieceColor;
                    secondColor = sortedColors[lastIndex].PieceColor;
                    break;
                default:
                    firstColor = (GamePiece.MatchValueType)GetRandomGamePieceIndex();
                    secondColor = (GamePiece.MatchValueType)GetRandomGamePieceIndex();
                    break;
            }

            int choice = Random.Range(0, 3);
            if (choice == 0)
            {
                return firstColor;
            }
            if (choice == 1)
            {
                return secondColor;
            }
            return (GamePiece.MatchValueType)GetRandomGamePieceIndex();
        }

        public void UpdateImportantColors()
        {
            ScoreCounter counter = null;
            int colorsCount = BoardStats.BASIC_COLORS_COUNT;
            for (int colorIndex = 0; colorIndex < colorsCount; colorIndex++)
            {
                GamePiece.MatchValueType colorType = (GamePiece.MatchValueType)colorIndex;
                mImportantColors[colorIndex].Reset();

                for (int index = 0; index < mScoreCounters.Count; index++)
                {
                    counter = mScoreCounters[index];
                    if (counter.WinDesc.WinType < WCT.COLOR_PIECES_BASE || counter.WinDesc.WinType > WCT.COLOR_PIECES_CYAN)
                    {
                        continue;
                    }
                    if (counter.WinDesc.IsEqualToMatchValue(colorType) && !counter.IsCompleted)
                    {
                        mImportantColors[colorIndex].Reasons[index] = true;
                    }
                }

                for (int index = 0; index < mScoreCounters.Count; index++)
                {
                    counter = mScoreCounters[index];
                    if (counter.WinDesc.WinType < WCT.FIREFLIES_ON_COLOR_BASE || counter.WinDesc.WinType > WCT.FIREFLIES_ON_COLOR_CYAN)
                    {
                        continue;
                    }
                    if (counter.WinDesc.IsEqualToMarkType(TileMarkType.MARK_FIREFLY, colorType) && !counter.IsCompleted)
                    {
                        mImportantColors[colorIndex].Reasons[index] = true;
                    }
                }

                for (int index = 0; index < mScoreCounters.Count; index++)
                {
                    counter = mScoreCounters[index];
                    if (counter.WinDesc.WinType < WCT.LIZARDS_ON_COLOR_BASE || counter.WinDesc.WinType > WCT.LIZARDS_ON_COLOR_CYAN)
                    {
                        continue;
                    }
                    if (counter.WinDesc.IsEqualToMarkType(TileMarkType.MARK_LIZARD, colorType) && !counter.IsCompleted)
                    {
                        mImportantColors[colorIndex].Reasons[index] = true;
                    }
                }

                for (int index = 0; index < mScoreCounters.Count; index++)
                {
                    counter = mScoreCounters[index];
                    if (counter.WinDesc.WinType < WCT.BUTTONS_ON_CLEAR_BASE || counter.WinDesc.WinType > WCT.BUTTONS_ON_CLEAR_CYAN)
                    {
                        continue;
                    }
                    if (counter.WinDesc.IsEqualToButtonClearType(colorType) && !counter.IsCompleted)
                    {
                        mImportantColors[colorIndex].Reasons[index] = true;
                    }
                }

                if ((int)Medallion.CurrentColor == colorIndex && Medallion.ChargeValue > 0)
                {
                    mImportantColors[colorIndex].MedReason = true;
                }
            }

            mImportantColorsOnly.Clear();
            for (int colorIndex = 0; colorIndex < colorsCount; colorIndex++)
            {
                if (mImportantColors[colorIndex].IsImportant)
                {
                    mImportantColorsOnly.Add((GamePiece.MatchValueType)colorIndex);
                }
            }
        }

        public bool IsColorImportant(int colorIndex)
        {
            if (colorIndex < 0 || colorIndex >= mImportantColors.Length)
            {
                return false;
            }
            return mImportantColors[colorIndex].IsImportant;
        }

        public bool IsColorImportantByWinConditions(int colorIndex)
        {
            if (colorIndex < 0 || colorIndex >= mImportantColors.Length)
            {
                return false;
            }
            return mImportantColors[colorIndex].IsImportantByReasons;
        }

        public IEnumerator FillBoardCoroutine(bool doMatching = false, bool useLevelData = false)
        {
            float falseYOffset = 0f;
            if (useLevelData && mLevelData != null)
            {
                FillPredefinedPieces();
            }

            List<ColorCountInfo> sortedColors = BoardStats.GetSortedBasicColorsOnBoard(mTiles);
            float totalPieceCount = mHeight * mWidth;
            for (int index = 0; index < sortedColors.Count; index++)
            {
                int colorIndex = (int)sortedColors[index].PieceColor;
                float coverage = (float)sortedColors[index].Count / (mHeight * mWidth);
                float target = mColorPercentageTarget[colorIndex];
                float coef = target < 0.01f ? 1f : coverage / target;
                if (coverage < 0.001 && target > 0.01)
                {
                    coef = Mathf.Max(coef, 0.01f);
                }
                mDevCoefArr[colorIndex] = coef;
                MyLog.AddLog("COLOR COVERAGE: " + sortedColors[index].PieceColor + " -- " + coverage + " target = " + target + " coef = " + coef
                    + " (" + sortedColors[index].Count + "/" + totalPieceCount + ") (importance: " + IsColorImportant(colorIndex) + ")");
            }

            mFillPieces.Clear();
            UpdateImportantColors();

            RefillTurnParams curTurnParams = RefillCfg.GetParamsForTurn(CurrentTurnNumber);
            bool ignoreImportantColors = Random.Range(0, curTurnParams.AutoMatchCommonColorChance + curTurnParams.AutoMatchImportantColorChance)
                >= curTurnParams.AutoMatchImportantColorChance;
            MyLog.AddLog("TURN#" + CurrentTurnNumber + " COLOR COEF: " + curTurnParams.CoefCommonColor + " -- " + curTurnParams.CoefImportantColor);
            MyLog.AddLog("TURN#" + CurrentTurnNumber + " AUTOBONUS: " + curTurnParams.AutoBonusPoss + " AUTOMATCH: " + curTurnParams.AutoMatchPoss
                + " BONUS_MOVES: " + curTurnParams.BonusValuePoss + " IGNORE_IMP_COLORS: " + ignoreImportantColors);

            mTempTargetChances[0] = curTurnParams.AutoMatchPoss;
            mTempTargetChances[1] = curTurnParams.BonusValuePoss;
            mTempTargetChances[2] = curTurnParams.AutoBonusPoss;
            mTempTargetChances[3] = curTurnParams.MinimumPoss;

            TurnRefillTarget refillTarget = TurnRefillTarget.REFILL_MIN;
            int targetComputedDink = CommonUtils.ComputeRandomizedFromFloat(curTurnParams.MaxDink);
            if (mCurrentTurnDink < targetComputedDink)
            {
                refillTarget = (TurnRefillTarget)BoardStats.GetIndexByPoss(mTempTargetChances);
            }
            else
            {
                refillTarget = TurnRefillTarget.REFILL_MIN;
            }
            MyLog.AddLog("TURN#" + CurrentTurnNumber + " DINK#" + mCurrentTurnDink + " REFILL TARGET: " + refillTarget
                + "; MAX_COMP_DINK: " + targetComputedDink + " (" + curTurnParams.MaxDink + ")");
            MyLog.AddLog("[DEBUG-REFILL] TurnParams: " + curTurnParams + ", refill - " + refillTarget);

            if (refillTarget == TurnRefillTarget.REFILL_MIN)
            {
                curTurnParams.CoefCommonColor = 1f;
                curTurnParams.CoefImportantColor = 1f;
            }

            int[] colorChances = BoardStats.GenerateSmartColorChances(this, mLevelData.possibilities, mDevCoefArr, curTurnParams);

            int emptyTilesNumber = 0;
            float columnMoveTime = 0f;
            for (int ix = 0; ix < mWidth; ix++)
            {
                columnMoveTime = GetColumnCollapseDelay(ix);
                emptyTilesNumber = 0;
                for (int iy = 0; iy < mHeight; iy++)
                {
                    if (GetPieceAt(ix, iy) == null)
                    {
                        emptyTilesNumber++;
                    }
                }

                for (int iy = 0; iy < mHeight; iy++)
                {
                    if (GetPieceAt(ix, iy) != null)
                    {
                        continue;
                    }
                    falseYOffset = (emptyTilesNumber + 1) * FallFalseYOffsetCoef;
                    GamePiece piece = FillGivenPieceAt(ix, iy, BoardStats.GetColorRefillValueSmart(colorChances), falseYOffset, columnMoveTime * falseYOffset);
                    mFillPieces.Add(piece);
                }
            }

            int curAutoMatches = 0;
            int curMoves = 0;
            int curAutoBonusCount = 0;
            int curMatchBonusCount = 0;
            CombinationsHolder testCombos = new CombinationsHolder(this, false);
            float timeStampStart = Time.realtimeSinceStartup;
            for (int slotIndex = 0; slotIndex < REFILL_MAX; slotIndex++)
            {
                foreach (GamePiece piece in mFillPieces)
                {
                    piece.SetPieceTypeLight(BoardStats.GetColorRefillValueSmart(colorChances));
                }
                mMatchFinder.ComputeMatchesAndMoves(testCombos, out curAutoMatches, out curMoves, out curAutoBonusCount, out curMatchBonusCount, null);
                mFillSlots[slotIndex].SaveFillToSlot(mFillPieces, curMoves, curAutoMatches, curMatchBonusCount, curAutoBonusCount);
                if (slotIndex % RefillInterruptInterval == 0)
                {
                    yield return null;
                }
            }

            int refillIndex = 0;
            if (refillTarget == TurnRefillTarget.REFILL_MIN)
            {
                for (int slotIndex = 0; slotIndex < REFILL_MAX; slotIndex++)
                {
                    if (mFillSlots[slotIndex].SavedAutoBonuses < mFillSlots[refillIndex].SavedAutoBonuses)
                    {
                        refillIndex = slotIndex;
                    }
                    else if (mFillSlots[slotIndex].SavedAutoBonuses == mFillSlots[refillIndex].SavedAutoBonuses
                        && mFillSlots[slotIndex].SavedAutoMatches < mFillSlots[refillIndex].SavedAutoMatches)
                    {
                        refillIndex = slotIndex;
                    }
                }
            }
            if (refillTarget == TurnRefillTarget.REFILL_AUTOMATCH)
            {
                for (int slotIndex = 0; slotIndex < REFILL_MAX; slotIndex++)
                {
                    if (mFillSlots[slotIndex].SavedAutoBonuses < mFillSlots[refillIndex].SavedAutoBonuses)
                    {
                        refillIndex = slotIndex;
                    }
                    else if (mFillSlots[slotIndex].SavedAutoBonuses == mFillSlots[refillIndex].SavedAutoBonuses
                        && mFillSlots[slotIndex].SavedAutoMatches > mFillSlots[refillIndex].SavedAutoMatches)
                    {
                        refillIndex = slotIndex;
                    }
                }
            }
            if (refillTarget == TurnRefillTarget.REFILL_BONUS)
            {
                for (int slotIndex = 0; slotIndex < REFILL_MAX; slotIndex++)
                {
                    if (mFillSlots[slotIndex].SavedAutoBonuses < mFillSlots[refillIndex].SavedAutoBonuses)
                    {
                        refillIndex = slotIndex;
                    }
                    else if (mFillSlots[slotIndex].SavedAutoBonuses == mFillSlots[refillIndex].SavedAutoBonuses)
                    {
                        if (mFillSlots[slotIndex].SavedAutoMatches < mFillSlots[refillIndex].SavedAutoMatches)
                        {
                            refillIndex = slotIndex;
                        }
                        else if (mFillSlots[slotIndex].SavedAutoMatches == mFillSlots[refillIndex].SavedAutoMatches
                            && mFillSlots[slotIndex].SavedMatchBonusCount > mFillSlots[refillIndex].SavedMatchBonusCount)
                        {
                            refillIndex = slotIndex;
                        }
                    }
                }
            }
            if (refillTarget == TurnRefillTarget.REFILL_AUTOBONUS)
            {
                for (int slotIndex = 0; slotIndex < REFILL_MAX; slotIndex++)
                {
                    if (mFillSlots[slotIndex].SavedAutoBonuses > mFillSlots[refillIndex].SavedAutoBonuses)
                    {
                        refillIndex = slotIndex;
                    }
                }
            }

            mFillSlots[refillIndex].RestoreFillFromSlot(mFillPieces);
            if (refillTarget == TurnRefillTarget.REFILL_MIN && mFillSlots[refillIndex].SavedAutoMatches > 0)
            {
                mMatchFinder.TryToEliminateMatches(testCombos, mFillPieces, colorChances);
            }

            foreach (GamePiece piece in mFillPieces)
            {
                piece.SetPieceType(piece.MatchValue);
            }

            float timeStampFinish = Time.realtimeSinceStartup;
            MyLog.AddLog("[DEBUG-REFILL] SELECTED REFILL (ХОД, АС, Б, АБ): " + mFillSlots[refillIndex].SavedMoves
                + " - " + mFillSlots[refillIndex].SavedAutoMatches
                + " - " + mFillSlots[refillIndex].SavedMatchBonusCount
                + " - " + mFillSlots[refillIndex].SavedAutoBonuses
                + " " + (timeStampFinish - timeStampStart));

            HighlightAllTilesOff();
            yield return StartCoroutine(MovePiecesByColumns());

            if (doMatching)
            {
                CombinationsHolder comboHolder = new CombinationsHolder(this, true);
                yield return StartCoroutine(ClearAndRefillBoardRoutine(comboHolder, true));
            }
            mCurrentTurnDink++;
        }

        protected IEnumerator MovePiecesByColumns()
        {
            int movingPiecesCount = 0;
            GamePiece piece = null;
            do
            {
                movingPiecesCount = 0;
                for (int ix = 0; ix < mWidth; ix++)
                {
                    for (int iy = 0; iy < mHeight; iy++)
                    {
                        piece = GetPieceAt(ix, iy);
                        if (piece == null)
                        {
                            continue;
                        }
                        if (piece.IsMoving)
                        {
                            movingPiecesCount++;
                            piece.IterateMoving();
                        }
                    }
                }
                yield return null;
            }
            while (movingPiecesCount > 0);
        }

        protected void RemovePiece(GamePiece piece, BoardTile targetTile, ComboInfo combo)
        {
            if (piece == null)
            {
                MyLog.AddWarning("Double removing error");
                return;
            }

            BoardTile pieceTile = piece.Tile;
            if (pieceTile == null)
            {
                MyLog.AddWarning("Invalid TILE removing error for gp at " + piece.DebugInfo + " MarkRemoved: " + piece.MarkedRemoved);
                mRemoveAnimationCount--;
                return;
            }

            if (pieceTile.IsBlocked)
            {
                piece.DecreaseBlockerStrength();
                piece.ResetState();
                if (!piece.IsBlocked)
                {
                    ProcessBlockerRemovementInc(1);
                }
                if (!piece.IsBonusPiece())
                {
                    mRemoveAnimationCount--;
                    return;
                }
            }

            if (piece.CurrentMark != null)
            {
                if (piece.CurrentMark.MarkType == TileMarkType.MARK_BUTTON && combo.IsBonusDestroyed)
                {
                    DoClearButton(piece);
                }
                else
                {
                    piece.CurrentMark.ClearPiece();
                }
            }

            piece.MarkedRemoved = true;
            GamePiece removedPiece = pieceTile.ClearPiece();
            if (removedPiece != null)
            {
                StartCoroutine(RemoveItemCoroutine(removedPiece, targetTile, targetTile == pieceTile, CommonUtils.GetTrailRotation(pieceTile, targetTile)));
            }
        }

        protected IEnumerator RemoveItemCoroutine(GamePiece removedItem, BoardTile targetTile, bool isCentralGem, Vector3 rotVec)
        {
            float totalTime = 0.4f;
            removedItem.Move(targetTile, totalTime, false);

            float bonusActivateTime = 0.4f;
            float waitTimeToRemove = 0f;
            if (removedItem.IsBonusPiece())
            {
                removedItem.SwitchBonusToActivatedState();
                bonusActivateTime = removedItem.ActivationAnimationTime > 0f ? removedItem.ActivationAnimationTime : bonusActivateTime;
            }

            float waitToReturnTime = 0f;
            if (removedItem.IsBonusPiece())
            {
                waitToReturnTime = bonusActivateTime / RemovePieceDivider;
                waitTimeToRemove = bonusActivateTime;
            }
            else
            {
                removedItem.SwitchToDisappearState(isCentralGem, rotVec);
                float disappearTime = removedItem.DisappearAnimationTime > 0f ? removedItem.DisappearAnimationTime : totalTime;
                waitToReturnTime = disappearTime / 2.25f;
                waitTimeToRemove = disappearTime;
            }

            yield return new WaitForSeconds(waitToReturnTime);
            while (removedItem.IsMoving)
            {
                yield return null;
            }

            mRemoveAnimationCount--;
            StartCoroutine(PostRemoveDestroyItemCoroutine(removedItem, waitTimeToRemove));
        }

        protected IEnumerator PostRemoveDestroyItemCoroutine(GamePiece removedItem, float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            removedItem.ReleaseAllAssets();
            ResourceManager.Instance.ReleaseObject(removedItem.gameObject);
        }

        protected void RemoveCombination(ComboInfo combo)
        {
            if (combo.Count < 1)
            {
                return;
            }

            mRemoveAnimationCount += combo.Count;
            MyLog.AddLog("SCORE: " + mScoreValue + " REMOVE COMBINATION: " + combo.Count + " " + combo.GetDebugItemsText());

            GamePiece centerItem = combo.CenterItem;
            ApplyDustScore(combo);
            BoardTile centerTile = centerItem.Tile;
            AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_GEMMOVE_02);
            combo.SetSortingLayerByCenter(200);
            foreach (GamePiece piece in combo.Items)
            {
                IncrementScoreValue(1, piece.MatchValue, piece.CurrentMark, combo);
                RemovePiece(piece, combo.OnRemoveMoveToCenter ? centerTile : piece.Tile, combo);
            }
        }

        public bool IsNextTo(BoardTile start, BoardTile end)
        {
            if (Mathf.Abs(start.X - end.X) == 1 && start.Y == end.Y)
            {
                return true;
            }
            if (Mathf.Abs(start.Y - end.Y) == 1 && start.X == end.X)
            {
                return true;
            }
            return false;
        }

        public void ClickTile(BoardTile tile)
        {
            if (IsAnyPopupVisible())
            {
                return;
            }
            if (mClickedTile == null)
            {
                mClickedTile = tile;
            }
        }

        public bool IsAnyPopupVisible()
        {
            if (LevelBoardScreen.InventoryWrapper.Visible)
            {
                return true;
            }
            if (LevelBoardScreen.WinPopupVisible)
            {
                return true;
            }
            if (LevelBoardScreen.LosePopupVisible)
            {
                return true;
            }
            return false;
        }

        public void DragToTile(BoardTile tile)
        {
            if (CurState != BoardState.Playfield)
            {
                return;
            }
            if (IsAnyPopupVisible())
            {
                return;
            }
            if (LevelBoardScreen.TutorialPanel.IsTutorialActive)
            {
                return;
            }
            if (LevelBoardScreen.TutorialPanel.IsTileBlocked(tile.X, tile.Y))
            {
                return;
            }

            if (mClickedTile != null && IsNextTo(tile, mClickedTile))
            {
                if (LevelBoardScreen.TutorialPanel.IsTileBlocked(mClickedTile.X, mClickedTile.Y))
                {
                    return;
                }
                mTargetTile = tile;
                mLastClickedTile = mClickedTile;
                mLastTargetTile = mTargetTile;
                TryToSwitchTiles();
                mClickedTile = null;
            }
        }

        void TryToSwitchTiles()
        {
            BoardScreenMode screenMode = LevelBoardScreen.ScreenMode;
            if (screenMode == BoardScreenMode.BOARD_SCREEN_CHOOSE_COLOR && mDeferredMedEffect != null)
            {
                if (mClickedTile != null)
                {
                    OnGamePieceSelectClick(mClickedTile.CurPiece);
                }
                else
                {
                    return;
                }
            }

            if (mClickedTile != null && mTargetTile != null)
            {
                OnGamePieceSelectClick(null);
                if (!mClickedTile.IsBlocked && !mTargetTile.IsBlocked && screenMode == BoardScreenMode.BOARD_SCREEN_SWITCH)
                {
                    SwitchTiles(mClickedTile, mTargetTile);
                }
            }
        }

        public void ReleaseTile()
        {
            if (mClickedTile != null && mTargetTile == null)
            {
                GamePiece piece = mClickedTile.CurPiece;
                if (piece != null)
                {
                    piece.OnClick();
                }
            }
            mClickedTile = null;
            mTargetTile = null;
        }

        protected void SwitchTiles(BoardTile clickedTile, BoardTile targetTile)
        {
            if (IsAnyPopupVisible())
            {
                return;
            }
            if (mTurnsLeftCount < 1)
            {
                return;
            }
            StartCoroutine(SwitchTilesRoutine(clickedTile, targetTile));
        }

        public IEnumerator WaitForPiecesMoveCompleted()
        {
            for (int ix = 0; ix < mWidth; ix++)
            {
                for (int iy = 0; iy < mHeight; iy++)
                {
                    GamePiece piece = GetPieceAt(ix, iy);
                    if (piece == null)
                    {
                        continue;
                    }
                    while (piece.IsMoving)
                    {
                        yield return null;
                    }
                }
            }
        }

        protected IEnumerator SwitchTilesRoutine(BoardTile clickedTile, BoardTile targetTile)
        {
            if (!PlayerInputEnabled)
            {
                yield break;
            }

            GamePiece clickedPiece = clickedTile.CurPiece;
            GamePiece targetPiece = targetTile.CurPiece;
            if (targetPiece == null || clickedPiece == null)
            {
                yield break;
            }
            DisablePlayerInput();

            clickedPiece.Move(targetTile, SwapTime, true);
            targetPiece.Move(clickedTile, SwapTime, true);
            AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_GEMMOVE_01);
            yield return StartCoroutine(WaitForPiecesMoveCompleted());

            List<GamePiece> clickedPieceMatches = mMatchFinder.FindMatchesAt(mBufferA1, mBufferB1, mBufferC1, clickedTile.X, clickedTile.Y, 3);
            List<GamePiece> targetPieceMatches = mMatchFinder.FindMatchesAt(mBufferA2, mBufferB2, mBufferC2, targetTile.X, targetTile.Y, 3);

            if (targetPieceMatches.Count == 0 && clickedPieceMatches.Count == 0)
            {
                // no match, swap back
                clickedPiece.Move(clickedTile.X, clickedTile.Y, SwapTime, true);
                targetPiece.Move(targetTile.X, targetTile.Y, SwapTime, true);
                AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_GEMMOVE_01);
                yield return StartCoroutine(WaitForPiecesMoveCompleted());
                EnablePlayerInput();
            }
            else
            {
                CommonUtils.TriggerTutAction(LevelBoardScreen.TutorialPanel, TutorialActionType.GEM_MATCH_MOVE);
                yield return StartCoroutine(WaitForPiecesMoveCompleted());

                CombinationsHolder comboHolder = new CombinationsHolder(this, true);
                comboHolder.AddCombination(targetPieceMatches);
                comboHolder.AddCombination(clickedPieceMatches);
                AddDelayedTask(new ClearAndRefillTask(this, comboHolder, true));
                DecTurnsLeft(true, true);
                EnablePlayerInput();
            }
        }

        public void DecTurnsLeft(bool scheduleTasks = true, bool disableInput = true)
        {
            if (mTurnsLeftCount < 1)
            {
                return;
            }

            mTurnsLeftCount--;
            OnTurnsLeftChanged();
            if (disableInput)
            {
                DisablePlayerInput();
            }
            if (scheduleTasks)
            {
                ScheduleEveryTurnTasks();
            }
            IncCurrentTurnNumber();

            if (mTurnsLeftCount == 0)
            {
                AddDelayedTask(new CheckWinConditionsTask(this));
            }
        }

        public void DoCheckWinConditions()
        {
            if (mMainWinConditionsComplete)
            {
                OnWinLevel();
            }
            else
            {
                OnFailLevel();
            }
        }

        public void ScheduleEveryTurnTasks()
        {
            AddDelayedTask(new ReshuffleBoardTask(this));
            if (mLevelData.firefliesActive)
            {
                AddDelayedTask(new UpdateMarksTask(this, TileMarkType.MARK_FIREFLY, true));
            }
            if (mLevelData.lizardsActive)
            {
                AddDelayedTask(new UpdateMarksTask(this, TileMarkType.MARK_LIZARD, true));
            }
            if (mLevelData.marksButtonsActive)
            {
                AddDelayedTask(new UpdateMarksTask(this, TileMarkType.MARK_BUTTON, true));
            }
        }

        public IEnumerator ClearAndRefillBoardRoutine(CombinationsHolder comboHolder, bool doMedallionCharging = true)
        {
            MyLog.AddLog("[DEBUG] ClearAndRefillBoardRoutine started");
            LogTurnParams();
            ResetToSwitchState();

            int onRefillClearCount = 0;
            do
            {
                yield return StartCoroutine(ClearAndCollapseRoutine(comboHolder, onRefillClearCount > 0, doMedallionCharging));
                comboHolder.Clear();
                mMatchFinder.FindAllMatches(comboHolder);
                onRefillClearCount++;
            }
            while (comboHolder.ComboCount != 0);

            foreach (BoardTile tile in mTiles)
            {
                GamePiece piece = tile.CurPiece;
                if (piece == null)
                {
                    continue;
                }
                piece.MarkedScheduledRemoving = false;
            }
        }

        protected void LogTurnParams()
        {
            StringBuilder winConditionsText = new StringBuilder();
            foreach (ScoreCounter counter in mScoreCounters)
            {
                if (counter.WinDesc.WinType == WCT.WIN_NONE)
                {
                    continue;
                }
                winConditionsText.Append(" WC: [");
                winConditionsText.Append(counter.WinDesc.CurrentCount);
                winConditionsText.Append(" / ");
                winConditionsText.Append(counter.WinDesc.ConditionCount);
                winConditionsText.Append("] ");
            }

            MyLog.AddLog("------------------------------------------------------------------------------------");
            MyLog.AddLog("TURN#" + CurrentTurnNumber + " TURNS_LEFT: " + mTurnsLeftCount + "; Total Dust: " + mTotalDustScoreTemp + "; " + winConditionsText.ToString());
            MyLog.AddLog("MEDALLION: " + Medallion.CurMatchValue + " X " + Medallion.ChargeValue);
        }

        protected void CollapseColumns(List<int> columnIndices, float collapseTime)
        {
            float fallDistance = 0f;
            foreach (int column in columnIndices)
            {
                float columnSpeed = mColumnCollapseSpeedValues[Random.Range(0, mColumnCollapseSpeedValues.Length)];
                mColumnCollapseDelays[column] = columnSpeed;

                for (int iy = 0; iy < mHeight - 1; iy++)
                {
                    if (GetPieceAt(column, iy) != null)
                    {
                        continue;
                    }

                    for (int upperY = iy + 1; upperY < mHeight; upperY++)
                    {
                        GamePiece upperPiece = GetPieceAt(column, upperY);
                        if (upperPiece != null)
                        {
                            GetTileAt(column, upperY).ClearPiece();
                            fallDistance = upperY - iy;
                            GetTileAt(column, iy).AssignPieceDontMove(upperPiece);
                            upperPiece.StartMove(columnSpeed * fallDistance, columnSpeed * fallDistance * FallDelayCoef);
                            break;
                        }
                    }
                }
            }
        }

        protected IEnumerator ClearAndCollapseRoutine(CombinationsHolder comboHolder, bool onRefillClear, bool doMedallionCharging = true)
        {
            comboHolder.DetectAndFilterCombos();
            foreach (ComboInfo combo in comboHolder.Combinations)
            {
                HighlightPieces(combo.Items);
            }

            List<int> columnIndices = comboHolder.GetColumns();
            comboHolder.ApplyCombos();

            if (Medallion.Visible)
            {
                ComboInfo medallionCombo = null;
                bool createdByPlayer = false;
                foreach (ComboInfo combo in comboHolder.Combinations)
                {
                    createdByPlayer = combo.CreatedByPlayer;
                    combo.CountAsInteracted = createdByPlayer;
                    if (createdByPlayer && combo.ComboColor == Medallion.CurMatchValue)
                    {
                        medallionCombo = combo;
                    }
                }

                if (medallionCombo != null)
                {
                    foreach (ComboInfo combo in comboHolder.Combinations)
                    {
                        combo.CountAsInteracted = combo == medallionCombo;
                    }
                }
            }

            foreach (ComboInfo combo in comboHolder.Combinations)
            {
                bool isBonus = combo.BonusType != GamePiece.MatchValueType.Unknown;
                bool isAuto = !combo.CreatedByPlayer;

                if (Medallion.Visible && combo.WillChargeMedallion && doMedallionCharging)
                {
                    Medallion.ProcessComboColor(combo.ComboColor, combo.CountAsInteracted);
                }
                if (mLevelData.marksButtonsActive)
                {
                    ProcessButtonClearColor(combo.ComboColor);
                }

                RemoveCombination(combo);

                if (isAuto)
                {
                    if (isBonus)
                    {
                        if (onRefillClear)
                        {
                            mAutoBonusOnRefillCounter++;
                        }
                        mAutoBonusCounter++;
                        AddFileLogRecord("AUTO BONUS +1, turn:dink# " + mCurrentTurnNumber + ":" + mCurrentTurnDink);
                    }
                    else
                    {
                        if (onRefillClear)
                        {
                            mAutoMatchOnRefillCounter++;
                        }
                        mAutoMatchCounter++;
                        AddFileLogRecord("AUTO MATCH +1, turn:dink# " + mCurrentTurnNumber + ":" + mCurrentTurnDink);
                    }
                }
                else if (isBonus)
                {
                    mPlayerBonusCounter++;
                }
                else
                {
                    mPlayerMatchCounter++;
                }
                UpdateTotalStats();
            }

            while (mRemoveAnimationCount > 0)
            {
                yield return null;
            }

            foreach (BonusPieceInfo bonusInfo in comboHolder.BonusList)
            {
                FillGivenPieceAt(bonusInfo.x, bonusInfo.y, bonusInfo.BonusType, 0f, GetColumnCollapseDelay(bonusInfo.x));
                TutorialHelper.TriggerMatchBonus(LevelBoardScreen.TutorialPanel, bonusInfo.BonusType);
            }

            MyLog.AddLog("[Anim-DEBUG] Remove anim COMPLETED: " + mRemoveAnimationCount);
            CollapseColumns(columnIndices, 0.05f);
            mLastClickedTile = null;
            mLastTargetTile = null;
            yield return StartCoroutine(FillBoardCoroutine(false, false));
        }

        protected void UpdateTotalStats()
        {
            StringBuilder statsText = new StringBuilder();

            string autoStats = "[TOTAL AUTO STATS] \n\tAutoBonus: " + mAutoBonusCounter + " (on refill " + mAutoBonusOnRefillCounter
                + ") \n\tAutoMatch: " + mAutoMatchCounter + " (on refill " + mAutoMatchOnRefillCounter + ")";
            AddFileLogRecord(autoStats);
            statsText.Append(autoStats);

            string playerStats = "[TOTAL PLAYER STATS] \n\tPlayerMatchBonus: " + mPlayerBonusCounter + "\n\tPlayerMatch: " + mPlayerMatchCounter
                + "\n\tPlayerBonusActivation: " + mPlayerBonusActivationCounter + " (total " + mTotalBonusActivationCounter + ")";
            AddFileLogRecord(playerStats);
            statsText.Append("\n\n");
            statsText.Append(playerStats);

            string medallionStats = "[MEDALLION] \n\tUsages: { " + mMedallionUsages[0] + " - " + mMedallionUsages[1] + " - " + mMedallionUsages[2] + " }";
            AddFileLogRecord(medallionStats);
            statsText.Append("\n\n");
            statsText.Append(medallionStats);

            LevelBoardScreen.GameController.SetLevelStatsDbgText(statsText.ToString());
        }

        protected bool IsCollapsed(List<GamePiece> gamePieces)
        {
            foreach (GamePiece piece in gamePieces)
            {
                if (piece != null)
                {
                    if (piece.transform.position.y - piece.Y > 0.001f)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        protected void HighlightPieces(List<GamePiece> gamePieces)
        {
            foreach (GamePiece piece in gamePieces)
            {
                if (piece == null)
                {
                    continue;
                }
                if (piece.Tile == null)
                {
                    continue;
                }
                piece.Tile.HighlightTileOn(Color.white);
            }
        }

        protected void HighlightAllTilesOff()
        {
            for (int ix = 0; ix < mWidth; ix++)
            {
                for (int iy = 0; iy < mHeight; iy++)
                {
                    mTiles[ix, iy].HighlightTileOff();
                }
            }
        }

        public GamePiece GetRandomGamePiece(bool excludeBonusPieces, bool excludeMarkedPieces = false, bool excludeBlockedTiles = true)
        {
            int attemptsLeft = mWidth * mHeight / 2;
            GamePiece result = null;
            while (result == null && attemptsLeft > 0)
            {
                attemptsLeft--;
                BoardTile tile = mProbabilityField[Random.Range(0, mProbabilityField.Count)];
                if (tile == null)
                {
                    continue;
                }
                if (tile.CurPiece == null)
                {
                    continue;
                }
                if (excludeBonusPieces && tile.CurPiece.IsBonusPiece())
                {
                    continue;
                }
                if (excludeMarkedPieces && tile.CurPiece.CurrentMark != null)
                {
                    continue;
                }
                if (excludeBlockedTiles && tile.IsBlocked)
                {
                    continue;
                }
                result = tile.CurPiece;
            }
            return result;
        }

        public List<GamePiece> GetRandomPieceListImportantColors(int neededCount, bool excludeBonusPieces, bool excludeMarkedPieces = false, bool excludeBlockedTiles = true, bool excludeMedColor = false)
        {
            mRandomListPieces.Clear();
            List<GamePiece> result = new List<GamePiece>();
            bool medallionActive = mLevelData != null ? mLevelData.medallionActive : false;

            for (int ix = 0; ix < mWidth; ix++)
            {
                for (int iy = 0; iy < mHeight; iy++)
                {
                    BoardTile tile = mTiles[ix, iy];
                    GamePiece piece = tile.CurPiece;
                    if (piece == null)
                    {
                        continue;
                    }
                    if (excludeBonusPieces && piece.IsBonusPiece())
                    {
                        continue;
                    }
                    if (excludeMarkedPieces && piece.CurrentMark != null)
                    {
                        continue;
                    }
                    if (excludeBlockedTiles && tile.IsBlocked)
                    {
                        continue;
                    }
                    if (medallionActive && excludeMedColor && piece.MatchValue == Medallion.CurMatchValue)
                    {
                        continue;
                    }
                    if (IsColorImportant((int)piece.MatchValue))
                    {
                        mRandomListPieces.Add(piece);
                    }
                }
            }

            result.AddRange(mRandomListPieces);
            while (result.Count > neededCount)
            {
                result.RemoveAt(Random.Range(0, result.Count));
            }

            int missingCount = neededCount - result.Count;
            for (int index = 0; index < missingCount; index++)
            {
                GamePiece piece = GetRandomGamePiece(excludeBonusPieces, excludeMarkedPieces, excludeBlockedTiles);
                if (piece == null || result.Contains(piece))
                {
                    continue;
                }
                result.Add(piece);
            }
            return result;
        }

        public List<GamePiece> GetRandomPieceListByColor(int neededCount, GamePiece.MatchValueType givenValue, bool excludeMarkedPieces, bool excludeBlockedTiles,
            bool addRandomColorsIfNeeded = false, bool selectImportantColorsOnly = false, LinkedList<GamePiece.MatchValueType> excludeColors = null, bool excludeBonusPieces = false)
        {
            mRandomListPieces.Clear();
            for (int ix = 0; ix < mWidth; ix++)
            {
                for (int iy = 0; iy < mHeight; iy++)
                {
                    BoardTile tile = mTiles[ix, iy];
                    GamePiece piece = tile.CurPiece;
                    if (piece == null)
                    {
                        continue;
                    }
                    if (excludeMarkedPieces && piece.CurrentMark != null)
                    {
                        continue;
                    }
                    if (excludeBlockedTiles && tile.IsBlocked)
                    {
                        continue;
                    }
                    if (excludeBonusPieces && piece.IsBonusPiece())
                    {
                        continue;
                    }
                    if (excludeColors != null && excludeColors.Contains(piece.MatchValue))
                    {
                        continue;
                    }

                    if (selectImportantColorsOnly)
                    {
                        if (IsColorImportant((int)piece.MatchValue))
                        {
                            mRandomListPieces.Add(piece);
                        }
                    }
                    else if (givenValue == piece.MatchValue || givenValue == GamePiece.MatchValueType.Unknown)
                    {
                        mRandomListPieces.Add(piece);
                    }
                }
            }

            List<GamePiece> result = new List<GamePiece>();
            result.AddRange(mRandomListPieces);

            if (addRandomColorsIfNeeded && result.Count < neededCount)
            {
                int attempts = 0;
                while (result.Count < neededCount && attempts < REFILL_MAX)
                {
                    attempts++;
                    GamePiece piece = GetRandomGamePiece(true, excludeMarkedPieces, excludeBlockedTiles);
                    if (piece != null && !result.Contains(piece))
                    {
                        result.Add(piece);
                    }
                }
            }

            while (result.Count > neededCount)
            {
                result.RemoveAt(Random.Range(0, result.Count));
            }
            return result;
        }

        protected GamePiece.MatchValueType GetBonusTypeByProbability()
        {
            return mLastMoveBonusTypeProbabilities[Random.Range(0, mLastMoveBonusTypeProbabilities.Count)];
        }

        public IEnumerator MakeLastTurnEffect()
        {
            MyLog.AddLog("LAST MOVE EFFECT Started");
            mLastTurnStarted = true;
            LevelBoardScreen.AddFloatText(
                LocaleManager.Instance.Resolve("$FinishingMove") + ": " + mTurnsLeftCount, FloatMessageType.FM_LASTTURN, 3f, 0f, 0f,
                FloatChannelType.CHANNEL_GENERAL);
            yield return new WaitForSeconds(0.2f);

            int bonusScoreValue = GetDustPerTurnCost() * mTurnsLeftCount;
            if (bonusScoreValue > 0)
            {
                mScoreValue += bonusScoreValue;
                LevelBoardScreen.AddFloatText(
                    LocaleManager.Instance.Resolve("$Dust") + ": " + bonusScoreValue, FloatMessageType.FLOAT_MESSAGE_GOOD, 1.5f, 0.5f, 0.2f,
                    FloatChannelType.CHANNEL_GENERAL);
                OnScoreValueChanged(bonusScoreValue);
            }

            int bonusPerTurn = System.Math.Max(1, mLevelData.lastMoveBonusCount);
            int bonusTurnCount = System.Math.Max(mLevelData.lastMoveCyclesMin, mTurnsLeftCount);
            bonusTurnCount = System.Math.Min(bonusTurnCount, mLevelData.lastMoveCyclesMax);
            if (bonusTurnCount < 2)
            {
                bonusTurnCount = 1;
            }

            for (int turnIndex = 0; turnIndex < bonusTurnCount; turnIndex++)
            {
                MyLog.AddLog("LAST MOVE EFFECT iteration, turns left " + mTurnsLeftCount);
                CombinationsHolder bonusCombos = new CombinationsHolder(this, false);

                // activate bonuses already on the board
                foreach (BoardTile tile in mTiles)
                {
                    GamePiece piece = tile.CurPiece;
                    if (piece == null)
                    {
                        continue;
                    }
                    if (!piece.IsBonusPiece())
                    {
                        continue;
                    }
                    piece.AddBonusPowerCombo(bonusCombos);
                    piece.PlayActivationSfx();
                }

                for (int bonusIndex = 0; bonusIndex < bonusPerTurn; bonusIndex++)
                {
                    GamePiece piece = GetRandomGamePiece(true, false, true);
                    if (piece == null)
                    {
                        mTurnsLeftCount = 0;
                        bonusTurnCount = 0;
                        break;
                    }
                    piece.SetPieceType(GetBonusTypeByProbability());
                    piece.Selected = true;
                    DecTurnsLeft(false, true);
                    piece.AddBonusPowerCombo(bonusCombos);
                    piece.PlayActivationSfx();
                }

                yield return new WaitForSeconds(0.25f);
                yield return StartCoroutine(ClearAndRefillBoardRoutine(bonusCombos, true));
            }

            DecTurnsLeft(false, true);
            yield return new WaitForSeconds(0.1f);
            mTurnsLeftCount = 0;
            OnTurnsLeftChanged();
        }

        public bool IsLevelInProgress
        {
            get { return mTurnsLeftCount > 0; }
        }

        public IEnumerator ReshuffleRoutine()
        {
            if (!IsLevelInProgress)
            {
                yield break;
            }

            if (!LevelBoardScreen.MistyWayLevel
                && !LevelBoardScreen.GameController.CurrentProfile.IsTutorialCompleted(LevelBoardScreen.CurrentLevelId)
                && mTutorialTurnShown < mCurrentTurnNumber)
            {
                LevelBoardScreen.TutorialPanel.OnNewTurn(mCurrentTurnNumber);
                mTutorialTurnShown = mCurrentTurnNumber;
            }

            int bonusPiecesCount = mMatchFinder.CountBonusPieces();
            int matchBonusCount = 0;
            mReshuffleColorsBuf.Clear();
            for (int colorIndex = 0; colorIndex < BoardStats.BASIC_COLORS_COUNT; colorIndex++)
            {
                mReshuffleColorsBuf.Add(new ColorCountInfo((GamePiece.MatchValueType)colorIndex));
            }

            mAvailableMovesCount = mMatchFinder.CountAvailableMoves(mReshuffleColorsBuf, out matchBonusCount);
            mCountAvailableMovesTurn = mCurrentTurnNumber;
            MyLog.AddLog("RESHUFFLE TASK: " + mAvailableMovesCount);
            LevelBoardScreen.RefreshAvailableMovesInfo(mAvailableMovesCount.ToString(), mReshuffleColorsBuf, bonusPiecesCount, matchBonusCount);

            if (bonusPiecesCount > 0)
            {
                MyLog.AddLog("RESHUFFLE TASK: bonuses found");
                yield break;
            }

            if (mAvailableMovesCount < 1)
            {
                yield return StartCoroutine(mMatchFinder.ReshufflePiecesRoutine());
                CombinationsHolder comboHolder = new CombinationsHolder(this, true);
                yield return StartCoroutine(ClearAndRefillBoardRoutine(comboHolder, true));
            }
        }

        public List<ColorCountInfo> GetReshuffleColorsInfo()
        {
            if (mCountAvailableMovesTurn < mCurrentTurnNumber)
            {
                int matchBonusCount = 0;
                mAvailableMovesCount = mMatchFinder.CountAvailableMoves(mReshuffleColorsBuf, out matchBonusCount);
                mCountAvailableMovesTurn = mCurrentTurnNumber;
            }
            return mReshuffleColorsBuf;
        }

        public void PlaceBlockers()
        {
            foreach (MysteryGeneral.TileData tileData in mLevelData.tiles)
            {
                if (tileData.blocker == 0)
                {
                    continue;
                }

                GamePiece piece = GetPieceAt(tileData.x, tileData.y);
                if (piece == null)
                {
                    continue;
                }
                piece.SetBlockerType(tileData.blocker == 1 ? BlockerTileType.BLOCKER_SINGLE : BlockerTileType.BLOCKER_DOUBLE, 0.3f);
            }
        }

        protected void CreateProbabilityField()
        {
            if (mLevelData == null)
            {
                return;
            }

            mProbabilityField.Clear();
            foreach (MysteryGeneral.TileData tileData in mLevelData.tiles)
            {
                BoardTile tile = GetTileAt(tileData.x, tileData.y);
                if (tile == null)
                {
                    continue;
                }
                tile.tileData = tileData;
                int weight = tileData.prob / 10;
                for (int index = 0; index < weight; index++)
                {
                    mProbabilityField.Add(tile);
                }
            }
            MyLog.AddLog("[DBG] Probability field built, size: " + mProbabilityField.Count);
        }

        public GamePiece GetRandomMarkSpawnPiece(TileMarkType markType)
        {
            BoardTile spawnTile = null;
            if (markType == TileMarkType.MARK_FIREFLY && mSpawnPointsFireflies.Count > 0)
            {
                spawnTile = mSpawnPointsFireflies[0];
                mSpawnPointsFireflies.RemoveAt(0);
            }
            if (markType == TileMarkType.MARK_LIZARD && mSpawnPointsLizards.Count > 0)
            {
                spawnTile = mSpawnPointsLizards[0];
                mSpawnPointsLizards.RemoveAt(0);
            }
            if (markType == TileMarkType.MARK_BUTTON && mSpawnPointsButtons.Count > 0)
            {
                spawnTile = mSpawnPointsButtons[0];
                mSpawnPointsButtons.RemoveAt(0);
            }

            if (spawnTile != null && !spawnTile.IsBlocked && spawnTile.CurPiece != null && spawnTile.CurPiece.CurrentMark == null)
            {
                return spawnTile.CurPiece;
            }

            mMarksFilteredList.Clear();
            foreach (BoardTile tile in mTiles)
            {
                GamePiece piece = tile.CurPiece;
                if (piece == null)
                {
                    continue;
                }
                if (piece.IsBonusPiece())
                {
                    continue;
                }
                if (piece.CurrentMark != null)
                {
                    continue;
                }
                if (piece.IsBlocked)
                {
                    continue;
                }
                if (markType == TileMarkType.MARK_FIREFLY && !mLevelData.firefliesSpawnColors[(int)piece.MatchValue])
                {
                    continue;
                }
                if (markType == TileMarkType.MARK_LIZARD && !mLevelData.lizardsSpawnColors[(int)piece.MatchValue])
                {
                    continue;
                }
                if (markType == TileMarkType.MARK_BUTTON && !mLevelData.marksButtonsSpawnColors[(int)piece.MatchValue])
                {
                    continue;
                }

                int weight = tile.tileData != null ? tile.tileData.prob / 10 : 1;
                for (int index = 0; index < weight; index++)
                {
                    mMarksFilteredList.Add(piece);
                }
            }

            if (mMarksFilteredList.Count > 0)
            {
                MyLog.AddLog("GetRandomMarkSpawnPiece, filteredList.Count: " + mMarksFilteredList.Count);
                return mMarksFilteredList[Random.Range(0, mMarksFilteredList.Count)];
            }
            return null;
        }

        public void UpdateMedallion()
        {
            if (!Medallion.Visible)
            {
                return;
            }
            Medallion.UpdateColor();
        }

        protected void InitWinConditions()
        {
            LevelBoardScreen.ScoreCounterMain01.Init(new WinConditionDesc((WCT)mLevelData.mainWinConditionType01, mLevelData.mainWinConditionValue01));
            LevelBoardScreen.ScoreCounterMain02.Init(new WinConditionDesc((WCT)mLevelData.mainWinConditionType02, mLevelData.mainWinConditionValue02));
            LevelBoardScreen.ScoreCounterSecond01.Init(new WinConditionDesc((WCT)mLevelData.secondWinConditionType01, mLevelData.secondWinConditionValue01));
            LevelBoardScreen.ScoreCounterSecond02.Init(new WinConditionDesc((WCT)mLevelData.secondWinConditionType02, mLevelData.secondWinConditionValue02));

            mScoreCounters.Clear();
            if (LevelBoardScreen.ScoreCounterMain01.WinDesc.WinType != WCT.WIN_NONE)
            {
                mScoreCounters.Add(LevelBoardScreen.ScoreCounterMain01);
            }
            if (LevelBoardScreen.ScoreCounterMain02.WinDesc.WinType != WCT.WIN_NONE)
            {
                mScoreCounters.Add(LevelBoardScreen.ScoreCounterMain02);
            }
            if (LevelBoardScreen.ScoreCounterSecond01.WinDesc.WinType != WCT.WIN_NONE)
            {
                mScoreCounters.Add(LevelBoardScreen.ScoreCounterSecond01);
            }
            if (LevelBoardScreen.ScoreCounterSecond02.WinDesc.WinType != WCT.WIN_NONE)
            {
                mScoreCounters.Add(LevelBoardScreen.ScoreCounterSecond02);
            }
        }

        protected void ProcessDustInc(int value)
        {
            if (value < 1)
            {
                return;
            }

            foreach (ScoreCounter counter in mScoreCounters)
            {
                if (counter.WinDesc.WinType == WCT.SCORE_DUST)
                {
                    counter.AddValue(value);
                }
            }
            CheckWinConditions();
        }

        protected void ProcessValueGPInc(int value, GamePiece.MatchValueType gpType)
        {
            if (value < 1)
            {
                return;
            }

            foreach (ScoreCounter counter in mScoreCounters)
            {
                if (counter.WinDesc.WinType < WCT.COLOR_PIECES_BASE || counter.WinDesc.WinType > WCT.COLOR_PIECES_CYAN)
                {
                    continue;
                }
                if (counter.WinDesc.IsEqualToMatchValue(gpType))
                {
                    counter.AddValue(value);
                }
            }
            CheckWinConditions();
        }

        public void ProcessMarkTileInc(int value, TileMarkType markType, GamePiece.MatchValueType gpType)
        {
            if (value < 1)
            {
                return;
            }

            foreach (ScoreCounter counter in mScoreCounters)
            {
                if (counter.WinDesc.WinType < WCT.FIREFLIES_ON_COLOR_BASE || counter.WinDesc.WinType > WCT.LIZARDS_ON_COLOR_CYAN)
                {
                    continue;
                }
                if (counter.WinDesc.IsEqualToMarkType(markType, gpType))
                {
                    counter.AddValue(value);
                }
            }

            foreach (ScoreCounter counter in mScoreCounters)
            {
                if (counter.WinDesc.WinType == WCT.FIREFLIES_TOTAL && markType == TileMarkType.MARK_FIREFLY)
                {
                    counter.AddValue(value);
                }
                if (counter.WinDesc.WinType == WCT.LIZARDS_TOTAL && markType == TileMarkType.MARK_LIZARD)
                {
                    counter.AddValue(value);
                }
            }
            CheckWinConditions();
        }

        protected void InitTileMarksCount()
        {
            mCurFirefliesCount = mLevelData.firefliesActive ? mLevelData.firefliesMinValue : 0;
            mCurLizardsCount = mLevelData.lizardsActive ? mLevelData.lizardsMinValue : 0;

            mCurMarkButtonsCount = mLevelData.marksButtonsActive ? mLevelData.marksButtonsMinValue : 0;
            TileMarksBonusCount = 0;

            mMarksButtonsSpawnAllowed = true;
            mForestPassCountLeft = mLevelData.forestPassCount;
        }

        public int GetMaxMarkCount(TileMarkType markType)
        {
            if (markType == TileMarkType.MARK_FIREFLY)
            {
                return mCurFirefliesCount;
            }
            else if (markType == TileMarkType.MARK_LIZARD)
            {
                return mCurLizardsCount;
            }
            else
            {
                return mCurMarkButtonsCount;
            }
        }

        public void OnButtonsSpawned()
        {
            mMarksButtonsSpawnAllowed = false;
        }

        public bool IsMarksButtonsSpawnAllowed
        {
            get { return mMarksButtonsSpawnAllowed; }
        }

        public void OnForestPass()
        {
            mMarksButtonsSpawnAllowed = true;
        }

        public int GetCurMarkCount(TileMarkType markType)
        {
            int result = 0;
            foreach (TileMark mark in LiveTileMarks)
            {
                if (mark.MarkType == markType)
                {
                    result++;
                }
            }
            return result;
        }

        public void RemoveMarkFromLiveList(TileMark tileMark)
        {
            if (!LiveTileMarks.Contains(tileMark))
            {
                return;
            }

            LiveTileMarks.Remove(tileMark);
        }

        public void AddTileMarkToField(TileMarkType markType, int markNumber, bool addForever)
        {
            if (markType == TileMarkType.MARK_FIREFLY)
            {
                if (mLevelData.firefliesActive)
                {
                    if (!addForever)
                    {
                        TileMarksBonusCount += markNumber;
                        if (GameConfigData.VisualDebugLogEnalbed)
                        {
                            LevelBoardScreen.AddFloatText(
                            LocaleManager.Instance.Resolve("$Firefly") + " +" + markNumber, FloatMessageType.FLOAT_MESSAGE_WARNING, 1.5f, 0.5f, 0.2f,
                            FloatChannelType.CHANNEL_GENERAL);
                        }
                    }
                    else
                    {
                        if (mCurFirefliesCount < mLevelData.firefliesMaxValue && GameConfigData.VisualDebugLogEnalbed)
                        {
                            LevelBoardScreen.AddFloatText(
                            LocaleManager.Instance.Resolve("$Firefly") + " +" + markNumber + " " + LocaleManager.Instance.Resolve("$Constantly"),
                            FloatMessageType.FLOAT_MESSAGE_WARNING, 1.5f, 0.5f, 0.2f, FloatChannelType.CHANNEL_GENERAL);
                        }
                        mCurFirefliesCount = System.Math.Min(mCurFirefliesCount + markNumber, mLevelData.firefliesMaxValue);
                    }

                }
            }
            if (markType == TileMarkType.MARK_LIZARD)
            {
                if (mLevelData.lizardsActive)
                {
                    if (!addForever)
                    {
                        TileMarksBonusCount += markNumber;
                        if (GameConfigData.VisualDebugLogEnalbed)
                        {
                            LevelBoardScreen.AddFloatText(
                            LocaleManager.Instance.Resolve("$Lizard") + " +" + markNumber, FloatMessageType.FLOAT_MESSAGE_WARNING, 1.5f, 0.5f, 0.2f,
                            FloatChannelType.CHANNEL_GENERAL);
                        }
                    }
                    else
                    {
                        if (mCurLizardsCount < mLevelData.lizardsMaxValue && GameConfigData.VisualDebugLogEnalbed)
                        {
                            LevelBoardScreen.AddFloatText(
                            LocaleManager.Instance.Resolve("$Lizard") + " +" + markNumber + " " + LocaleManager.Instance.Resolve("$Constantly"),
                            FloatMessageType.FLOAT_MESSAGE_WARNING, 1.5f, 0.5f, 0.2f, FloatChannelType.CHANNEL_GENERAL);
                        }
                        mCurLizardsCount = System.Math.Min(mCurLizardsCount + markNumber, mLevelData.lizardsMaxValue);
                    }
                }
            }

            if (markType == TileMarkType.MARK_BUTTON)
            {
                if (mLevelData.marksButtonsActive)
                {
                    int curButtonNum = GetCurMarkCount(TileMarkType.MARK_BUTTON);
                    int max = mLevelData.marksButtonsMaxValue;

                    TileMarksBonusCount += System.Math.Min(markNumber, max - curButtonNum);
                }
            }
        }
        // This option creates floatte messages and updates marks
        // Applies all effects of combo earnings
        // mode = 0 - no costant effect, just bonus
        // mode > 0 - bonus + constant effect
        public void ApplyMarkAddEffect(int mode)
        {
            if (mLevelData.firefliesActive)
            {
                if (mode == 0)
                {
                    TileMarksBonusCount++;
                    if (GameConfigData.VisualDebugLogEnalbed)
                    {
                        LevelBoardScreen.AddFloatText(
                                LocaleManager.Instance.Resolve("$Firefly") + " +1", FloatMessageType.FLOAT_MESSAGE_WARNING, 1.5f, 0.5f, 0.2f,
                                FloatChannelType.CHANNEL_GENERAL);
                    }
                }
                if (mode > 0)
                {
                    if (mCurFirefliesCount < mLevelData.firefliesMaxValue && GameConfigData.VisualDebugLogEnalbed)
                    {
                        LevelBoardScreen.AddFloatText(
                                LocaleManager.Instance.Resolve("$Firefly") + " +1 " + LocaleManager.Instance.Resolve("$Constantly"),
                                FloatMessageType.FLOAT_MESSAGE_WARNING, 1.5f, 0.5f, 0.2f, FloatChannelType.CHANNEL_GENERAL);
                    }
                    mCurFirefliesCount = System.Math.Min(mCurFirefliesCount + 1, mLevelData.firefliesMaxValue);
                }
                AddDelayedTask(new UpdateMarksTask(this, TileMarkType.MARK_FIREFLY, false));
            }
            if (mLevelData.lizardsActive)
            {
                if (mode == 0)
                {
                    TileMarksBonusCount++;
                    if (GameConfigData.VisualDebugLogEnalbed)
                    {
                        LevelBoardScreen.AddFloatText(
                                LocaleManager.Instance.Resolve("$Lizard") + " +1", FloatMessageType.FLOAT_MESSAGE_WARNING, 1.5f, 0.5f, 0.2f,
                                FloatChannelType.CHANNEL_GENERAL);
                    }
                }
                if (mode > 0)
                {
                    if (mCurLizardsCount < mLevelData.lizardsMaxValue && GameConfigData.VisualDebugLogEnalbed)
                    {
                        LevelBoardScreen.AddFloatText(
                                LocaleManager.Instance.Resolve("$Lizard") + " +1 " + LocaleManager.Instance.Resolve("$Constantly"),
                                FloatMessageType.FLOAT_MESSAGE_WARNING, 1.5f, 0.5f, 0.2f, FloatChannelType.CHANNEL_GENERAL);
                    }
                    mCurLizardsCount = System.Math.Min(mCurLizardsCount + 1, mLevelData.lizardsMaxValue);
                }
                AddDelayedTask(new UpdateMarksTask(this, TileMarkType.MARK_LIZARD, false));
            }
        }

        protected void ProcessClearButton(GamePiece.MatchValueType gpType)
        {
            foreach (ScoreCounter counter in mScoreCounters)
            {
                if (counter.WinDesc.WinType == MysteryGeneral.WinConditionType.BUTTONS_TOTAL)
                {
                    counter.AddValue(1);
                }
                else if ((counter.WinDesc.WinType >= MysteryGeneral.WinConditionType.BUTTONS_ON_CLEAR_BASE)
                    && (counter.WinDesc.WinType <= MysteryGeneral.WinConditionType.BUTTONS_ON_CLEAR_CYAN))
                {
                    if (counter.WinDesc.IsEqualToButtonClearType(gpType))
                    {
                        counter.AddValue(1);
                    }
                }
            }
        }

        protected void ProcessRemoveButton(GamePiece.MatchValueType gpType) // explicitly remove of button mark with giving score points
        {
            foreach (ScoreCounter counter in mScoreCounters)
            {
                if (counter.WinDesc.WinType == MysteryGeneral.WinConditionType.BUTTONS_REMOVE_PENALTY)
                {
                    counter.AddValue(1);
                }
            }
            CheckWinConditions();
        }

        public void ProcessBlockerRemovementInc(int value)
        {
            if (value < 1)
            {
                return;
            }

            foreach (ScoreCounter counter in mScoreCounters)
            {
                if (counter.WinDesc.WinType == MysteryGeneral.WinConditionType.REMOVE_BLOCKERS
                    || counter.WinDesc.WinType == MysteryGeneral.WinConditionType.CLEAR_PIECES)
                {
                    counter.AddValue(value);
                }
            }

            CheckWinConditions();
        }

        protected void ProcessForestPassInc()
        {
            foreach (ScoreCounter counter in mScoreCounters)
            {
                if (counter.WinDesc.WinType == WCT.FOREST_PASS_TOTAL)
                {
                    counter.AddValue(1);
                }
            }
            CheckWinConditions();
        }

        public float GetColumnCollapseDelay(int columnIndex)
        {
            if (columnIndex < 0 || columnIndex >= mColumnCollapseDelays.Length)
            {
                return 0f;
            }
            return mColumnCollapseDelays[columnIndex];
        }

        public bool WasTileInteracted(BoardTile tile)
        {
            return tile == mLastClickedTile || tile == mLastTargetTile;
        }

        public void OnTileHintMouseOver(BoardTile tile)
        {
            if (tile != null)
            {
                LevelBoardScreen.HintTileInfoText.text = "NONE";
                GamePiece piece = tile.CurPiece;
                if (piece != null)
                {
                    mCurHintOverGP = piece;
                    int colorCount = GetColorPiecesCount(piece.MatchValue);
                    HighlightPiecesOfColor(piece.MatchValue);
                    LevelBoardScreen.HintTileInfoText.text = BoardStats.CompileColorsInfoString(piece, colorCount, mTiles);
                }
            }
            else if (mCurHintOverGP != null)
            {
                mCurHintOverGP = null;
                LevelBoardScreen.HintTileInfoText.text = "NONE";
                HighlightPiecesOfColor(GamePiece.MatchValueType.Unknown);
            }
        }

        protected void HighlightPiecesOfColor(GamePiece.MatchValueType valueType)
        {
            foreach (BoardTile tile in mTiles)
            {
                GamePiece piece = tile.CurPiece;
                if (piece == null)
                {
                    continue;
                }

                if (valueType == GamePiece.MatchValueType.Unknown)
                {
                    tile.HighlightTileOff();
                    tile.SetFadeOff(true);
                }
                else if (piece.MatchValue == valueType)
                {
                    tile.SetFadeOff(true);
                    tile.HighlightTileOn(Color.white);
                }
                else
                {
                    tile.HighlightTileOff();
                    tile.SetFadeOff(false);
                }
            }
        }

        protected void ProcessButtonClearColor(GamePiece.MatchValueType removedPieceType)
        {
            foreach (BoardTile tile in mTiles)
            {
                GamePiece piece = tile.CurPiece;
                if (piece == null)
                {
                    continue;
                }
                if (piece.MarkedScheduledRemoving)
                {
                    continue;
                }
                if (piece.CurrentMark == null)
                {
                    continue;
                }
                if (piece.CurrentMark.MarkType != TileMarkType.MARK_BUTTON)
                {
                    continue;
                }
                if (piece.MatchValue != removedPieceType)
                {
                    continue;
                }
                DoClearButton(piece);
            }
        }

        public void DoClearButton(GamePiece gp)
        {
            gp.CurrentMark.ClearButton();
            ProcessClearButton(gp.MatchValue);
        }

        public void TryToPassForest()
        {
            if (!mLevelData.marksButtonsActive)
            {
                return;
            }
            if (mForestPassCountLeft < 1)
            {
                return;
            }

            mForestPassCountLeft--;
            AddDelayedTask(new ForestPassTask(this));
            ProcessForestPassInc();
        }

        protected void InitMarkSpawnTiles()
        {
            mSpawnPointsFireflies.Clear();
            mSpawnPointsLizards.Clear();
            mSpawnPointsButtons.Clear();

            for (int index = 0; index < mLevelData.tiles.Length; index++)
            {
                MysteryGeneral.TileData tileData = mLevelData.tiles[index];
                if (tileData.spawn == 0)
                {
                    continue;
                }

                bool[] spawnInfo = MysteryGeneral.MyJsonHelper.ParseSpawnInfo(tileData.spawn);
                BoardTile tile = GetTileAt(tileData.x, tileData.y);
                if (spawnInfo[0])
                {
                    mSpawnPointsFireflies.Add(tile);
                }
                if (spawnInfo[1])
                {
                    mSpawnPointsLizards.Add(tile);
                }
                if (spawnInfo[2])
                {
                    mSpawnPointsButtons.Add(tile);
                }
            }
        }

        protected int GetDustPerTurnCost()
        {
            if (mLevelData.DustCostPerTurn > -1)
            {
                return mLevelData.DustCostPerTurn;
            }
            return GameConfigData.DustCostPerTurn;
        }

        public void IncrementBonusActivationCounter()
        {
            mTotalBonusActivationCounter++;
        }

        public void ApplyMedallionPower(int chargeValue) // to avoid public, it`s usefull to pass copy of Medallion than ref
        {
            CommonUtils.TriggerTutAction(LevelBoardScreen.TutorialPanel, TutorialActionType.MEDALLION_ACTIVATION);
            ResetToSwitchState();

            mMedallionUsages[chargeValue - 1]++;
            MyLog.AddLog("[MEDALLION][USAGE] Used with " + Medallion.CurMatchValue + " X " + chargeValue);
            MyLog.AddLog("[MEDALLION] Usages: { " + mMedallionUsages[0] + " - " + mMedallionUsages[1] + " - " + mMedallionUsages[2] + " }");

            foreach (MedallionEffect effect in Medallion.GetCurrentEffects(chargeValue))
            {
                mMedallionEffectsQueue.Enqueue(effect);
            }
            DequeueMedallionEffects();
        }

        public void DequeueMedallionEffects()
        {
            if (mMedallionEffectsQueue.Count < 1)
            {
                return;
            }

            MedallionEffect effect = mMedallionEffectsQueue.Dequeue();
            effect.Apply();
            LevelBoardScreen.AddOptionalVisualLogMsg("MedEffect apllied: " + effect.GetType().Name + " mode: " + effect.Mode);
        }

        public bool IsMedEffectRunning()
        {
            if (mMedallionEffectsQueue.Count > 0)
            {
                return true;
            }
            if (mDeferredMedEffect != null)
            {
                return true;
            }

            return false;
        }

        public float GetReshuffleMoveTime()
        {
            return GameConfigData.ReshuffleMoveTimeMillis / 1000f;
        }
        public float GetRuneMoveEffectMoveTime()
        {
            return GameConfigData.RuneMoveEffectMoveTimeMillis / 1000f;
        }

        public bool IsColorAllowedForMark(int colorIndex, TileMarkType markType)
        {
            if (markType == TileMarkType.MARK_FIREFLY)
            {
                if (colorIndex < 0 || colorIndex >= mLevelData.firefliesSpawnColors.Length)
                {
                    return false;
                }
                return mLevelData.firefliesSpawnColors[colorIndex];
            }
            else if (markType == TileMarkType.MARK_LIZARD)
            {
                if (colorIndex < 0 || colorIndex >= mLevelData.lizardsSpawnColors.Length)
                {
                    return false;
                }
                return mLevelData.lizardsSpawnColors[colorIndex];
            }
            return true;
        }

        public void RestorePenaltyWinCounter(WCT winCondType, int count)
        {
            foreach (ScoreCounter counter in mScoreCounters)
            {
                if (counter.WinDesc.WinType == winCondType)
                {
                    counter.AddValue(-count);
                }
            }
            CheckWinConditions();
        }

        public bool MarkButtonsActive
        {
            get
            {
                if (mLevelData == null)
                {
                    return false;
                }
                return mLevelData.marksButtonsActive;
            }
        }

        public void ApplyBonusPowerOf(GamePiece gp)
        {
            gp.PlayActivationSfx();
            gp.ActivateBonusPower();
            mPlayerBonusActivationCounter++;
            UpdateTotalStats();
            TutorialHelper.TriggerApplyBonus(LevelBoardScreen.TutorialPanel, gp.MatchValue);
        }

        public void OnCheatSetWinCondition(int index)
        {
            if (index < 0 || index >= mScoreCounters.Count)
            {
                return;
            }
            ScoreCounter counter = mScoreCounters[index];
            if (counter.IsPenaltyCounter() || counter.WinDesc.WinType == WCT.WIN_NONE)
            {
                return;
            }
            counter.AddValue(counter.WinDesc.ConditionCount);
        }

        protected void OnCheatTransformPiece(GamePiece gp)
        {
            if (mSelectedGP != null) // not null value can be here only in BoardScreenMode.BOARD_SCREEN_SWITCH
            {
                // Reset Selection
                mSelectedGP.Selected = false;
                mSelectedGP = null;
            }
            if (gp == null)
            {
                return;
            }

            gp.SetPieceType(CheatPanelRef.SelectedType);
        }
    }
}
