/*
 * A mark (firefly, lizard or button) that sits on a GamePiece, owns a sprite taken from
 * ResourceManager, and runs its animations through its own DelayedTaskQueue, which Update drives.
 * Init picks the static sprite and leaves it hidden. MoveToPiece snaps the mark onto a piece and
 * queues the appear animation. JumpToPiece tweens it to another piece and recolors it. ClearPiece
 * and ClearButton detach it and queue MarkRemoveTask, which releases everything. While the mark
 * rests on a piece, Update counts down and queues idle animations, and mTurnsToJump counts the
 * turns until the next jump.
 */
using UnityEngine;
using System;
using ToolBox;
using Utils;
using DG.Tweening;
using System.Collections.Generic;

namespace MysteryMatch
{
    public class TileMark : MonoBehaviour
    {
        protected TileMarkType mMarkType;
        public MarkState State;

        /// <summary>
        /// Set by JumpToPiece and not cleared in this class. While it is non-null, Update queues no
        /// idle task and ButtonIdleStateTask exits at once.
        /// </summary>
        public DG.Tweening.Tween CurrentMoveTween;

        [Header("Fireflies prefabs")]
        public GameObject[] FireFliesPrefabs;
        public GameObject[] FireFliesAppearPrefabs;
        public GameObject[] FireFliesDisappearPrefabs;

        [Header("Lizards prefabs")]
        public GameObject[] LizardsPrefabs;
        public GameObject[] LizardsAppearPrefabs;
        public GameObject[] LizardsDisappearPrefabs;

        [Header("Buttons prefabs")]
        public GameObject ButtonStaticPrefab;
        public GameObject ButtonAppearPrefab;
        public GameObject ButtonDisappear1Prefab;
        public GameObject ButtonDisappear2Prefab;
        public GameObject ButtonIdlePrefab;

        [Header("Fireflies Idle Animations")]
        public GameObject[] FirefliesIdle1Prefabs;
        public GameObject[] FirefliesIdle2Prefabs;

        [Header("Lizards Idle Animations")]
        public GameObject[] LizardsIdle1Prefabs;
        public GameObject[] LizardsIdle2Prefabs;

        /// <summary>
        /// Set only when Init finds a static prefab, and cleared by ReleaseAndReset.
        /// </summary>
        protected bool mIdleAnimationEnabled;

        /// <summary>
        /// Set by ButtonIdleStateTask while an idle animation plays; while it is non-null, Update's
        /// countdown pauses.
        /// </summary>
        [HideInInspector]
        public GameObject IdleAnimationObj
        {
            get
            {
                return mIdleAnimationObj;
            }
            set
            {
                mIdleAnimationObj = value;
            }
        }

        protected GameObject mIdleAnimationObj;
        /// <summary>
        /// Seconds until the next idle animation; 0 means the next frame re-rolls the wait.
        /// </summary>
        protected float mNextIdleTimeLeft;
        protected LevelBoard mBoard;
        protected int mTurnsToJump;

        public TileMarkType MarkType
        {
            get
            {
                return mMarkType;
            }
        }

        protected int mGameObjectInstanceId;

        protected DelayedTaskQueue mTaskQueue;
        protected GameObject mSpriteObj;
        [HideInInspector]
        public GameObject SpriteObj
        {
            get
            {
                return mSpriteObj;
            }
        }

        protected GamePiece mCurGamePiece;

        public GamePiece CurGamePiece
        {
            get
            {
                return mCurGamePiece;
            }
        }

        /// <summary>
        /// Buttons ignore valueType; the other marks index their arrays with it directly.
        /// </summary>
        protected GameObject GetStaticPrefab(GamePiece.MatchValueType valueType)
        {
            if (this.MarkType == TileMarkType.MARK_BUTTON)
            {
                return ButtonStaticPrefab;
            }
            else
            {
                return (MarkType == TileMarkType.MARK_FIREFLY) ?
                    FireFliesPrefabs[(int)valueType] :
                    LizardsPrefabs[(int)valueType];
            }
        }

