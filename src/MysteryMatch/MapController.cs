/*
 * Drives the world map. InitMap seeds the avatar's location from the saved profile, resets the
 * location visuals and pushes every level's saved progress to the map panel. UpdateMapLevelStates
 * then decides which levels are locked, open or new, and totals the stars. The panel calls back
 * into IsMovementAvaliable, OnAvatarMovementComplete and OnEnterLevel through delegates wired in
 * Start. Movement is gated by the star total and the per-location open level counts left by the
 * latest state pass. Progress changes go through UpdateLevelProgress, which writes the profile and
 * reruns that pass, and a PlayerPrefs flag can force every level open.
 */
using System.Collections.Generic;
using UnityEngine;

using GameGeneral;
using GameGeneral.Managers;

using ToolBox;

namespace MysteryMatch
{
    public class MapController : MonoBehaviour
    {
        #region Variables and properties
        public const int MAP_LOCATIONS_COUNT = 10;
        public MysteryMapPanel MapPanel;
        public MapScreen GameMapScreen;
        /// <summary>
        /// The older level list's briefing, if the scene has one; it asks this controller for a
        /// level's goals and diary text.
        /// </summary>
        public BriffingWindow Briffing;

        /// <summary>
        /// Created once in InitMap; holds the location loaded from the profile and is handed to the
        /// panel to place the avatar.
        /// </summary>
        private AvatarState mAvatarState;
        /// <summary>
        /// -1 until InitMap runs; after that it is the location the avatar last finished moving to,
        /// which the mist portal button reads through LocationId.
        /// </summary>
        private int mCurLocationId = -1;
        /// <summary>
        /// Guards InitMap so map setup runs only on the first show of the map.
        /// </summary>
        protected bool mLocationsInited;
        /// <summary>
        /// Sum of star counts over all levels, recomputed by each UpdateMapLevelStates;
        /// IsMovementAvaliable compares each location's StarsToUnlock against it.
        /// </summary>
        protected int mTotalStars;
        /// <summary>
        /// Reused buffer of the map's levels ordered by LevelId; the unlock rule looks at each
        /// level's predecessor in this order.
        /// </summary>
        protected readonly List<MapLevelInfo> mSortedLevels = new List<MapLevelInfo>();
        /// <summary>
        /// When set, every level is shown at least as open; it is loaded from PlayerPrefs in Start
        /// and set by MarkAllLevelsAsOpenDEBUG.
        /// </summary>
        protected bool mOpenAllLevelsOnUpdate;

        public int LocationId { get { return mCurLocationId; } }

        #endregion //Variables and properties

        #region Unity Methods

        // Use this for initialization
        void Start ()
        {
            // The delegates must be in place before the panel raises any movement or level event.
            SubscribeToDelegates();

            // A missing key leaves the flag off; any positive stored value turns it on.
            int openAll = 0;
            if (PlayerPrefs.HasKey("OpenAllLevels"))
            {
                openAll = PlayerPrefs.GetInt("OpenAllLevels");
            }
            mOpenAllLevelsOnUpdate = (openAll > 0);
        }
        #endregion //Unity Methods

        #region Public Methods

        public void InitMap()
        {
            if (mLocationsInited)
                return;

            mLocationsInited = true;

            mAvatarState = new AvatarState();
            // The avatar starts at the location saved in the profile, and the current location
            // mirrors it until a move completes.
            mAvatarState.LocationId = GameMapScreen.GameController.CurrentProfile.ProfileData.mapLocationId;
            MapPanel.UpdateAvatar(mAvatarState);
            mCurLocationId = mAvatarState.LocationId;

            // Locations are numbered 1 to MAP_LOCATIONS_COUNT inclusive, and each starts in its
            // first visual state.
            for (int i = 1; i <= MAP_LOCATIONS_COUNT; i++)
            {
                MapPanel.SetLocationState(i, MapLocationInfo.LocationState.STATE_01);
            }
                
            AddLevelsToLocations();
        }

