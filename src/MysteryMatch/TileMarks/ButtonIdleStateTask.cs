/*
 * An idle animation run from a TileMark's task queue. It exits at once if the mark has no sprite,
 * is moving, or is off a piece. Otherwise it hides the sprite and plays the idle prefab as a child
 * until the animation length runs out or Stop is called. It then releases the idle object, shows
 * the sprite again and sets the state back to MARK_ONPIECE.
 */
using UnityEngine;
using System.Collections;
using Utils;
using ToolBox;
using DG.Tweening;

namespace MysteryMatch.TileMarks
{
    public class ButtonIdleStateTask : GeneralDelayedTask
    {
        protected TileMark mTileMark;
        protected GameObject mIdlePrefab;
        protected bool mStopped;

        public ButtonIdleStateTask(TileMark tileMark, GameObject idlePrefab)
        {
            this.mTileMark = tileMark;
            this.mIdlePrefab = idlePrefab;
        }

        public override IEnumerator Run()
        {
            if (mTileMark.SpriteObj == null)
            {
                yield break;
            }

            if (mTileMark.CurrentMoveTween != null)
            {
                yield break;
            }

            if (mTileMark.CurGamePiece == null)
            {
                yield break;
            }

            mTileMark.State = MarkState.MARK_IDLING;
            mTileMark.SpriteObj.SetActive(false);
            mTileMark.IdleAnimationObj = CommonUtils.CreateAndAddChildObject(
                mTileMark.gameObject,
                mIdlePrefab);
            mTileMark.IdleAnimationObj.transform.localScale = Vector3.one;
            float timeLeft = CommonUtils.GetFirstAnimatorAnimationsLength(mTileMark.IdleAnimationObj, true);
            // mStopped is checked once per frame after the yield, so Stop takes effect on the next
            // frame.
            while (!mStopped)
            {
                yield return null;
                timeLeft -= Time.deltaTime;

                if (timeLeft < 0)
                {
                    mStopped = true;
                }
            }

            // The null checks cover ReleaseAndReset having already released and cleared these
            // objects.
            if (mTileMark.IdleAnimationObj != null)
            {
                ResourceManager.Instance.ReleaseObject(mTileMark.IdleAnimationObj);
                mTileMark.IdleAnimationObj = null;
            }
            if (mTileMark.SpriteObj != null)
            {
                mTileMark.SpriteObj.SetActive(true);
            }

            mTileMark.State = MarkState.MARK_ONPIECE;
        }

        public void Stop()
        {
            this.mStopped = true;
        }
    }
}
