/*
 * Shows the visuals of a tile blocker with up to two layers and plays its appear and disappear
 * animations as its level changes. BlockerDesc holds the prefabs for one layer. BlockerSwitcher
 * keeps the current level and one cached idle object, and starts a coroutine on the owning
 * GamePiece for each level change. Each routine creates child objects under the sprite parent and
 * waits for the length of the first animator animation. It then hands them back through
 * ResourceManager. Since the routines finish later, the idle object is passed between them:
 * disappear routines take it and clear the field at once, and the other routines replace it when
 * they end.
 */
using System.Collections;
using UnityEngine;
using ToolBox;
using Utils;

namespace MysteryMatch {

    /// <summary>
    /// The two disappear arrays are indexed by the piece's match value, so they need an entry for
    /// every index that GamePiece.IsGemIndexValid accepts.
    /// </summary>
    public class BlockerDesc {
        public GameObject IdleStatePrefab    = null;
        public GameObject AppearPrefab       = null;
        public GameObject[] DisappearBlockerColorPrefabs = null;
        public GameObject[] DisappearGemColorPrefabs     = null;

        public BlockerDesc(  GameObject IdleStatePrefab
                           , GameObject AppearPrefab
                           , GameObject[] DisappearBlockerColorPrefabs
                           , GameObject[] DisappearGemColorPrefabs) {
            this.IdleStatePrefab = IdleStatePrefab;
            this.AppearPrefab = AppearPrefab;
            this.DisappearBlockerColorPrefabs = DisappearBlockerColorPrefabs;
            this.DisappearGemColorPrefabs = DisappearGemColorPrefabs;
        }
    }

    public class BlockerSwitcher
    {
        protected GamePiece           mGP          = null;
        protected GameObject          mSpriteParent= null;
        
        /// <summary>
        /// Updated as soon as a change is requested, before its animation finishes, so it holds the
        /// target level and not what is on screen yet.
        /// </summary>
        protected BlockerTileType     mBlockerType = BlockerTileType.BlockerNone;
        protected BlockerDesc         mBlockerOneDesc = null;
        protected BlockerDesc         mBlockerTwoDesc = null;

        /// <summary>
        /// Sorting layer given to the gem-colour disappear effect so that it draws among the
        /// blockers.
        /// </summary>
        public const string BlockersSortingLayerName = "TileBlocker";

        // Cached created objects
        protected GameObject          mIdleStateObj = null;

        public BlockerSwitcher(GamePiece gp, GameObject spriteParent, BlockerDesc blockerOneDesc, BlockerDesc blockerTwoDesc) {
            mGP = gp;
            mSpriteParent = spriteParent;
            mBlockerOneDesc = blockerOneDesc;
            mBlockerTwoDesc = blockerTwoDesc;
        }

        [HideInInspector] public BlockerTileType BlockerType { get { return mBlockerType; } }

        /// <summary>
        /// Each change from one level to another starts exactly one routine: None to One and One to
        /// Two play an appear, Two to One plays the layer-two disappear and then shows the
        /// layer-one idle, and any level to None plays a disappear. Asking for the current level
        /// does nothing.
        /// </summary>
        public void SetBlockerType(BlockerTileType blockerType, float removeTime = 0.3f) {
            if (blockerType == mBlockerType) {
                return;
            }

            if (blockerType == BlockerTileType.BlockerNone) {
                // The one-layer prefabs are used even when the current level is Two.
                mGP.StartCoroutine(DisappearingRoutine(mSpriteParent, mBlockerOneDesc));
            }
            else if (blockerType == BlockerTileType.BlockerOne)  {
                if (mBlockerType == BlockerTileType.BlockerNone) {
                    mGP.StartCoroutine(AppearingRoutine(mSpriteParent, mBlockerOneDesc));
                }

                if (mBlockerType == BlockerTileType.BlockerTwo) {
                    mGP.StartCoroutine(SecondToFirstRoutine(mSpriteParent, mBlockerOneDesc, mBlockerTwoDesc));
                }
            }
            else if (blockerType == BlockerTileType.BlockerTwo) {
                // Going to two layers always plays the appear effect of the two-layer visual. An
                // idle visual already present is released when the routine ends.
                mGP.StartCoroutine(AppearingRoutine(mSpriteParent, mBlockerTwoDesc));
            }

            // Stored before any routine runs. A second call during an animation is therefore
            // compared with the new level. For example, Two followed at once by a decrease starts
            // SecondToFirstRoutine while the appear routine is still running.
            mBlockerType = blockerType;
        }

        /// <summary>
        /// Lowers the level by one step (Two to One, One to None) and does nothing at None.
        /// </summary>
        public void DecreaseBlockerStrength() {
            if (mBlockerType == BlockerTileType.BlockerNone) {
                return;
            }

            if (mBlockerType == BlockerTileType.BlockerTwo) {
                SetBlockerType(BlockerTileType.BlockerOne);
            }
            else if (mBlockerType == BlockerTileType.BlockerOne) {
                SetBlockerType(BlockerTileType.BlockerNone);
            }
        }