        /// <summary>
        /// Answers the panel's request to walk the avatar. A move is refused to the same location
        /// or to an unknown one. It is also refused, with a float message, to a location whose
        /// StarsToUnlock exceeds mTotalStars or that has no open levels. For example, with 12 stars
        /// a location needing 15 reports 15 stars needed. An allowed move turns on walking audio,
        /// which OnAvatarMovementComplete turns off.
        /// </summary>
        public bool IsMovementAvaliable(int fromLocId, int toLocId)
        {
            if (fromLocId == toLocId)
                return false;

            MysLocationInfo locInfo = GameMapScreen.GetMapStructure().GetLocationInfo(toLocId);

            if (locInfo == null)
                return false;

            if (locInfo.StarsToUnlock > mTotalStars)
            {
                GameMapScreen.GameBoardScreen.AddFloatText(LocaleManager.Instance.Resolve("$LocationUnavailable") + ": " + locInfo.StarsToUnlock + " " + LocaleManager.Instance.Resolve("$StarsNeeded"), FloatMessageType.FM_LOCATION_UNAVAILABLE, 1.5f, 0, 0, FloatChannelType.CHANNEL_GENERAL);
                return false;
            }

            if (locInfo.OpenLevelsCount == 0)
            {
                GameMapScreen.GameBoardScreen.AddFloatText(LocaleManager.Instance.Resolve("$LocationUnavailable"), FloatMessageType.FM_LOCATION_UNAVAILABLE, 1.5f, 0, 0, FloatChannelType.CHANNEL_GENERAL);
                return false;
            }

            AudioManager.Instance().WalkingEnabled = true;
            return true;
        }

        /// <summary>
        /// Persists the arrival location to the profile and saves it at once, so a restart places
        /// the avatar here.
        /// </summary>
        public void OnAvatarMovementComplete(int locationId)
        {
            mCurLocationId = locationId;
            GameMapScreen.GameController.CurrentProfile.SetMapLocationId(locationId);
            GameMapScreen.GameController.SavePlayerProfile();
            AudioManager.Instance().WalkingEnabled = false;
        }

        /// <summary>
        /// A picked medallion (an item type id; -1 when none was picked) becomes the board
        /// medallion's power for the level; without a pick the level plays with the bag's
        /// medallion (items active slot 0, which RefreshBoosterSlots hands to the board).
        /// </summary>
        public void OnEnterLevel(int LevelId, int selectedMedallionItemTypeId)
        {
            if (selectedMedallionItemTypeId >= 0)
                GameMapScreen.GameBoardScreen.Board.Medallion.SetCurrentPowerItemType((ItemType)selectedMedallionItemTypeId);
            else
                GameMapScreen.GameBoardScreen.RefreshBoosterSlots();
            // The screen does the level loading and ignores repeated requests while a load is
            // under way.
            GameMapScreen.OnEnterMapLevel(LevelId);
            AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_STARTBUTTON);
        }

        /// <summary>
        /// Copies saved per-level progress into each MapLevelInfo and registers the level with its
        /// location on the panel. Every level is first shown locked, then UpdateMapLevelStates sets
        /// the real states.
        /// </summary>
        private void AddLevelsToLocations()
        {
            MapStructure map = GameMapScreen.GetMapStructure();            
            foreach (KeyValuePair<int, MapLevelInfo> pair in map.Levels)
            {
                print("[DEBUG][MAP] LocId:LevelId - " + pair.Value.LocationId + " : " + pair.Value.LevelId);
                int levelState = GameMapScreen.GameController.CurrentProfile.GetLevelProgress(pair.Value.LevelId);
                // The stored progress value is used directly as the star count.
                pair.Value.LevelState = (MapLevelInfo.ProgressState) levelState;
                MapPanel.AddLocationData(pair.Value.LocationId, pair.Value);
                MapPanel.SetLevelStatus(pair.Value.LevelId, levelState, LevelStateType.LOCK);
            }

            UpdateMapLevelStates();
        }

