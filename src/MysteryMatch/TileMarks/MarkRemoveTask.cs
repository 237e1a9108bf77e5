/*
 * Plays a mark's disappear animation with the sprite hidden. It then releases the animation
 * object, releases the mark's sprite and idle object through ReleaseAndReset, and returns the
 * mark's own game object to ResourceManager.
 */
using UnityEngine;
using System.Collections;
using ToolBox;
using Utils;

namespace MysteryMatch.TileMarks
{
    public class MarkRemoveTask : GeneralDelayedTask
    {
        protected TileMark mTileMark;
        protected GameObject mDisappearPrefab;
        protected LevelBoard mBoard;

        public MarkRemoveTask(LevelBoard board, TileMark tileMark, GameObject disappearPrefab)
        {
            this.mTileMark = tileMark;
            this.mDisappearPrefab = disappearPrefab;
            this.mBoard = board;
        }

        public override IEnumerator Run()
        {
            mTileMark.SpriteObj.SetActive(false);
            GameObject disappearObj = CommonUtils.CreateAndAddChildObject(mTileMark.gameObject, mDisappearPrefab);
            yield return new WaitForSeconds(CommonUtils.GetFirstAnimatorAnimationsLength(disappearObj, true));

            ResourceManager.Instance.ReleaseObject(disappearObj);
            // Must run before the mark's object is released, because it clears the mark's own
            // queue and pooled children.
            mTileMark.ReleaseAndReset();
            
            ResourceManager.Instance.ReleaseObject(mTileMark.gameObject);
            mTileMark.State = MarkState.MARK_RELEASED;
        }
    }
}