        void Awake()
        {
            State = MarkState.MARK_CREATED;
            // Created in Awake so the queue exists before Init or the first Update.
            mTaskQueue = new DelayedTaskQueue(this);
            mGameObjectInstanceId = gameObject.GetInstanceID();
        }

        public void Init(LevelBoard board, TileMarkType markType, GamePiece.MatchValueType valueType)
        {
            mBoard = board;
            mMarkType = markType;
            mTurnsToJump = GetNextJumpInterval();

            GameObject staticPrefab = GetStaticPrefab(valueType);
            if (staticPrefab != null)
            {
                mSpriteObj = ResourceManager.Instance.GetObject(staticPrefab);
                mSpriteObj.transform.SetParent(transform);
                mSpriteObj.transform.localPosition = Vector3.zero;

                // The mark root is scaled to 0.77 while the sprite keeps unit scale.
                transform.localScale = new Vector3(0.77f, 0.77f, 0.77f);
                mSpriteObj.transform.localScale = Vector3.one;

                mIdleAnimationEnabled = true;
                // The first idle wait is a fixed 10 seconds; later waits are 3 to 7 seconds.
                mNextIdleTimeLeft = 10;
                // Stays hidden until the appear task shows it.
                mSpriteObj.SetActive(false);
            }
            State = MarkState.MARK_INITED;
        }

        protected void ResetIdleTime()
        {
            mNextIdleTimeLeft = UnityEngine.Random.Range(3f, 7f);
        }

        void Update()
        {
            if (mTaskQueue != null)
            {
                mTaskQueue.Update();
            }

            if (mIdleAnimationEnabled)
            {
                if (mIdleAnimationObj == null)
                {
                    // When the countdown hits zero, an idle task is queued that frame. On the next
                    // frame the zero is re-rolled to 3..7, so each expiry queues at most one task
                    // rather than one per frame.
                    if (mNextIdleTimeLeft == 0)
                    {
                        ResetIdleTime();
                    }
                    mNextIdleTimeLeft = Math.Max(0, mNextIdleTimeLeft - Time.deltaTime);
                    if ((mNextIdleTimeLeft == 0) && (mCurGamePiece != null) && (CurrentMoveTween == null))
                    {
                        AddTask(new TileMarks.ButtonIdleStateTask(this, GetIdle1Prefab()));
                    }
                }
            }
        }

        protected GameObject GetIdle1Prefab()
        {
            if (this.MarkType == TileMarkType.MARK_BUTTON)
            {
                return ButtonIdlePrefab;
            }
            else
            {
                // Uses the GetGemIndex fallback, so a piece without a valid color still gets an
                // idle prefab.
                int gemIndex = GetGemIndex();
                return (MarkType == TileMarkType.MARK_FIREFLY) ?
                    FirefliesIdle1Prefabs[gemIndex] :
                    LizardsIdle1Prefabs[gemIndex];
            }
        }

        protected GameObject GetAppearPrefab()
        {
            if (this.MarkType == TileMarkType.MARK_BUTTON)
            {
                return ButtonAppearPrefab;
            }

            // MoveToPiece sets mCurGamePiece before calling this. An invalid color returns null,
            // and no appear task is queued.
            int valueType = (int)mCurGamePiece.MatchValue;
            if (!GamePiece.IsGemIndexValid(valueType))
            {
                return null;
            }
            return (MarkType == TileMarkType.MARK_FIREFLY) ?
                FireFliesAppearPrefabs[valueType] :
                LizardsAppearPrefabs[valueType];
        }