        /// <summary>
        /// Recomputes which levels are playable from their star counts in LevelId order. Updates
        /// the panel, the star total, each location's open level count and the stars label.
        /// </summary>
        public void UpdateMapLevelStates()
        {
            var map = GameMapScreen.GetMapStructure();

            mSortedLevels.Clear();
            foreach (KeyValuePair<int, MapLevelInfo> pair in map.Levels)
            {
                mSortedLevels.Add(pair.Value);
            }

            mTotalStars = 0;
            // Sorting by LevelId makes the previous level mean the next lower id, whatever order
            // the dictionary yields.
            mSortedLevels.Sort(new MapLevelInfoComparer<MapLevelInfo>());

            bool firstOpenFound = false;

            for (int i = 0; i < mSortedLevels.Count; i++)
            {
                MapLevelInfo curInfo = mSortedLevels[i];
                MapLevelInfo prevInfo = (i > 0) ? mSortedLevels[i - 1] : null;

                int curStars = (int) curInfo.LevelState;
                int prevStars = (prevInfo == null) ? 0 : (int) prevInfo.LevelState;

                LevelStateType levelType = LevelStateType.LOCK;

                // A level is open if it has the lowest id, has stars itself, follows a level with
                // stars, or the open-all flag is on. Example: levels 1, 2, 3 with 2, 0, 0 stars
                // give open, open, locked.
                if ( i == 0 || curStars > 0 || prevStars > 0 || mOpenAllLevelsOnUpdate)
                {
                    levelType = LevelStateType.OPEN;
                }

                // The first open level without stars in id order is shown as NEW instead, so in
                // the example above level 2 becomes NEW; only one level per pass gets this mark.
                if (!firstOpenFound && levelType == LevelStateType.OPEN && curStars == 0)
                {
                    levelType = LevelStateType.NEW;
                    firstOpenFound = true;
                }

                MapPanel.SetLevelStatus(curInfo.LevelId, curStars, levelType);
                mTotalStars += curStars;

                MysLocationInfo locInfo = GameMapScreen.GetMapStructure().GetLocationInfo(curInfo.LocationId);
                if (locInfo != null)
                {
                    // IsMovementAvaliable checks this count, so a location with no open level
                    // refuses the avatar.
                    if (levelType == LevelStateType.OPEN || levelType == LevelStateType.COMPLETE || levelType == LevelStateType.NEW)
                    {
                        locInfo.OpenLevelsCount++;
                    }
                }
            }

            // Finds the smallest StarsToUnlock that is still above the current total; a result of
            // zero means no location remains locked by stars.
            int nextLocationId = -1;
            int nextLocationStars = 0;
            foreach (KeyValuePair<int, MysLocationInfo> pair in map.Locations)
            {
                if (pair.Value.StarsToUnlock > mTotalStars)
                {
                    if (pair.Value.StarsToUnlock < nextLocationStars || nextLocationStars == 0)
                    {
                        nextLocationStars = pair.Value.StarsToUnlock;
                        nextLocationId = pair.Value.LocationId;
                    }
                }
            }

            // Example: 14 stars with the nearest locked location needing 20 shows "14/20"; with
            // none locked it shows "14".
            GameMapScreen.LevelStarsValueText.text = mTotalStars + ((nextLocationStars > 0) ? ("/" + nextLocationStars) : string.Empty);
        }

        /// <summary>
        /// Wires the panel and briefing callbacks; done in Start, so they have no handlers before
        /// then.
        /// </summary>
        private void SubscribeToDelegates()
        {
            MapPanel.IsMovementAvaliable = IsMovementAvaliable;
            MapPanel.OnAvatarMovementComplete = OnAvatarMovementComplete;
            MapPanel.OnEnterLevel = OnEnterLevel;
            if (Briffing != null)
            {
                Briffing.SetCondition = OnSetConditionHandler;
                Briffing.OnGetLevelDiaryText = GetLevelDiaryText;
            }
        }

        #region Tests
        /// <summary>
        /// Test counter for the location visual state, kept within 1 to 4.
        /// </summary>
        private int stateTest = 1;

