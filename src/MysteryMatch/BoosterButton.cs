/*
 * Clickable booster control. A mouse-up calls the OnClick delegate with BoosterId. SetBoosterType
 * rebuilds the idle and active visuals from prefab arrays indexed by item type. The Selected
 * property shows one of the two visuals and hides the other.
 */
using UnityEngine;
using UnityEngine.UI;
using ToolBox;

namespace MysteryMatch
{
    public class BoosterButton : MonoBehaviour
    {
        public delegate void OnBoosterButtonClicked(int boosterId);

        public GameObject BoosterPrefabParent;
        public GameObject[] BoosterIdlePrefabs;
        public GameObject[] BoosterActivePrefabs;

        public Text QuantityText;
        public TextMesh AmountTextMesh;

        public int BoosterId;
        public OnBoosterButtonClicked OnClick;

        protected GameObject mIdleObj;
        protected GameObject mActiveObj;
        protected int mItemTypeIndex = -1;

        /// <summary>
        /// Write-only; QuantityText and AmountTextMesh must both be assigned.
        /// </summary>
        public int Amount
        {
            set { QuantityText.text = value.ToString(); AmountTextMesh.text = value.ToString(); }
        }

        public bool Selected
        {
            // Reads the active object directly, so SetBoosterType must have created it first.
            get { return mActiveObj.activeSelf; }
            set
            {
                if (mIdleObj != null)
                {
                    mIdleObj.SetActive(!value);
                }
                if (mActiveObj != null)
                {
                    mActiveObj.SetActive(value);
                }
            }
        }

        public void OnMouseUp()
        {
            if (OnClick != null)
            {
                OnClick(BoosterId);
            }
        }

        public void SetBoosterType(int itemTypeIndex)
        {
            if (mItemTypeIndex == itemTypeIndex)
                return;

            // Old visuals are destroyed before new ones are made. itemTypeIndex must be valid for
            // both BoosterIdlePrefabs and BoosterActivePrefabs.
            CommonUtils.DeleteAllChildren(BoosterPrefabParent);
            mIdleObj = CommonUtils.CreateAndAddChildObject(BoosterPrefabParent, BoosterIdlePrefabs[itemTypeIndex]);
            mActiveObj = CommonUtils.CreateAndAddChildObject(BoosterPrefabParent, BoosterActivePrefabs[itemTypeIndex]);
            // A freshly built booster starts in its idle look.
            Selected = false;
        }
    }
}