        public void MoveToPiece(GamePiece gp)
        {
            if (gp == null)
            {
                Debug.LogWarning("TileMark.MoveToTile() invalid tile target");
                return;
            }

            mCurGamePiece = gp;
            // Passing false with a zero local position snaps the mark onto the piece at once.
            gameObject.transform.SetParent(gp.transform, false);
            gp.CurrentMark = this;
            gameObject.transform.localPosition = Vector3.zero;

            ResetIdleTime();

            GameObject appearPrefab = GetAppearPrefab();
            if (appearPrefab != null)
            {
                AddTask(new TileMarks.MarkAppearTask(this, appearPrefab));
            }
        }

        public void JumpToPiece(GamePiece gp)
        {
            if (gp == null)
            {
                Debug.LogWarning("TileMark.JumpToTile() invalid tile target");
                return;
            }

            StopIdleAnimations();

            if (mCurGamePiece != null)
            {
                mCurGamePiece.CurrentMark = null;
            }
            mCurGamePiece = gp;

            // The default SetParent keeps the world position, so the tween starts from where the
            // mark was.
            gameObject.transform.SetParent(gp.transform);
            gp.CurrentMark = this;

            // Moves at 7.5 units per second; for example, 1.5 units apart gives 0.2 seconds.
            float duration = Vector3.Distance(gameObject.transform.position, gp.transform.position) / 7.5f;
            CurrentMoveTween = gameObject.transform.DOMove(gp.transform.position, duration, false);

            mTurnsToJump = GetNextJumpInterval();
            ChangeMarkColor(gp.MatchValue);
        }

        protected GameObject GetDisappearPrefab(int gemIndex)
        {
            if (!GamePiece.IsGemIndexValid(gemIndex))
            {
                return null;
            }

            if (this.MarkType == TileMarkType.MARK_BUTTON)
            {
                return ButtonDisappear2Prefab;
            }
            else
            {
                return MarkType == TileMarkType.MARK_FIREFLY ?
                    FireFliesDisappearPrefabs[gemIndex] :
                    LizardsDisappearPrefabs[gemIndex];
            }
        }

        /// <summary>
        /// Falls back from MatchValue to SavedType to Red. Dereferences mCurGamePiece, so it needs
        /// a current piece.
        /// </summary>
        protected int GetGemIndex()
        {
            int gemIndex = (int)mCurGamePiece.MatchValue;
            if (!GamePiece.IsGemIndexValid(gemIndex))
            {
                gemIndex = (int)mCurGamePiece.SavedType;
            }
            if (!GamePiece.IsGemIndexValid(gemIndex))
            {
                gemIndex = (int)GamePiece.MatchValueType.Red;
            }
            return gemIndex;
        }

        public void ClearPiece()
        {
            State = MarkState.MARK_REMOVING;
            MyLog.AddLog("TileMark.ClearPiece() -- " + gameObject.GetInstanceID());
            // Read before mCurGamePiece is cleared below, because GetGemIndex depends on it.
            int gemIndex = GetGemIndex();

            if (mCurGamePiece != null)
            {
                mCurGamePiece.CurrentMark = null;
            }
            mCurGamePiece = null;
            gameObject.transform.SetParent(null);
            mSpriteObj.SetActive(false);

            GameObject disappearPrefab = GetDisappearPrefab(gemIndex);
            if (disappearPrefab != null)
            {
                // Only when a prefab is found is the mark taken off the board's live list and
                // removed; otherwise it stays in the list in the MARK_REMOVING state.
                mBoard.RemoveMarkFromLiveList(this);
                AddTask(new TileMarks.MarkRemoveTask(mBoard, this, disappearPrefab));
            }
            else
            {
                MyLog.AddWarning("[TileMark.ClearPiece] Cant find disappear prefab for gemIndex: " + gemIndex);
            }
        }

        public void ClearButton()
        {
            if (mCurGamePiece != null)
            {
                mCurGamePiece.CurrentMark = null;
            }
            mCurGamePiece = null;
            gameObject.transform.SetParent(null);
            mBoard.RemoveMarkFromLiveList(this);

            // Always plays ButtonDisappear1Prefab, whereas ClearPiece on a button uses
            // ButtonDisappear2Prefab.
            AddTask(new TileMarks.MarkRemoveTask(mBoard, this, ButtonDisappear1Prefab));
        }

