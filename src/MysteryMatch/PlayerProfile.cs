/*
 * Holds a player's saved state as a serializable record plus a wrapper that builds the record from
 * JSON. The wrapper keeps level stars and tutorial flags in dictionaries and slot contents in
 * linked lists, then writes them back into the record before serializing. LoadFromString must run
 * first: until then the currency, slot and location setters do nothing and ToJsonString returns
 * null. Currency changes are clamped and reported through optional callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using ToolBox;
using LitJson;
using System;
using System.Linq;
using System.Text;

namespace MysteryMatch {
    /// <summary>
    /// Record that LitJson serializes; its field names are the JSON keys LoadFromString reads.
    /// Paired arrays share indices, with item type at i and its count at i, while levelsProgress
    /// and tutorialCompleted hold flat id/value pairs.
    /// </summary>
    public class PlayerProfileData {
        public int dustValue;
        public int crystalsValue;
        public int[] activeSlotsItems;
        public int[] activeSlotsCounts;
        public int[] saveSlotsItems;
        public int[] saveSlotsCounts;
        public int[] itemsTabItemTypes;
        public int[] itemsTabItemCounts;
        public int[] levelsProgress;
        public int[] tutorialCompleted;
        public int mapLocationId = 1;
        public bool inventoryEnabled;

        /// <summary>
        /// Defaults for a new player, which LoadFromString then overwrites: three active slots
        /// holding item types 0, 4 and 3, one of each, and empty arrays elsewhere.
        /// </summary>
        public PlayerProfileData() {
            activeSlotsItems = new int[] { 0, 4, 3 };
            activeSlotsCounts = new int[] { 1, 1, 1 };

            saveSlotsItems = new int[] { };
            saveSlotsCounts = new int[] { };
            itemsTabItemTypes = new int[] { };
            itemsTabItemCounts = new int[] { };
            levelsProgress = new int[] { };
            tutorialCompleted = new int[] { };
            inventoryEnabled = false;
        }
    }

    public class PlayerProfile {
        public delegate void OnMoneyChangeHandler(int value);
        public OnMoneyChangeHandler OnDustValueChanged;
        public OnMoneyChangeHandler OnCrystalsValueChanged;

        /// <summary>
        /// Null until LoadFromString runs.
        /// </summary>
        protected PlayerProfileData mProfileData;
        public const int MAX_ACTIVE_SLOTS = 3;
        /// <summary>
        /// Level id to stars, rebuilt from levelsProgress on load and flattened back into it by
        /// ToJsonString.
        /// </summary>
        protected Dictionary<int, int> mLevelsProgress = new Dictionary<int, int>();
        /// <summary>
        /// Level id to a completion flag; only the presence of the key is ever tested.
        /// </summary>
        protected Dictionary<int, int> mLevelsTutorial = new Dictionary<int, int>();
        /// <summary>
        /// Both maxima start at -1, meaning no saved level and no finished location.
        /// </summary>
        protected int maxSavedLevelId = -1;
        protected int maxSavedCompletedLocId = -1;

        public PlayerProfileData ProfileData {
            get {
                return mProfileData;
            }
        }

        /// <summary>
        /// Save-slot and items-tab contents are staged here in insertion order. They are not filled
        /// on load, so callers must rebuild them with the Clear and Add methods before
        /// ToJsonString, or those arrays are written out empty.
        /// </summary>
        protected LinkedList<int> mSaveSlotsItemTypes = new LinkedList<int>();
        protected LinkedList<int> mSaveSlotsItemCounts = new LinkedList<int>();
        protected LinkedList<int> mItemsTabItemTypes = new LinkedList<int>();
        protected LinkedList<int> mItemsTabItemCounts = new LinkedList<int>();

        public int MaxSavedLevelId {
            get {
                return maxSavedLevelId;
            }
        }

        public void LoadFromString(string rawText) {
            mProfileData = new PlayerProfileData();
            // Returning here keeps the fresh defaults and also leaves the dictionaries and maxima
            // from any earlier load untouched.
            if (string.IsNullOrEmpty(rawText)) {
                return;
            }

            JsonData data = JsonMapper.ToObject(rawText);
            Debug.Log("PROFILE: " + rawText);
            // These six keys are read without a presence check, unlike the later keys, which fall
            // back to defaults when absent.
            mProfileData.dustValue = (int)data["dustValue"];
            mProfileData.crystalsValue = (int)data["crystalsValue"];
            mProfileData.activeSlotsItems = PlayerProfile.GetArrayInt(data, "activeSlotsItems");
            mProfileData.activeSlotsCounts = PlayerProfile.GetArrayInt(data, "activeSlotsCounts");
            mProfileData.saveSlotsItems = PlayerProfile.GetArrayInt(data, "saveSlotsItems");
            mProfileData.saveSlotsCounts = PlayerProfile.GetArrayInt(data, "saveSlotsCounts");
            mProfileData.itemsTabItemTypes = data.Keys.Contains("itemsTabItemTypes") ? PlayerProfile.GetArrayInt(data, "itemsTabItemTypes") : new int[] { };
            mProfileData.itemsTabItemCounts = data.Keys.Contains("itemsTabItemCounts") ? PlayerProfile.GetArrayInt(data, "itemsTabItemCounts") : new int[] { };
            mProfileData.levelsProgress = data.Keys.Contains("levelsProgress") ? PlayerProfile.GetArrayInt(data, "levelsProgress") : new int[] { };
            mProfileData.tutorialCompleted = data.Keys.Contains("tutorialCompleted") ? PlayerProfile.GetArrayInt(data, "tutorialCompleted") : new int[] { };
            mProfileData.mapLocationId = data.Keys.Contains("mapLocationId") ? (int)data["mapLocationId"] : 1;
            mProfileData.inventoryEnabled = data.Keys.Contains("inventoryEnabled") ? (bool)data["inventoryEnabled"] : false;

            mLevelsProgress.Clear();
            maxSavedLevelId = -1;
            maxSavedCompletedLocId = -1;
            // Pairs are read two at a time, so the array must have even length. For example, [3,
            // 2, 7, 3] gives level 3 two stars and level 7 three stars, and sets maxSavedLevelId
            // to 7. A repeated id keeps the later value.
            for (int i = 0; i < mProfileData.levelsProgress.Length; i += 2) {
                int levelId = mProfileData.levelsProgress[i];
                mLevelsProgress[levelId] = mProfileData.levelsProgress[i + 1];
                maxSavedLevelId = Math.Max(maxSavedLevelId, levelId);
            }

            mLevelsTutorial.Clear();
            for (int i = 0; i < mProfileData.tutorialCompleted.Length; i += 2) {
                mLevelsTutorial[mProfileData.tutorialCompleted[i]] = mProfileData.tutorialCompleted[i + 1];
            }
        }

        public int MaxSavedCompletedLocId {
            get {
                return maxSavedCompletedLocId;
            }
        }

        /// <summary>
        /// Scans the won levels for the last level of a location to find the highest finished
        /// location.
        /// </summary>
        public void DetectMaxSavedLocation(MapStructure map) {
            // The maximum only grows here and is reset only by LoadFromString. Won levels with no
            // map info are skipped.
            foreach (KeyValuePair<int, int> kvp in mLevelsProgress) {
                if (!map.IsLastLocationLevel(kvp.Key)) {
                    continue;
                }
                MapLevelInfo info = map.GetMapLevelInfo(kvp.Key);
                if (info == null) {
                    continue;
                }

                maxSavedCompletedLocId = Math.Max(maxSavedCompletedLocId, info.LocationId);
            }
        }

        /// <summary>
        /// Converts the named JSON array element by element with an int cast; the key must exist.
        /// </summary>
        public static int[] GetArrayInt(JsonData jsonData, string attrName) {
            JsonData arrayData = jsonData[attrName];
            int[] ints = new int[arrayData.Count];
            for (var i = 0; i < arrayData.Count; ++i) {
                ints[i] = (int)arrayData[i];
            }

            return ints;
        }

        public string ToJsonString() {
            if (mProfileData == null) {
                return null;
            }

            // Record arrays are refreshed from the working collections so the serialized output
            // reflects the current state.
            mProfileData.saveSlotsItems = mSaveSlotsItemTypes.ToArray();
            mProfileData.saveSlotsCounts = mSaveSlotsItemCounts.ToArray();

            mProfileData.itemsTabItemTypes = mItemsTabItemTypes.ToArray();
            mProfileData.itemsTabItemCounts = mItemsTabItemCounts.ToArray();

            // Each dictionary entry becomes two consecutive ints, the layout LoadFromString
            // expects; two levels produce four ints.
            mProfileData.levelsProgress = new int[mLevelsProgress.Count * 2];
            int ind = 0;
            foreach (KeyValuePair<int, int> kvp in mLevelsProgress) {
                mProfileData.levelsProgress[ind++] = kvp.Key;
                mProfileData.levelsProgress[ind++] = kvp.Value;
            }

            mProfileData.tutorialCompleted = new int[mLevelsTutorial.Count * 2];
            ind = 0;
            foreach (KeyValuePair<int, int> kvp in mLevelsTutorial) {
                mProfileData.tutorialCompleted[ind++] = kvp.Key;
                mProfileData.tutorialCompleted[ind++] = kvp.Value;
            }

            StringBuilder sb = new StringBuilder();
            JsonData jsonData = JsonMapper.ToJson(mProfileData);
            sb.Append(jsonData);

            return sb.ToString();
        }

        public void SetActiveSlot(int slotNo, int itemType, int stackCount) {
            if (mProfileData == null) {
                return;
            }
            // The bound comes from the items array but is also used for the counts array, so both
            // must have equal length.
            if (slotNo < 0 || slotNo >= mProfileData.activeSlotsItems.Length) {
                return;
            }

            mProfileData.activeSlotsItems[slotNo] = itemType;
            mProfileData.activeSlotsCounts[slotNo] = stackCount;
        }

        public void ClearSaveSlots() {
            mSaveSlotsItemTypes.Clear();
            mSaveSlotsItemCounts.Clear();
        }

        public void AddSaveSlotItem(ItemType itemType, int stackCount) {
            mSaveSlotsItemTypes.AddLast((int)itemType);
            mSaveSlotsItemCounts.AddLast(stackCount);
        }

        public void ClearItemsTabSlots() {
            mItemsTabItemTypes.Clear();
            mItemsTabItemCounts.Clear();
        }

        public void AddItemsTabItem(ItemType itemType, int stackCount) {
            mItemsTabItemTypes.AddLast((int)itemType);
            mItemsTabItemCounts.AddLast(stackCount);
        }

        /// <summary>
        /// Clamps the total to the range 0..9999999 before notifying. For example, 50 plus -80
        /// stores 0, and 9999990 plus 20 stores 9999999. The listener gets the clamped total, which
        /// is also returned.
        /// </summary>
        public int AddDust(int value) {
            if (mProfileData == null) {
                return 0;
            }
            mProfileData.dustValue += value;
            if (mProfileData.dustValue < 0) {
                mProfileData.dustValue = 0;
            }
            if (mProfileData.dustValue > 9999999) {
                mProfileData.dustValue = 9999999;
            }

            if (OnDustValueChanged != null) {
                OnDustValueChanged(mProfileData.dustValue);
            }

            return mProfileData.dustValue;
        }

        /// <summary>
        /// Crystals are clamped only at zero, with no upper bound.
        /// </summary>
        public int AddCrystals(int value) {
            if (mProfileData == null) {
                return 0;
            }
            mProfileData.crystalsValue += value;
            if (mProfileData.crystalsValue < 0) {
                mProfileData.crystalsValue = 0;
            }

            if (OnCrystalsValueChanged != null) {
                OnCrystalsValueChanged(mProfileData.crystalsValue);
            }

            return mProfileData.crystalsValue;
        }

        /// <summary>
        /// Overwrites any earlier value, even with fewer stars; maxSavedLevelId is not updated
        /// until the next load.
        /// </summary>
        public void SetLevelProgress(int levelId, int starsCount) {
            mLevelsProgress[levelId] = starsCount;
        }

        public void SetTutorialCompletion(int levelId) {
            mLevelsTutorial[levelId] = 1;
        }

        /// <summary>
        /// A level counts as done once any value is stored for it.
        /// </summary>
        public bool IsTutorialCompleted(int levelId) {
            return mLevelsTutorial.Keys.Contains(levelId);
        }

        /// <summary>
        /// Unknown levels report 0 stars.
        /// </summary>
        public int GetLevelProgress(int levelId) {
            int starsCount = 0;
            if (!mLevelsProgress.TryGetValue(levelId, out starsCount)) {
                return 0;
            }
            return starsCount;
        }

        public void SetMapLocationId(int locationId) {
            if (mProfileData == null) {
                return;
            }
            mProfileData.mapLocationId = locationId;
        }
    }
}
