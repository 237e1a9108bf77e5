/*
 * Plays a mark's appear animation for the length of its first animator clip with the sprite
 * hidden, then shows the sprite, releases the animation object and sets the state to MARK_ONPIECE.
 */
using UnityEngine;
using System.Collections;
using ToolBox;
using Utils;

namespace MysteryMatch.TileMarks
{
    public class MarkAppearTask : GeneralDelayedTask
    {
        protected TileMark mTileMark;
        protected GameObject mAppearPrefab;

        public MarkAppearTask(TileMark tileMark, GameObject appearPrefab)
        {
            this.mTileMark = tileMark;
            this.mAppearPrefab = appearPrefab;
        }

        public override IEnumerator Run()
        {
            mTileMark.SpriteObj.SetActive(false);
            GameObject appearObj = CommonUtils.CreateAndAddChildObject(mTileMark.gameObject, mAppearPrefab);
            // Needs SpriteObj to be set, which TileMark.Init does when it finds a static prefab.
            yield return new WaitForSeconds(CommonUtils.GetFirstAnimatorAnimationsLength(appearObj, true));

            mTileMark.SpriteObj.SetActive(true);
            ResourceManager.Instance.ReleaseObject(appearObj);
            mTileMark.State = MarkState.MARK_ONPIECE;
        }
    }
}