        protected int GetNextJumpInterval()
        {
            // The int overload excludes the upper bound, so this returns 2 or 3.
            return UnityEngine.Random.Range(2, 4);
        }

        public bool IsReadyToJump
        {
            get
            {
                // Since DecrementTurnsToJump clamps at 0, this is true only at 0.
                return mTurnsToJump < 1;
            }
        }

        public void DecrementTurnsToJump()
        {
            mTurnsToJump = System.Math.Max(0, mTurnsToJump - 1);
        }


        protected void ChangeLizardColor(GamePiece.MatchValueType newType)
        {
            if (this.SpriteObj != null)
            {
                // Returns the old sprite to ResourceManager before fetching the recolored one;
                // passing false keeps the new sprite's local transform under the mark.
                ResourceManager.Instance.ReleaseObject(SpriteObj);
                mSpriteObj = null;
            }

            GameObject prefab = this.LizardsPrefabs[(int)newType];
            mSpriteObj = ResourceManager.Instance.GetObject(prefab);

            this.mSpriteObj.transform.SetParent(this.transform, false);
            mSpriteObj.transform.localPosition = Vector3.zero;
            mSpriteObj.transform.localScale = Vector3.one;
        }

        protected void ChangeFireflyColor(GamePiece.MatchValueType newType)
        {
            if (this.SpriteObj != null)
            {
                ResourceManager.Instance.ReleaseObject(SpriteObj);
                mSpriteObj = null;
            }

            GameObject prefab = this.FireFliesPrefabs[(int)newType];
            mSpriteObj = ResourceManager.Instance.GetObject(prefab);

            this.mSpriteObj.transform.SetParent(this.transform, false);
            mSpriteObj.transform.localPosition = Vector3.zero;
            mSpriteObj.transform.localScale = Vector3.one;
        }

        public void ChangeMarkColor(GamePiece.MatchValueType newType)
        {
            if (this.MarkType == TileMarkType.MARK_FIREFLY)
            {
                StopIdleAnimations();
                ChangeFireflyColor(newType);
            }
            else if (this.MarkType == TileMarkType.MARK_LIZARD)
            {
                StopIdleAnimations();
                ChangeLizardColor(newType);
            }
            else if (this.MarkType == TileMarkType.MARK_BUTTON)
            {
                // A button has one look, so only its idle animation is stopped.
                StopIdleAnimations();
            }
        }

        protected void StopIdleAnimations()
        {
            ResetIdleTime();
            // Re-rolls the wait and signals every queued idle task to stop; each one then restores
            // the sprite itself.
            foreach (GeneralDelayedTask task in mTaskQueue.GetTasksOfType<TileMarks.ButtonIdleStateTask>())
            {
                (task as TileMarks.ButtonIdleStateTask).Stop();
            }
        }

        protected void AddTask(GeneralDelayedTask task)
        {
            // A queued remove first ends any idle animation.
            if (task is TileMarks.MarkRemoveTask)
            {
                StopIdleAnimations();
            }
            mTaskQueue.AddDelayedTask(task);
        }

        /// <summary>
        /// Called by MarkRemoveTask after the disappear animation. It releases the idle object and
        /// the sprite, stops the idle countdown, and empties the queue.
        /// </summary>
        public void ReleaseAndReset()
        {
            if (this.mIdleAnimationObj != null)
            {
                ResourceManager.Instance.ReleaseObject(this.mIdleAnimationObj);
                mIdleAnimationObj = null;
            }
            ResourceManager.Instance.ReleaseObject(mSpriteObj);
            mSpriteObj = null;

            this.mIdleAnimationEnabled = false;
            mTaskQueue.Clear();
        }
    }
}
