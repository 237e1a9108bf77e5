/*
 * Represents one piece on a match board: its kind (a plain color or a bonus), its grid position
 * copied from the assigned tile, and the pooled visual objects that show it. Movement runs either
 * through a coroutine started by Move or through StartMove followed by a per-frame IterateMoving
 * call, and both paths share the mIsMoving guard. Bonus activation walks the board through
 * LevelBoard, gathers the affected pieces into a CombinationsHolder and recurses into any bonus it
 * reaches, using the combo mark so no piece is added twice. Init must supply the board, and
 * SetPieceType must build a visual before selection or sorting calls are made. ReleaseAllAssets
 * returns visuals to the pool and clears the per-use flags.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using ToolBox;
using UnityEngine;
using Utils;

namespace MysteryMatch
{
    /// <summary>
    /// The piece's match value decides which prefab is shown, which bonus effect runs and which
    /// sound plays. Its coordinates mirror the assigned tile and stay at -1 until a tile is set.
    /// </summary>
    public class GamePiece : MonoBehaviour
    {
        // State
        protected MatchValueType mMatchValue;
        [UnityEngine.Header("State params")]
        public MatchValueType ColorBombValueType = MatchValueType.Unknown;

        /// <summary>
        /// Grid column copied from the tile in the Tile setter; -1 means no tile has been assigned
        /// yet.
        /// </summary>
        private int mX = -1;
        private int mY = -1;

        // -------------------------
        // Animation Control
        // -------------------------
        [HeaderAttribute("Parent Objects")]
        
        public GameObject SpriteParent;

        /// <summary>
        /// Holds the disappear effect of the gem at the center of a combo. It stays inactive until
        /// SwitchToDisappearState takes the central branch, and ReleaseAllAssets turns it off
        /// again.
        /// </summary>
        public GameObject CenterPosParent;
        public GameObject CenterPosDisGemParent;
        public GameObject CenterPosDisDustParent;

        /// <summary>
        /// Holds the moving gem and trail of a gem that disappears away from the center. It is
        /// activated only after both are attached.
        /// </summary>
        public GameObject SidePosParent;
        public GameObject SidePosMoveGemParent;
        public GameObject SidePosMoveTrailParent;
        public AnimSource SidePosAnimSource;
        
        /// <summary>
        /// Easing choices shared by both movement paths; CustomCurve is honoured only by
        /// IterateMoving.
        /// </summary>
        public enum InterpType
        {
            Linear,
            EaseOut,
            EaseIn,
            SmoothStep,
            SmootherStep,
            CustomCurve
        }

        /// <summary>
        /// The ordinals matter. The first seven index per-color prefab arrays directly. Bonus kinds
        /// index the bonus prefab arrays after LightningHorz is subtracted, so LightningHorz maps
        /// to 0 and MegaColorBombBoom maps to 6.
        /// </summary>
        public enum MatchValueType
        {
            Yellow = 0,
            Blue = 1,
            Violet = 2,
            Green = 3,
            Red = 4,
            Cyan = 5,
            Pink = 6,
            Unknown = 7,
            LightningHorz = 8,
            LightningVert = 9,
            ColorBomb = 10,
            Lightning = 11,
            Boom = 12,
            ColorBombBoom = 13,
            MegaColorBombBoom = 14
        }

        [HeaderAttribute("Pieces and Bonuses")]
        public GameObject[] PieceTypePrefabs;
        /// <summary>
        /// Indexed by color ordinal in the central branch of SwitchToDisappearState.
        /// </summary>
        public GameObject[] DisappearBasicPrefabs;
        /// <summary>
        /// Indexed by the value minus LightningHorz, for example Boom (12) uses element 4.
        /// </summary>
        public GameObject[] BonusSelectedPrefabs;
        public GameObject[] BonusActivatedPrefabs;
        /// <summary>
        /// Indexed by the chosen color ordinal; there is one array for each color-bomb kind.
        /// </summary>
        public GameObject[] BonusColorBombActivatedPrefabs;
        public GameObject[] BonusColorBombBoomActivatedPrefabs;
        public GameObject[] BonusMegaColorBombBoomActivatedPrefabs;
        public TileMark CurrentMark;

        /// <summary>
        /// Cleared by both ResetState and ReleaseAllAssets.
        /// </summary>
        public bool MarkedRemoved;
        public bool MarkedScheduledRemoving;

        [HeaderAttribute("Blocker")]
        public GameObject BlockerSpriteParent;
        public GameObject BlockerTypeOneAppearPrefab;
        public GameObject BlockerTypeTwoAppearPrefab;
        public GameObject BlockerTypeOnePrefab;
        public GameObject BlockerTypeTwoPrefab;
        public GameObject[] BlockerTypeOneDisappearPrefabs;
        public GameObject[] BlockerTypeTwoDisappearPrefabs;
        public GameObject[] BlockerTypeOneDisappearGemPrefabs;
        public GameObject[] BlockerTypeTwoDisappearGemPrefabs;

        [HeaderAttribute("Animator")]
        public RuntimeAnimatorController FallWiggleAnimator;

        /// <summary>
        /// Supplies the per-color dust, motion and trail prefab arrays that SwitchToDisappearState
        /// reads.
        /// </summary>
        [HeaderAttribute("GamePiece Static Data")]
        public GameStaticData.GamePieceData StaticData;

        protected bool mSelected;
        protected bool mMarkedInCombo;

        /// <summary>
        /// Paused by the Selected setter whenever a tween is present.
        /// </summary>
        private Tween mCurrentTween;
        /// <summary>
        /// Guard shared by both Move overloads, StartMove and IterateMoving. A movement request
        /// that arrives while it is set is dropped, not queued.
        /// </summary>
        private bool mIsMoving;

        public AnimationCurve CustomMoveCurve;
        /// <summary>
        /// Move with a BoardTile forces SmootherStep and StartMove forces CustomCurve, while Move
        /// with coordinates keeps whatever is set. MoveRoutine has no CustomCurve case, so under
        /// that setting its movement is linear.
        /// </summary>
        public InterpType MoveInterpolation = InterpType.SmootherStep;

        protected LevelBoard mBoard;
        protected BoardTile mTile;

        /// <summary>
        /// Per-frame movement state used by StartMove and IterateMoving; MoveRoutine keeps its own
        /// locals instead.
        /// </summary>
        protected Vector3 mMoveStartPosition = new Vector3();
        protected Vector3 mMoveTarget = Vector3.zero;
        protected float mTimeToMove = 0.3f;
        protected float mMovementElapsedTime = 0;
        protected float mStartDelay = 0;

        /// <summary>
        /// Renderers of the active visual, used by the sorting and color helpers. It starts null,
        /// so SetPieceType or another visual switch has to run before Selected, SetSpritesColor or
        /// the sorting methods.
        /// </summary>
        protected SpriteRenderer[] mCurSprites = null;
        /// <summary>
        /// Cached visual instances, so toggling selection reuses objects instead of fetching them
        /// again. Each cache is cleared when its objects are released.
        /// </summary>
        protected GameObject mIdleStateInstance = null;
        protected GameObject mSelectedStateInstance = null;
        protected GameObject mBonusActivatedInstance = null;

        /// <summary>
        /// Last plain color the piece held before its most recent SetPieceType. Bonus kinds and
        /// Unknown are never stored, so a color piece turned into a bonus keeps its old color here.
        /// </summary>
        protected MatchValueType mSavedType = MatchValueType.Unknown;
        /// <summary>
        /// Created on first use by GetBlockerSwitcher.
        /// </summary>
        protected BlockerSwitcher mBlockerSwitcher = null;

        /// <summary>
        /// Length of the disappear animation measured in SwitchToDisappearState. It keeps its
        /// previous value when no Animator is found.
        /// </summary>
        protected float mDisappearAnimationTime = 0.0f;
        [HideInInspector]
        public int DisappearSortingOrder = 0;
        protected float mActivationAnimationTime = 0.0f;

        [HideInInspector]
        public MatchValueType MatchValue
        {
            get { return mMatchValue; }
        }

        public bool MarkedInCombo
        {
            get { return mMarkedInCombo; }
        }

        /// <summary>
        /// Sets the flag that makes AddToComboHelper skip this piece, so the piece enters combos at
        /// most once until ResetState or ReleaseAllAssets clears the flag.
        /// </summary>
        public void MarkInCombo()
        {
            mMarkedInCombo = true;
        }

        void Update()
        {
        }

        public bool Selected
        {
            get { return mSelected; }

            set
            {
                // Assigning the current value returns early, so the visual swap and layer change
                // happen only on a real change.
                if (value == mSelected)
                    return;

                mSelected = value;

                if (mCurrentTween != null)
                {
                    mCurrentTween.Pause();
                }

                // Selecting swaps bonus pieces to their selected visual and moves renderers to the
                // BonusSelected layer; deselecting restores the idle visual and the BorderPieces
                // layer. Plain pieces get only the layer change, because both swap methods return
                // early for them.
                if (mSelected)
                {
                    SwitchBonusToSelectedState();
                    SetSpritesSortingLayer("BonusSelected");
                }
                else
                {
                    SwitchBonusToIdleState();
                    SetSpritesSortingLayer("BorderPieces");
                }
            }
        }

        public bool IsMoving
        {
            get { return mIsMoving; }
        }

        public BoardTile Tile
        {
            get { return mTile; }
            // Copies the tile's coordinates into X and Y and renames the GameObject, so tile (3,5)
            // gives "GP_3:5". Assigning null clears the tile reference but leaves X, Y and the
            // name as they were.
            set
            {
                mTile = value;

                if (mTile != null)
                {
                    mX = mTile.X;
                    mY = mTile.Y;

                    gameObject.name = "GP_" + mX + ":" + mY;
                }
            }
        }

        public int X
        {
            get { return mX; }
        }

        public int Y
        {
            get { return mY; }
        }

        public string DebugInfo
        {
            // A Red piece at (2,4) gives "[Red:2;4]".
            get { return "[" + mMatchValue.ToString() + ":" + mX + ";" + mY + "]"; }
        }

        // Use this for initialization
        void Start()
        {

        }

        /// <summary>
        /// Must run before movement, bonus activation, blocker removal or neighbour queries,
        /// because all of them dereference the board.
        /// </summary>
        public void Init(LevelBoard board)
        {
            mBoard = board;
        }

        /// <summary>
        /// Starts a coroutine that moves the piece to (destX, destY) as world coordinates; the call
        /// is ignored while another move is running. With doAssign, the target tile is claimed when
        /// the move starts and assigned again on arrival.
        /// </summary>
        public void Move(int destX, int destY, float timeToMove, bool doAssign = true)
        {
            if (mIsMoving)
            {
                return;
            }

            mIsMoving = true;

            StartCoroutine(MoveRoutine(new Vector3(destX, destY, 0), timeToMove, doAssign));
        }

        /// <summary>
        /// Arms frame-driven movement instead of starting a coroutine: it records the start
        /// position and timing, and IterateMoving must then be called every frame. No target is
        /// stored here, because IterateMoving reads it from the current tile each frame, so the
        /// tile has to be set first.
        /// </summary>
        public void StartMove(float moveTime, float startDelay)
        {
            if (mIsMoving)
            {
                return;
            }

            mIsMoving = true;
            MoveInterpolation = InterpType.CustomCurve;

            mMoveStartPosition.Set(transform.position.x, transform.position.y, 0);
            mMovementElapsedTime = 0;
            mTimeToMove = moveTime;
            mStartDelay = startDelay;
        }

        /// <summary>
        /// Same as the coordinate overload, except that it always uses SmootherStep easing.
        /// </summary>
        public void Move(BoardTile targetTile, float timeToMove, bool doAssign = true)
        {
            if (mIsMoving)
            {
                return;
            }

            mIsMoving = true;
            MoveInterpolation = InterpType.SmootherStep;

            StartCoroutine(MoveRoutine(new Vector3(targetTile.X, targetTile.Y, 0), timeToMove, doAssign));
        }

        /// <summary>
        /// Advances one frame of a StartMove movement toward the current tile. Arrival within 0.01
        /// units is checked before stepping, so the moving flag clears and the wiggle starts on the
        /// call after the piece arrives.
        /// </summary>
        public void IterateMoving()
        {
            if (!mIsMoving)
                return;

            // The target is read from the tile every frame, so if the tile changes mid-fall the
            // piece heads for the new tile while still interpolating from its original start.
            mMoveTarget.Set(mTile.X, mTile.Y, 0);

            if (Vector3.Distance(transform.position, mMoveTarget) < 0.01f)
            {
                mIsMoving = false;

                StartCoroutine(FallingWiggleRoutine());
                return;
            }

            // delay time
            if (mStartDelay > 0)
            {
                mStartDelay -= Time.deltaTime;
                return;
            }

            mMovementElapsedTime += Time.deltaTime;

            // Elapsed time is normalised and clamped to 0..1. For example, 0.075 of 0.3 gives
            // 0.25, and SmootherStep turns that into 0.015625 × (0.25 × (1.5 − 15) + 10) ≈ 0.104,
            // so the start is slow.
            float rate = Mathf.Clamp((mMovementElapsedTime) / mTimeToMove, 0, 1);

            switch (MoveInterpolation)
            {
                case InterpType.Linear: break;
                case InterpType.EaseOut: rate = Mathf.Sin(rate * Mathf.PI * 0.5f); break;
                case InterpType.EaseIn: rate = 1 - Mathf.Cos(rate * Mathf.PI * 0.5f); break;
                case InterpType.SmoothStep: rate = rate * rate * (3 - 2 * rate); break;
                case InterpType.SmootherStep: rate = rate * rate * rate * (rate * (6 * rate - 15) + 10); break;
                case InterpType.CustomCurve: rate = CustomMoveCurve.Evaluate(rate); break;
            }

            transform.position = Vector3.Lerp(mMoveStartPosition, mMoveTarget, rate);

            GamePiece pieceAtBelow = mBoard.GetPieceAt(mTile.X, mTile.Y - 1);

            // If the piece directly below is still moving, this piece is held at least one unit
            // above it, which stops a falling column from overlapping. With the piece below at y
            // 2.4 and this one at 3.1, this one is pushed to 3.4.
            if (pieceAtBelow != null && pieceAtBelow.IsMoving)
            {
                if (transform.position.y < pieceAtBelow.transform.position.y + 1)
                {
                    transform.position = new Vector3(transform.position.x, pieceAtBelow.transform.position.y + 1, 0);
                }
            }
        }

        /// <summary>
        /// Interpolates each frame from the position at the start of the routine to the
        /// destination. Unlike IterateMoving, it does not check for a moving piece below.
        /// </summary>
        private IEnumerator MoveRoutine(Vector3 destination, float timeToMove, bool doAssign)
        {
            Vector3 startPosition = transform.position;
            bool reachedDestination = false;
            float elapsedTime = 0;
            mIsMoving = true;

            // The tile is looked up from the destination coordinates truncated to integers.
            var targetTile = mBoard.GetTileAt((int)destination.x, (int)destination.y);

            // The tile is claimed through AssignPieceDontMove at the start, so the board sees this
            // piece there during the tween; on arrival AssignPiece is called with extra timing
            // arguments.
            if (targetTile != null && doAssign)
            {
                targetTile.AssignPieceDontMove(this);
            }

            while (!reachedDestination)
            {
                // Arrival is tested before each step, so after the rate reaches 1 the loop runs
                // one more frame, then breaks and clears mIsMoving.
                if (Vector3.Distance(transform.position, destination) < 0.01f)
                {
                    reachedDestination = true;

                    if(mBoard != null &&
                       targetTile != null && doAssign)
                    {
                        targetTile.AssignPiece(this, 0f, 0.1f, 0f);
                    }

                    break;
                }

                elapsedTime += Time.deltaTime;

                // For example, with 0.15 elapsed of a 0.3 move the rate is 0.5, and SmootherStep
                // gives 0.125 × (0.5 × (3 − 15) + 10) = 0.5, the midpoint.
                float rate = Mathf.Clamp(elapsedTime / timeToMove, 0, 1);

                switch (MoveInterpolation)
                {
                    case InterpType.Linear: break;
                    case InterpType.EaseOut: rate = Mathf.Sin(rate * Mathf.PI * 0.5f); break;
                    case InterpType.EaseIn: rate = 1 - Mathf.Cos(rate * Mathf.PI * 0.5f); break;
                    case InterpType.SmoothStep: rate = rate * rate * (3 - 2 * rate); break;
                    case InterpType.SmootherStep: rate = rate * rate * rate * (rate * (6 * rate - 15) + 10); break;
                }

                transform.position = Vector3.Lerp(startPosition, destination, rate);

                yield return null;
            }

            mIsMoving = false;
        }

        public MatchValueType SavedType
        {
            get { return mSavedType; }
        }

        /// <summary>
        /// Only ordinals up to Pink are stored; bonus kinds and Unknown leave the saved color
        /// unchanged.
        /// </summary>
        protected void SavePrevValueType(MatchValueType value)
        {
            if ((int)value > (int)MatchValueType.Pink)
                return;

            mSavedType = value;
        }

        /// <summary>
        /// Changes only the value, without touching visuals or the saved color, so what is shown
        /// can differ from MatchValue until SetPieceType runs.
        /// </summary>
        public void SetPieceTypeLight(MatchValueType newType)
        {
            mMatchValue = newType;
        }

        /// <summary>
        /// Acts only on a blocked piece: it clears the blocker over 0.3 seconds and reports one
        /// removal to the board. For an unblocked piece, neither the blocker nor the board counter
        /// is touched.
        /// </summary>
        public void RemoveBlocker()
        {
            if (IsBlocked)
            {
                GetBlockerSwitcher().SetBlockerType(BlockerTileType.BlockerNone, 0.3f);
                mBoard.ProcessBlockerRemovementInc(1);
            }
        }

        /// <summary>
        /// Rebuilds the visual for a new kind. It saves the old color, releases every child of
        /// SpriteParent and fetches the prefab at the new ordinal from the pool. The cached
        /// selected instance is forgotten because it was just released.
        /// </summary>
        public void SetPieceType(MatchValueType newType)
        {
            SavePrevValueType(mMatchValue);

            mMatchValue = newType;

            CommonUtils.ReleaseAllChildren(SpriteParent);
            mSelectedStateInstance = null;

            GameObject curSprite = ResourceManager.Instance.GetObject(PieceTypePrefabs[(int)newType]);

            if (curSprite != null)
            {
                curSprite.transform.SetParent(SpriteParent.transform);
                curSprite.transform.localScale = Vector3.one;
                curSprite.transform.localPosition = Vector3.zero;

                mCurSprites = curSprite.GetComponentsInChildren<SpriteRenderer>();
                mIdleStateInstance = curSprite;

                // For bonus kinds, a hidden activation effect is created now and kept under
                // SpriteParent, so SwitchBonusToActivatedState can show it later.
                if (IsBonusPiece())
                {
                    mBonusActivatedInstance = CreateBonusActivatedObject();
                    mBonusActivatedInstance.transform.SetParent(SpriteParent.transform);
                }

                SetSpritesSortingLayer("BorderPieces");
            }
        }

        /// <summary>
        /// Selection handling lives on the board; the piece only forwards itself there.
        /// </summary>
        public void OnClick()
        {
            mBoard.OnGamePieceSelectClick(this);
        }

        /// <summary>
        /// True for ordinals from LightningHorz (8) up; Unknown (7) counts as a non-bonus.
        /// </summary>
        public bool IsBonusPiece()
        {
            return (int)mMatchValue >= (int)MatchValueType.LightningHorz;
        }

        /// <summary>
        /// Builds a new holder, adds this bonus's combination (recursing into any bonus it
        /// reaches), plays the sound and queues a ClearAndRefillTask on the board. For plain pieces
        /// it does nothing.
        /// </summary>
        public void ActivateBonusPower()
        {
            if (!IsBonusPiece())
                return;

            CombinationsHolder comboHolder = new CombinationsHolder(mBoard, false);
            AddBonusPowerCombo(comboHolder);
            PlayActivationSfx();

            mBoard.AddDelayedTask(new ClearAndRefillTask(mBoard, comboHolder, true));
        }

        /// <summary>
        /// Each bonus family maps to one clip; plain colors and Unknown play nothing.
        /// </summary>
        public void PlayActivationSfx()
        {
            if (MatchValue == MatchValueType.Lightning ||
                MatchValue == MatchValueType.LightningHorz ||
                MatchValue == MatchValueType.LightningVert)
                AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_LIGHNING);
            if (MatchValue == MatchValueType.ColorBomb)
                AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_COLORBOMB);
            if (MatchValue == MatchValueType.Boom)
                AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_EXPLOSION);
            if (MatchValue == MatchValueType.ColorBombBoom ||
                MatchValue == MatchValueType.MegaColorBombBoom)
                AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_HYBRIDDARK);
        }

        /// <summary>
        /// Skips null and already-marked pieces, so loops over board positions can pass empty
        /// results and no piece is collected twice. A bonus piece is not added to this list; it
        /// adds its own combination to the same holder, which chains the effects.
        /// </summary>
        protected static void AddToComboHelper(CombinationsHolder comboHolder, List<GamePiece> combo, GamePiece gp)
        {
            if (gp == null || gp.MarkedInCombo)
                return;

            if (gp.IsBonusPiece())
                gp.AddBonusPowerCombo(comboHolder);
            else
            {
                combo.Add(gp);
                gp.MarkInCombo();
            }
        }

        /// <summary>
        /// Collects the pieces this bonus destroys into one list, starting with itself, and
        /// registers that list in the holder. The board's activation counter goes up once per
        /// bonus, chained ones included.
        /// </summary>
        public void AddBonusPowerCombo(CombinationsHolder comboHolder)
        {
            mBoard.IncrementBonusActivationCounter();

            List<GamePiece> combo = new List<GamePiece>();
            combo.Add(this);
            // Marking happens before scanning, so a chained bonus that reaches back to this piece
            // skips it instead of recursing into it again.
            MarkInCombo();

            if (mMatchValue == MatchValueType.LightningVert)
            {
                // LightningVert takes the whole column at X.
                for (int rollY = 0; rollY < mBoard.Height; rollY++)
                {
                    GamePiece nextPiece = mBoard.GetPieceAt(X, rollY);

                    if (nextPiece == this)
                        continue;
                    
                    AddToComboHelper(comboHolder, combo, nextPiece);
                }
            }
            else if (mMatchValue == MatchValueType.LightningHorz)
            {
                // LightningHorz takes the whole row at Y.
                for (int rollX = 0; rollX < mBoard.Width; rollX++)
                {
                    GamePiece nextPiece = mBoard.GetPieceAt(rollX, Y);

                    if (nextPiece == this)
                        continue;

                    AddToComboHelper(comboHolder, combo, nextPiece);
                }
            }
            else if (mMatchValue == MatchValueType.Lightning)
            {
                // Lightning takes both the column and the row. The piece itself sits at the
                // crossing and is skipped in both passes.
                for (int rollY = 0; rollY < mBoard.Height; rollY++)
                {
                    GamePiece nextPiece = mBoard.GetPieceAt(X, rollY);

                    if (nextPiece == this)
                        continue;

                    AddToComboHelper(comboHolder, combo, nextPiece);
                }

                for (int rollX = 0; rollX < mBoard.Width; rollX++)
                {
                    GamePiece nextPiece = mBoard.GetPieceAt(rollX, Y);

                    if (nextPiece == this)
                        continue;

                    AddToComboHelper(comboHolder, combo, nextPiece);
                }
            }
            else if (mMatchValue == MatchValueType.ColorBomb)
            {
                // Uses the preset color if one was chosen; otherwise the board supplies one.
                MatchValueType swapColor = (ColorBombValueType != MatchValueType.Unknown) ? ColorBombValueType : mBoard.GetFirstColorOnBoard(0, false);

                // Whole-board sweep: every piece whose value equals the chosen color joins the
                // combo.
                for (int rollX = 0; rollX < mBoard.Width; rollX++)
                {
                    for (int rollY = 0; rollY < mBoard.Height; rollY++)
                    {
                        GamePiece nextPiece = mBoard.GetPieceAt(rollX, rollY);

                        if (nextPiece == null || nextPiece == this)
                            continue;

                        if (nextPiece.MatchValue != swapColor)
                            continue;

                        AddToComboHelper(comboHolder, combo, nextPiece);
                    }
                }
            }
            else if (mMatchValue == MatchValueType.Boom)
            {
                // Boom covers the 3×3 square plus the four cells two steps out in straight lines,
                // 13 cells including itself. At (4,4) the extra cells are (2,4), (6,4), (4,2) and
                // (4,6).
                for (int rx = X - 1; rx <= X + 1; rx++)
                {
                    for (int ry = Y - 1; ry <= Y + 1; ry++)
                    {
                        GamePiece nextPiece = mBoard.GetPieceAt(rx, ry);

                        if (nextPiece == this)
                            continue;

                        AddToComboHelper(comboHolder, combo, nextPiece);
                    }
                }

                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X - 2, Y));
                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X + 2, Y));
                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X, Y - 2));
                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X, Y + 2));
            }
            else if (mMatchValue == MatchValueType.ColorBombBoom)
            {
                // ColorBombBoom combines the color sweep with the Boom shape; cells already
                // collected by the sweep are skipped through the combo mark.
                MatchValueType swapColor = (ColorBombValueType != MatchValueType.Unknown) ? ColorBombValueType : mBoard.GetFirstColorOnBoard(0, false);

                for (int rollX = 0; rollX < mBoard.Width; rollX++)
                {
                    for (int rollY = 0; rollY < mBoard.Height; rollY++)
                    {
                        GamePiece nextPiece = mBoard.GetPieceAt(rollX, rollY);

                        if (nextPiece == null || nextPiece == this)
                            continue;

                        if (nextPiece.MatchValue != swapColor)
                            continue;

                        AddToComboHelper(comboHolder, combo, nextPiece);
                    }
                }

                for (int rx = X - 1; rx <= X + 1; rx++)
                {
                    for (int ry = Y - 1; ry <= Y + 1; ry++)
                    {
                        GamePiece nextPiece = mBoard.GetPieceAt(rx, ry);

                        if (nextPiece == null || nextPiece == this)
                            continue;

                        AddToComboHelper(comboHolder, combo, nextPiece);
                    }
                }

                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X - 2, Y));
                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X + 2, Y));
                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X, Y - 2));
                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X, Y + 2));
            }
            else if (mMatchValue == MatchValueType.MegaColorBombBoom)
            {
                // MegaColorBombBoom does the color sweep, then a 5×5 square without its corners
                // (21 cells), then the four cells three steps out, 25 cells in all including
                // itself.
                MatchValueType swapColor = (ColorBombValueType != MatchValueType.Unknown) ? ColorBombValueType : mBoard.GetFirstColorOnBoard(0, false);

                for (int rollX = 0; rollX < mBoard.Width; rollX++)
                {
                    for (int rollY = 0; rollY < mBoard.Height; rollY++)
                    {
                        GamePiece nextPiece = mBoard.GetPieceAt(rollX, rollY);

                        if (nextPiece == null || nextPiece == this)
                            continue;

                        if (nextPiece.MatchValue != swapColor)
                            continue;

                        AddToComboHelper(comboHolder, combo, nextPiece);
                    }
                }

                for (int rx = X - 2; rx <= X + 2; rx++)
                {
                    for (int ry = Y - 2; ry <= Y + 2; ry++)
                    {
                        // These four checks drop (X±2, Y±2), the corners of the 5×5 square.
                        if (rx == X - 2 && ry == Y - 2)
                            continue;

                        if (rx == X + 2 && ry == Y + 2)
                            continue;

                        if (rx == X - 2 && ry == Y + 2)
                            continue;

                        if (rx == X + 2 && ry == Y - 2)
                            continue;

                        GamePiece nextPiece = mBoard.GetPieceAt(rx, ry);

                        if (nextPiece == null || nextPiece == this)
                            continue;

                        AddToComboHelper(comboHolder, combo, nextPiece);
                    }
                }

                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X - 3, Y));
                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X + 3, Y));
                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X, Y - 3));
                AddToComboHelper(comboHolder, combo, mBoard.GetPieceAt(X, Y + 3));
            }

            // The holder can return null. Only a returned combination gets this piece as its
            // center and is flagged as destroyed by a bonus.
            ComboInfo newCombo = comboHolder.AddCombination(combo);

            if (newCombo != null)
            {
                newCombo.CenterItem = this;
                newCombo.IsBonusDestroyed = true;

                // All seven bonus kinds are listed, so whenever this runs for a bonus piece the
                // combination's OnRemoveMoveToCenter is cleared.
                if (mMatchValue == MatchValueType.ColorBomb ||
                    mMatchValue == MatchValueType.ColorBombBoom ||
                    mMatchValue == MatchValueType.MegaColorBombBoom ||
                    mMatchValue == MatchValueType.LightningHorz ||
                    mMatchValue == MatchValueType.LightningVert ||
                    mMatchValue == MatchValueType.Lightning ||
                    mMatchValue == MatchValueType.Boom)
                {
                    newCombo.OnRemoveMoveToCenter = false;
                }

            }
        }

        /// <summary>
        /// True only for the three color-bomb kinds, the ones that read ColorBombValueType.
        /// </summary>
        public bool ChooseColorNeeded()
        {
            if (mMatchValue == MatchValueType.ColorBomb)
                return true;

            if (mMatchValue == MatchValueType.ColorBombBoom)
                return true;

            if (mMatchValue == MatchValueType.MegaColorBombBoom)
                return true;

            return false;
        }

        /// <summary>
        /// Linear search that ParseBonusTypes uses to reject repeated kinds.
        /// </summary>
        protected static bool ContainsBonusType(List<BonusTypeInfo> bonusTypes, GamePiece.MatchValueType valueType)
        {
            foreach (BonusTypeInfo nextType in bonusTypes)
            {
                if (nextType.BonusType == valueType)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Parses entries separated by ';', each either "value" or "value-probability", with a
        /// probability of 1 when no dash is present. Values below LightningHorz and repeats are
        /// dropped, so "8-3;10;3-5;8-1" gives LightningHorz with 3 and ColorBomb with 1.
        /// </summary>
        public static List<BonusTypeInfo> ParseBonusTypes(string rawText)
        {
            List<BonusTypeInfo> validTypes = new List<BonusTypeInfo>();
            string[] splittedByType = rawText.Split(new char[1] { ';' });
            string valueText = null;

            foreach (string nextType in splittedByType)
            {
                if (string.IsNullOrEmpty(nextType))
                    continue;

                int probability = 1;

                // Only the first two parts are read, so "8-3-9" uses 8 and 3.
                string[] gemTypeAndProbability = nextType.Split(new char[1] { '-' });

                if (gemTypeAndProbability.Length > 1)
                {
                    valueText = gemTypeAndProbability[0];
                    probability = CommonUtils.ParseIntSafe(gemTypeAndProbability[1], 0);
                }
                else
                {
                    valueText = nextType;
                }

                GamePiece.MatchValueType enumVal = (GamePiece.MatchValueType)CommonUtils.ParseIntSafe(valueText, 0);

                if (enumVal < GamePiece.MatchValueType.LightningHorz)
                    continue;

                if (ContainsBonusType(validTypes, enumVal))
                    continue;

                validTypes.Add(new BonusTypeInfo(enumVal, probability));
            }

            return validTypes;
        }

        /// <summary>
        /// Clears the combo and removed marks between passes; MarkedScheduledRemoving and the
        /// visuals are left as they are.
        /// </summary>
        public void ResetState()
        {
            mMarkedInCombo = false;
            MarkedRemoved = false;
        }

        /// <summary>
        /// The switcher is built once from the inspector's blocker prefabs; every blocker query
        /// goes through here, so the first access creates it.
        /// </summary>
        public BlockerSwitcher GetBlockerSwitcher()
        {
            if (mBlockerSwitcher == null)
            {
                mBlockerSwitcher = new BlockerSwitcher(this, BlockerSpriteParent,
                                                       new BlockerDesc(BlockerTypeOnePrefab, BlockerTypeOneAppearPrefab, BlockerTypeOneDisappearPrefabs, BlockerTypeOneDisappearGemPrefabs),
                                                       new BlockerDesc(BlockerTypeTwoPrefab, BlockerTypeTwoAppearPrefab, BlockerTypeTwoDisappearPrefabs, BlockerTypeTwoDisappearGemPrefabs));
            }

            return mBlockerSwitcher;
        }

        public void SetBlockerType(BlockerTileType blockerType, float removeTime = 0.3f)
        {
            GetBlockerSwitcher().SetBlockerType(blockerType, removeTime);
        }

        public bool IsBlocked
        {
            get { return GetBlockerSwitcher().BlockerType != BlockerTileType.BlockerNone; }
        }

        public void DecreaseBlockerStrength()
        {
            GetBlockerSwitcher().DecreaseBlockerStrength();
        }

        public float DisappearAnimationTime
        {
            get { return mDisappearAnimationTime; }
        }

        /// <summary>
        /// Bonus pieces are ignored. The central gem gets gem and dust effects under the center
        /// container; any other gem gets a motion gem and a trail under the side container. Each
        /// branch attaches only when both objects were obtained, and it records the animation
        /// length for timing.
        /// </summary>
        public void SwitchToDisappearState(bool isCentralGem, Vector3 rotVec)
        {
            if (IsBonusPiece())
                return;

            // The idle visual is released first, so it is gone even if the effect prefabs are not
            // obtained.
            CommonUtils.ReleaseAllChildren(SpriteParent);

            if (isCentralGem)
            {
                GameObject curDisappearGem = ResourceManager.Instance.GetObject(DisappearBasicPrefabs[(int)mMatchValue]);
                GameObject curDisappearDust = ResourceManager.Instance.GetObject(StaticData.DisappearDustPrefabs[(int)mMatchValue]);

                if (curDisappearDust != null && curDisappearGem != null)
                {
                    CenterPosParent.SetActive(true);

                    curDisappearGem.transform.SetParent(CenterPosDisGemParent.transform);
                    curDisappearGem.transform.localScale = Vector3.one;
                    curDisappearGem.transform.localPosition = Vector3.zero;

                    curDisappearDust.transform.SetParent(CenterPosDisDustParent.transform);
                    curDisappearDust.transform.localScale = Vector3.one;
                    curDisappearDust.transform.localPosition = Vector3.zero;

                    // Renderers are collected from the whole piece rather than only SpriteParent,
                    // so the sorting offset below reaches the effect objects as well.
                    mCurSprites = GetComponentsInChildren<SpriteRenderer>();

                    if (DisappearSortingOrder > 0)
                    {
                        SetSpritesSortingOrder(DisappearSortingOrder);
                    }

                    Animator curAnimator = curDisappearGem.GetComponentInChildren<Animator>();

                    if (curAnimator != null)
                    {
                        curAnimator.speed = 1.0f;
                        mDisappearAnimationTime = CommonUtils.TraceAnimationLength(curAnimator);
                    }
                }
            }
            else
            {
                GameObject curDisappearGem = null;

                // ROT_BOTTOM or ROT_TOP selects the vertical motion prefab; any other rotation
                // uses the horizontal one.
                if (rotVec == CommonUtils.ROT_BOTTOM || rotVec == CommonUtils.ROT_TOP)
                {
                    curDisappearGem = ResourceManager.Instance.GetObject(StaticData.MotionPiecesPrefabsVert[(int)mMatchValue]);
                }
                else
                {
                    curDisappearGem = ResourceManager.Instance.GetObject(StaticData.MotionPiecesPrefabsHorz[(int)mMatchValue]);
                }

                GameObject curDisappearTrail = ResourceManager.Instance.GetObject(StaticData.MotionPiecesTrailsPrefabs[(int)mMatchValue]);

                if (curDisappearGem != null && curDisappearTrail != null)
                {
                    curDisappearGem.transform.SetParent(SidePosMoveGemParent.transform);
                    curDisappearGem.transform.localScale = Vector3.one;
                    curDisappearGem.transform.localPosition = Vector3.zero;

                    curDisappearTrail.transform.SetParent(SidePosMoveTrailParent.transform);
                    curDisappearTrail.transform.localScale = Vector3.one;
                    curDisappearTrail.transform.localPosition = Vector3.zero;
                    // Only the trail is rotated to the direction; the gem keeps its own
                    // orientation.
                    curDisappearTrail.transform.localEulerAngles = rotVec;

                    mCurSprites = GetComponentsInChildren<SpriteRenderer>();

                    if (DisappearSortingOrder > 0)
                    {
                        SetSpritesSortingOrder(DisappearSortingOrder);
                    }

                    var trailAnimTarget = curDisappearTrail.GetComponent<AnimTarget>();

                    if (trailAnimTarget != null)
                    {
                        trailAnimTarget.ResetAssignOnceFlags();
                    }

                    // The side container is activated after gem and trail are attached, while the
                    // central branch activates its container first.
                    SidePosParent.SetActive(true);

                    Animator curAnimator = curDisappearGem.GetComponentInChildren<Animator>();

                    if (curAnimator != null)
                    {
                        curAnimator.speed = 1.0f;
                        mDisappearAnimationTime = CommonUtils.TraceAnimationLength(curAnimator);
                    }
                }
            }
        }

        protected void SetSpritesSortingLayer(string layerName)
        {
            foreach (SpriteRenderer rend in mCurSprites)
            {
                rend.sortingLayerName = layerName;
            }
        }

        /// <summary>
        /// Adds to each renderer's current order instead of replacing it: a base of 2 with 5
        /// becomes 7, and a second call makes it 12.
        /// </summary>
        public void SetSpritesSortingOrder(int order)
        {
            foreach (SpriteRenderer rend in mCurSprites)
            {
                rend.sortingOrder += order;
            }
        }

        /// <summary>
        /// Hides the idle visual and shows the selected one, reusing the cached instance or
        /// fetching the prefab at the value minus LightningHorz. The renderer list then points at
        /// the selected visual.
        /// </summary>
        public void SwitchBonusToSelectedState()
        {
            if (!IsBonusPiece())
                return;

            if (mIdleStateInstance != null)
            {
                mIdleStateInstance.SetActive(false);
            }

            int bonusIndex = (int)mMatchValue - (int)MatchValueType.LightningHorz;

            GameObject bonusPrefab = BonusSelectedPrefabs[bonusIndex];
            GameObject selectedStateObject = (mSelectedStateInstance != null) ? mSelectedStateInstance : ResourceManager.Instance.GetObject(bonusPrefab);

            if (selectedStateObject != null)
            {
                selectedStateObject.SetActive(true);
                selectedStateObject.transform.SetParent(SpriteParent.transform);
                selectedStateObject.transform.localScale = Vector3.one;
                selectedStateObject.transform.localPosition = Vector3.zero;

                mCurSprites = selectedStateObject.GetComponentsInChildren<SpriteRenderer>();
                mSelectedStateInstance = selectedStateObject;
            }
        }

        /// <summary>
        /// Hides the selected instance and shows the idle one again; both stay alive, so toggling
        /// does not fetch new objects.
        /// </summary>
        public void SwitchBonusToIdleState()
        {
            if (!IsBonusPiece())
                return;

            if (mSelectedStateInstance != null)
            {
                mSelectedStateInstance.SetActive(false);
            }

            GameObject idleObject = mIdleStateInstance;

            if (idleObject != null)
            {
                idleObject.SetActive(true);
                idleObject.transform.SetParent(SpriteParent.transform);
                idleObject.transform.localScale = Vector3.one;
                idleObject.transform.localPosition = Vector3.zero;

                mCurSprites = idleObject.GetComponentsInChildren<SpriteRenderer>();
            }
        }

        public float ActivationAnimationTime
        {
            get { return mActivationAnimationTime; }
        }

        /// <summary>
        /// Fetched hidden, at the value minus LightningHorz, and shown later by
        /// SwitchBonusToActivatedState.
        /// </summary>
        protected GameObject CreateBonusActivatedObject()
        {
            int prefabIndex = (int)mMatchValue - (int)MatchValueType.LightningHorz;

            GameObject activationPrefab = BonusActivatedPrefabs[prefabIndex];
            GameObject activationInstance = ResourceManager.Instance.GetObject(activationPrefab);

            activationInstance.SetActive(false);

            return activationInstance;
        }

        /// <summary>
        /// The index is the color ordinal, so Green (3) takes element 3 of the array that belongs
        /// to the bonus kind.
        /// </summary>
        protected GameObject CreateColorBombActivatedObject(MatchValueType bonusType, MatchValueType colorType)
        {
            int prefabIndex = (int)colorType;
            Utils.MyLog.AddLog("CreateColorBombActivatedObject: prefabIndex = " + mMatchValue + " -- " + prefabIndex);

            GameObject clrBombActivationPrefab = null;

            if (bonusType == MatchValueType.ColorBomb)
            {
                clrBombActivationPrefab = BonusColorBombActivatedPrefabs[prefabIndex];
            }
            else if (bonusType == MatchValueType.ColorBombBoom)
            {
                clrBombActivationPrefab = BonusColorBombBoomActivatedPrefabs[prefabIndex];
            }
            else if (bonusType == MatchValueType.MegaColorBombBoom)
            {
                clrBombActivationPrefab = BonusMegaColorBombBoomActivatedPrefabs[prefabIndex];
            }

            GameObject clrBombActivationInstance = ResourceManager.Instance.GetObject(clrBombActivationPrefab);

            clrBombActivationInstance.SetActive(false);

            return clrBombActivationInstance;
        }

        /// <summary>
        /// Detaches the prebuilt activation effect, releases the rest of SpriteParent, attaches the
        /// effect, moves it to the BonusSelected layer and records its animation length.
        /// </summary>
        public void SwitchBonusToActivatedState()
        {
            if (!IsBonusPiece())
                return;

            // The activation effect is taken off SpriteParent first, so it is not released with
            // the other children.
            if (mBonusActivatedInstance != null)
                mBonusActivatedInstance.transform.SetParent(null);

            CommonUtils.ReleaseAllChildren(SpriteParent);

            GameObject activationInstance = mBonusActivatedInstance;

            // With a preset color, the generic effect goes back to the pool and its field is
            // cleared, and a color-specific effect is used instead.
            if (ColorBombValueType != MatchValueType.Unknown)
            {
                ResourceManager.Instance.ReleaseObject(mBonusActivatedInstance);
                mBonusActivatedInstance = null;
                activationInstance = CreateColorBombActivatedObject(mMatchValue, ColorBombValueType);

                Utils.MyLog.AddLog("ColorBombActivated variation instantiate for: " + mMatchValue + " -- " + ColorBombValueType);
            }

            if (activationInstance != null)
            {
                activationInstance.SetActive(true);
                activationInstance.transform.SetParent(SpriteParent.transform);
                activationInstance.transform.localScale = Vector3.one;
                activationInstance.transform.localPosition = Vector3.zero;

                mCurSprites = activationInstance.GetComponentsInChildren<SpriteRenderer>();

                SetSpritesSortingLayer("BonusSelected");

                Animator curAnimator = activationInstance.GetComponentInChildren<Animator>();

                if (curAnimator != null)
                {
                    curAnimator.speed = 1.0f;
                    mActivationAnimationTime = CommonUtils.TraceAnimationLength(curAnimator);
                }
            }
        }

        public void SetSpritesColor(Color newColor)
        {
            foreach (SpriteRenderer rend in mCurSprites)
            {
                rend.color = newColor;
            }
        }

        /// <summary>
        /// Valid gem indices are the plain colors 0 to 6; Unknown and all bonus kinds are rejected.
        /// </summary>
        public static bool IsGemIndexValid(int index)
        {
            return index >= 0 && index < (int)MatchValueType.Unknown;
        }

        /// <summary>
        /// Returns the children of every visual container to the pool, clears the cached instances,
        /// the flags, the chosen color and the mark, hides the effect containers and resets the
        /// blocker switcher. The value, saved color, tile and movement state are left as they are.
        /// </summary>
        public void ReleaseAllAssets()
        {
            mIdleStateInstance = null;
            mSelectedStateInstance = null;
            mBonusActivatedInstance = null;

            CommonUtils.ReleaseAllChildren(SpriteParent);
            CommonUtils.ReleaseAllChildren(BlockerSpriteParent);
            CommonUtils.ReleaseAllChildren(CenterPosDisDustParent);
            CommonUtils.ReleaseAllChildren(CenterPosDisGemParent);

            CommonUtils.ReleaseAllChildren(SidePosMoveGemParent);
            CommonUtils.ReleaseAllChildren(SidePosMoveTrailParent);

            mMarkedInCombo = false;
            MarkedRemoved = false;

            mSelected = false;
            ColorBombValueType = MatchValueType.Unknown;
            CurrentMark = null;

            CenterPosParent.SetActive(false);
            SidePosParent.SetActive(false);

            if (mBlockerSwitcher != null)
            {
                mBlockerSwitcher.ResetState();
            }
        }

        /// <summary>
        /// Turns the start_wiggle flag on for the length of the first animation found under
        /// SpriteParent, then off again; SpriteParent needs an Animator.
        /// </summary>
        public IEnumerator FallingWiggleRoutine()
        {
            Animator anim = SpriteParent.GetComponent<Animator>();
            float wiggleTime = CommonUtils.GetFirstAnimatorAnimationsLength(SpriteParent, true);

            anim.SetBool("start_wiggle", true);

            yield return new WaitForSeconds(wiggleTime);

            anim.SetBool("start_wiggle", false);

            yield return null;
        }

        /// <summary>
        /// Appends a plain color only once, keeping first-seen order; null pieces and bonus pieces
        /// add nothing.
        /// </summary>
        protected void AddToColorListHelper(LinkedList<MatchValueType> colors, GamePiece gp)
        {
            if (gp == null)
                return;

            if (gp.IsBonusPiece())
                return;

            MatchValueType currItemType = gp.MatchValue;

            if (colors.Contains(currItemType))
                return;

            colors.AddLast(currItemType);
        }

        /// <summary>
        /// Appends this piece's color, then those of its left, right, lower and upper neighbours.
        /// Without a tile it adds nothing. A Red piece with Blue on its left, Red on its right and
        /// a bonus below adds Red, then Blue.
        /// </summary>
        public void FillNeighboursColors(LinkedList<MatchValueType> colors)
        {
            if (mTile == null)
            {
                return;
            }

            AddToColorListHelper(colors, this);
            AddToColorListHelper(colors, mBoard.GetPieceAt(mTile.X - 1, mTile.Y));
            AddToColorListHelper(colors, mBoard.GetPieceAt(mTile.X + 1, mTile.Y));
            AddToColorListHelper(colors, mBoard.GetPieceAt(mTile.X, mTile.Y - 1));
            AddToColorListHelper(colors, mBoard.GetPieceAt(mTile.X, mTile.Y + 1));
        }
    }
}