        /// <summary>
        /// Steps the test state by incr only while the result stays within 1 to 4, then redraws
        /// locations 7 and 9 for that state; state 4 changes only location 9.
        /// </summary>
        public void TestChangeStates(int incr)
        {
            if ((stateTest < 4 && incr > 0) || (stateTest > 1 && incr < 0))
            {
                stateTest += incr;

                if (stateTest == 1)
                {
                    MapPanel.TestSetLocationState(7);
                    MapPanel.TestSetLocationState(9);
                    MapPanel.SetLocationState(7, MapLocationInfo.LocationState.STATE_01);
                    MapPanel.SetLocationState(9, MapLocationInfo.LocationState.STATE_01);
                }

                if (stateTest == 2)
                {
                    MapPanel.TestSetLocationState(7);
                    MapPanel.TestSetLocationState(9);
                    MapPanel.SetLocationState(7, MapLocationInfo.LocationState.STATE_02);
                    MapPanel.SetLocationState(9, MapLocationInfo.LocationState.STATE_02);
                }

                if (stateTest == 3)
                {
                    MapPanel.TestSetLocationState(7);
                    MapPanel.TestSetLocationState(9);
                    MapPanel.SetLocationState(7, MapLocationInfo.LocationState.STATE_03);
                    MapPanel.SetLocationState(9, MapLocationInfo.LocationState.STATE_03);
                }

                if (stateTest == 4)
                {
                    MapPanel.TestSetLocationState(9);
                    MapPanel.SetLocationState(9, MapLocationInfo.LocationState.STATE_04);
                }
            }
        }

        /// <summary>
        /// Only raises a level's stars. A known level whose stored value is not below starsCount
        /// returns before the profile, the state pass or analytics are touched. An unknown id skips
        /// the write but still reruns the state pass and logs the event.
        /// </summary>
        public void UpdateLevelProgress(int levelId, int starsCount)
        {            
            MapLevelInfo levelInfo = GameMapScreen.GetMapStructure().GetMapLevelInfo(levelId);
            if (levelInfo != null)
            {
                // For example, 2 stored stars and a starsCount of 1 leaves progress at 2.
                if ((int)levelInfo.LevelState >= starsCount)
                    return;


                levelInfo.LevelState = (MapLevelInfo.ProgressState)starsCount;
                GameMapScreen.GameController.CurrentProfile.SetLevelProgress(levelId, starsCount);
            }
            
            UpdateMapLevelStates();

            if (MysteryAnalytics.Instance != null)
            {
                MysteryAnalytics.Instance.FBLogAchievedLevelEvent(levelId.ToString());
            }
        }

        /// <summary>
        /// Forces every level open now and stores the flag so Start restores it on later runs.
        /// </summary>
        public void MarkAllLevelsAsOpenDEBUG()
        {
            mOpenAllLevelsOnUpdate = true;
            UpdateMapLevelStates();
            PlayerPrefs.SetInt("OpenAllLevels", 1);
        }

        /// <summary>
        /// Supplies the briefing with three goals: the main one and two secondary ones. Each slot
        /// defaults to DISABLED with value 0, which is also what a level without loadable data
        /// gets.
        /// </summary>
        protected WinConditionDesc[] OnSetConditionHandler(int levelId)
        {
            WinConditionDesc[] winConds = new WinConditionDesc[3];
            winConds[0] = new WinConditionDesc(MysteryGeneral.WinConditionType.DISABLED, 0);
            winConds[1] = new WinConditionDesc(MysteryGeneral.WinConditionType.DISABLED, 0);
            winConds[2] = new WinConditionDesc(MysteryGeneral.WinConditionType.DISABLED, 0);

            MysteryGeneral.LevelData levelData = GameMapScreen.GetLevelDataByLevelId(levelId);
            if (levelData == null)
            {
                return winConds;
            }

            winConds[0] = new WinConditionDesc((MysteryGeneral.WinConditionType)levelData.mainWinConditionType01, levelData.mainWinConditionValue01);
            winConds[1] = new WinConditionDesc((MysteryGeneral.WinConditionType)levelData.secondWinConditionType01, levelData.secondWinConditionValue01);
            winConds[2] = new WinConditionDesc((MysteryGeneral.WinConditionType)levelData.secondWinConditionType02, levelData.secondWinConditionValue02);

            return winConds;
        }

        /// <summary>
        /// Loads the level's data file to read its diary text; an unknown level gives an empty
        /// string.
        /// </summary>
        protected string GetLevelDiaryText(int levelId)
        {
            MysteryGeneral.LevelData levelData = GameMapScreen.GetLevelDataByLevelId(levelId);
            if (levelData == null)
            {
                return string.Empty;
            }
            return levelData.diaryText;
        }

        #endregion //Tests

        #endregion //Public Methods
    }
}