        /// <summary>
        /// The idle visual is created only after the appear animation has finished and its object
        /// has been returned to the pool; it replaces the idle visual shown until then.
        /// </summary>
        protected IEnumerator AppearingRoutine(GameObject spriteParent, BlockerDesc blockerDesc) {
            GameObject appearObj = CommonUtils.CreateAndAddChildObject(spriteParent, blockerDesc.AppearPrefab);
            // The appear object stays visible for the length of its first animator animation.
            yield return new WaitForSeconds(CommonUtils.GetFirstAnimatorAnimationsLength(appearObj));
            ResourceManager.Instance.ReleaseObject(appearObj);

            // The idle object that was cached, possibly null, is released only now, so it stays on
            // screen under the appear effect.
            ResourceManager.Instance.ReleaseObject(mIdleStateObj);
            mIdleStateObj = CommonUtils.CreateAndAddChildObject(spriteParent, blockerDesc.IdleStatePrefab);
        }

        protected IEnumerator DisappearingRoutine(GameObject spriteParent, BlockerDesc blockerDesc) {
            // The routine takes the idle visual over, so a later change cannot reach it again.
            GameObject idleObj = mIdleStateObj;
            mIdleStateObj = null;
            if (idleObj != null) {
                    idleObj.SetActive(false);
            }

            GameObject gemDisappearObj = null;
            // The match value picks the colour variant. If it is not a valid gem index, no effect
            // is created and nothing is waited for, so the idle object is released in the same
            // frame.
            int gemPrefabIndex = (int)mGP.MatchValue;
            if (GamePiece.IsGemIndexValid(gemPrefabIndex)) {
                gemDisappearObj = CommonUtils.CreateAndAddChildObject(spriteParent, blockerDesc.DisappearGemColorPrefabs[gemPrefabIndex]);
                // Only the gem effect is moved to the blocker layer; the blocker disappear effect
                // keeps its prefab's sorting.
                CommonUtils.SetSpritesSortingLayer(gemDisappearObj, BlockersSortingLayerName);
            }

            GameObject disappearObj = null;
            if (GamePiece.IsGemIndexValid(gemPrefabIndex)) {
                disappearObj = CommonUtils.CreateAndAddChildObject(spriteParent, blockerDesc.DisappearBlockerColorPrefabs[gemPrefabIndex]);
                // The wait uses only the blocker effect's animation length; the gem effect is
                // released at the same moment.
                yield return new WaitForSeconds(CommonUtils.GetFirstAnimatorAnimationsLength(disappearObj));
            }

            if (idleObj != null) {
                ResourceManager.Instance.ReleaseObject(idleObj);
            }

            if (disappearObj != null) {
                ResourceManager.Instance.ReleaseObject(disappearObj);
            }

            if (gemDisappearObj != null) {
                ResourceManager.Instance.ReleaseObject(gemDisappearObj);
            }
        }


        /// <summary>
        /// Follows the same steps as DisappearingRoutine, using the layer-two prefabs. When it
        /// finishes, it shows the layer-one idle object.
        /// </summary>
        protected IEnumerator SecondToFirstRoutine(GameObject spriteParent, BlockerDesc firstDesc, BlockerDesc secondDesc) {
            GameObject idleObj = mIdleStateObj;
            mIdleStateObj = null;
            if (idleObj != null) {
                    idleObj.SetActive(false);
            }

            GameObject gemDisappearObj = null;
            int gemPrefabIndex = (int)mGP.MatchValue;
            if (GamePiece.IsGemIndexValid(gemPrefabIndex)) {
                gemDisappearObj = CommonUtils.CreateAndAddChildObject(spriteParent, secondDesc.DisappearGemColorPrefabs[gemPrefabIndex]);
                CommonUtils.SetSpritesSortingLayer(gemDisappearObj, BlockersSortingLayerName);
            }

            GameObject disappearObj = null;
            if (GamePiece.IsGemIndexValid(gemPrefabIndex)) {
                disappearObj = CommonUtils.CreateAndAddChildObject(spriteParent, secondDesc.DisappearBlockerColorPrefabs[gemPrefabIndex]);
                // Sets the sprite order to 100, which the one-layer disappear path does not do.
                CommonUtils.SetSpritesOrder(disappearObj, 100);
                yield return new WaitForSeconds(CommonUtils.GetFirstAnimatorAnimationsLength(disappearObj));
            }

            if (idleObj != null) {
                ResourceManager.Instance.ReleaseObject(idleObj);
            }

            if (disappearObj != null) {
                ResourceManager.Instance.ReleaseObject(disappearObj);
            }

            if (gemDisappearObj != null) {
                ResourceManager.Instance.ReleaseObject(gemDisappearObj);
            }

            // Written after the wait, so this line still sets the field even if ResetState ran in
            // the meantime.
            mIdleStateObj = CommonUtils.CreateAndAddChildObject(spriteParent, firstDesc.IdleStatePrefab);
        }

        /// <summary>
        /// Resets the state when the piece has released its children: the idle visual is dropped
        /// (it went back to the pool with them). Routines that are running are left as they are.
        /// </summary>
        public void ResetState() {
            mBlockerType = BlockerTileType.BlockerNone;
            mIdleStateObj = null;
        }
    }
} //end of namespace
