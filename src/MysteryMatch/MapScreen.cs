/*
 * Runs the map screen. It lazily parses and caches the map layout, item types, item forces and
 * medallion decor data from JSON. On show it displays the player's currencies and sound settings.
 * Level launches go to the game controller before switching to the board screen. MapController is
 * initialised on each show and calls OnEnterMapLevel when the player enters a level;
 * mLoadLevelStarted then blocks a second launch, the inventory and the settings toggle until the
 * screen is hidden. Settings popup callbacks are wired in Awake, and the cheat methods push
 * progress through MapController or the profile.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using MetricaUtil;
using MysteryGeneral;

using ToolBox;
using GameGeneral;
using GameGeneral.Managers;
using GameGeneral.Data.JSON;
using static GameGeneral.MedDecorTypes;
using MysteryMatch.MedForces;

namespace MysteryMatch
{
    public class MapScreen : BasicGameScreen
    {
        #region Public Members

        public BoardScreen GameBoardScreen;
        public StartScreen GameStartScreen;
        public InventoryPanel InventoryWrapper;
        public MapController MapControllerRef;
        public GameObject MistyWayPanel;
        public MistMap MistMapRef;
        public GameObject MapInventoryButton;

        /// <summary>
        /// File path that TryToReloadEditorLevel loads; when empty that method does nothing.
        /// </summary>
        [HideInInspector]
        public string EditorLevelFileName;

        [Header("Dust Crystals")]
        public Text DustValueText;
        public Text CrystalsValueText;
        public Text LevelStarsValueText;

        [Header("Settings Popup")]
        public MainSettings SettingPopup;

        [Header("DebugControls")]
        public GameObject ShowMistyWayButton;
        /// <summary>
        /// When set, the next show walks the avatar one location past the saved one, and the flag
        /// then clears itself.
        /// </summary>
        public bool MoveToNextLocationOnShow = false;
        #endregion //Public Members

        #region Private Variables
        /// <summary>
        /// Set once a level load is launched and cleared on hide, so repeated taps start only one
        /// load.
        /// </summary>
        protected bool mLoadLevelStarted = false;
        protected MapStructure mMap;
        protected ItemTypesData mItemTypesData;
        protected ItemForcesData mItemForcesData;
        protected MedDecorsData mMedDecorsData;
        #endregion //Private Variables
        //--------------------------------------------------------------------------------------------
        public void Awake()
        {
            // Fills the caches early so later getters return already-parsed data; medallion decor
            // data is still parsed on its first request.
            GetMapStructure();
            GetItemTypesData();
            GetItemForcesData();

            SettingPopup.OnChangeSFXStateClick = OnSettingsPopupSFXChanged;
            SettingPopup.OnChangeMusicStateClick = OnSettingsPopupMusicChanged;
            SettingPopup.OnResetProfileButtonClick = OnSettingsResetProfile;
            SettingPopup.OnOpenLevelsButtonClick = OnOpenMapLevels;
        }

        protected void ShowSoundSettings()
        {
            // A popup toggle is flipped only where its state disagrees with the audio manager's
            // current state.
            if (SettingPopup.MusicMixerActive != AudioManager.Instance().MusicEnabled)
            {
                SettingPopup.ChangeMusicToggleSilent();
            }

            if (SettingPopup.SFXMixerActive != AudioManager.Instance().SfxEnabled)
            {
                SettingPopup.ChangeSoundToggleSilent();
            }
        }

        protected override void OnShow()
        {
            // InitMap does its work only on the first show; later shows only refresh the values
            // below.
            MapControllerRef.InitMap();
            DustValueText.text = GameController.CurrentProfile.ProfileData.dustValue.ToString();
            CrystalsValueText.text = GameController.CurrentProfile.ProfileData.crystalsValue.ToString();

            ShowSoundSettings();
            AudioManager.Instance().SetMusicTrack(MusicTrack.MUSIC_MAP);

            // The mist debug button is hidden unless the config enables debug controls.
            if (!GameController.GameConfigData.ShowDebugControls && ShowMistyWayButton != null)
            {
                ShowMistyWayButton.SetActive(false);
            }

            MapInventoryButton.SetActive(GameController.CurrentProfile.ProfileData.inventoryEnabled);

            // Runs after InitMap, so the panel already has the avatar placed.
            MoveToNextLocation();
            GameBoardScreen.TutorialPanel.OnStartMap();
        }

        protected void MoveToNextLocation()
        {
            if (!MoveToNextLocationOnShow)
                return;

            // Example: saved location 3 sends the avatar toward location 4. The flag is cleared so
            // this happens once.
            MapControllerRef.MapPanel.ChangeAvatarPosition(GameController.CurrentProfile.ProfileData.mapLocationId + 1);
            MoveToNextLocationOnShow = false;

            GameBoardScreen.AddFloatText(LocaleManager.Instance.Resolve("$NewLocationAvailable"), FloatMessageType.FLOAT_MESSAGE_WARNING, 2.5f, 0, 0, FloatChannelType.CHANNEL_GENERAL);
        }
        //--------------------------------------------------------------------------------------------
        protected override void OnHide()
        {
            mLoadLevelStarted = false;
        }

        public void OnEnterMapLevel(int levelId)
        {
            if (mLoadLevelStarted)
                return;

            MapLevelInfo levelInfo = null;

            // An id not on the map shows an error float and leaves the screen as it is.
            if (!GetMapStructure().Levels.TryGetValue(levelId, out levelInfo))
            {
                Debug.LogWarning("[MAP] Can't start level by levelId " + levelId);
                GameBoardScreen.AddFloatText("Level not found by id " + levelId, FloatMessageType.FLOAT_MESSAGE_ERROR, 1f, 0, 0, FloatChannelType.CHANNEL_GENERAL);
                return;
            }

            // Level files are named by the map entry's fileName under /Levels with a .json suffix.
            GameController.LoadLevelFromFile("/Levels/" + levelInfo.LevelName + ".json", false);
            GameBoardScreen.CurrentLevelId = levelId;
            GameBoardScreen.LaunchedFromEditor = false;
            // Map launches are regular levels, unlike LoadLevelByShortName, which marks the level
            // as a misty way level.
            GameBoardScreen.MistyWayLevel = false;

            SwitchTo(GameBoardScreen);
            mLoadLevelStarted = true;

            InventoryWrapper.Visible = false;
            SettingPopup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Reads a level's data file without starting the level; returns null when the id is
        /// unknown, and re-reads the file on each call.
        /// </summary>
        public MysteryGeneral.LevelData GetLevelDataByLevelId(int levelId)
        {
            MapLevelInfo levelInfo = null;

            if (!GetMapStructure().Levels.TryGetValue(levelId, out levelInfo))
            {
                return null;
            }

            return GameController.LoadLevelDataFromFile("/Levels/" + levelInfo.LevelName + ".json");
        }
        //--------------------------------------------------------------------------------------------        
        public void TryToReloadEditorLevel()
        {
            if (string.IsNullOrEmpty(EditorLevelFileName))
                return;

            GameController.LoadLevelFromFile(EditorLevelFileName, false);
            SwitchTo(GameBoardScreen);
        }

        public void OnInventoryButtonClick()
        {
            if (mLoadLevelStarted)
                return;

            InventoryWrapper.Visible = !InventoryWrapper.Visible;
            AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
        }

        public void OnMistPortalButtonClick()
        {
            // The mist portal uses the avatar's current location; a location without a mist entry
            // shows a warning and opens nothing.
            string mistyWayName = GetMapStructure().GetMistyWayByLocId(MapControllerRef.LocationId);
            if (string.IsNullOrEmpty(mistyWayName))
            {
                GameBoardScreen.AddFloatText("Туманный путь недоступен", FloatMessageType.FLOAT_MESSAGE_WARNING , 1f, 0, 0, FloatChannelType.CHANNEL_GENERAL);
                return;
            }

            MistyWayPanel.SetActive(true);
            MistMapRef.LoadMap(GameController.LoadMistyMapFromFile(mistyWayName));
        }

        public void OnCloseMistyWayClick()
        {
            MistyWayPanel.SetActive(false);
        }
        //--------------------------------------------------------------------------------------------        
        protected void LoadMapStructure()
        {
            mMap = MapJsonHelper.ParseMapStructureData(FileRoutines.LoadTextFromExistentSource("/map.json"));
        }

        /// <summary>
        /// Parses map.json on the first call and returns the same instance afterwards. Level and
        /// location objects are therefore shared, and the states written into them persist.
        /// </summary>
        public MapStructure GetMapStructure()
        {
            if (mMap == null)
                LoadMapStructure();

            return mMap;
        }

        public void LoadLevelByShortName(string levelName, int levelId)
        {
            GameController.LoadLevelFromFile("/Levels/" + levelName + ".json", false);
            GameBoardScreen.CurrentLevelId = levelId;
            GameBoardScreen.LaunchedFromEditor = false;
            GameBoardScreen.MistyWayLevel = true;

            SwitchTo(GameBoardScreen);
        }

        protected void LoadItemTypesData()
        {
            mItemTypesData = ItemTypesJsonHelper.ParseItemTypesData(FileRoutines.LoadTextFromExistentSource("/items.json"));
        }

        public ItemTypesData GetItemTypesData()
        {
            if (mItemTypesData == null)
                LoadItemTypesData();

            return mItemTypesData;
        }

        public ItemForcesData GetItemForcesData()
        {
            if (mItemForcesData == null)
            {
                mItemForcesData = ItemForcesJsonHelper.ParseItemForcesData(FileRoutines.LoadTextFromExistentSource("/forces.json"));
                Utils.MyLog.AddLog("ItemForces loaded: " + mItemForcesData.Forces.Count);
            }

            return mItemForcesData;
        }

        public MedDecorsData GetMedDecorsData()
        {
            if (mMedDecorsData == null)
            {
                // Decor data is parsed from the same forces.json file as the forces, by a separate
                // parser.
                mMedDecorsData = ItemForcesJsonHelper.ParseMedDecorsData(FileRoutines.LoadTextFromExistentSource("/forces.json"));
                Utils.MyLog.AddLog("MedDecors loaded: " + mMedDecorsData.Decors.Count);
            }

            return mMedDecorsData;
        }
        //--------------------------------------------------------------------
        #region Cheats

        public void OnCheatCompleteMapLevels(int stars)
        {
            if (!IsActive())
                return;

            // Saves the profile, then raises every level to the given stars through
            // UpdateLevelProgress, which never lowers progress.
            GameController.SavePlayerProfile();
            MapStructure map = GetMapStructure();
            foreach (KeyValuePair<int, MapLevelInfo> pair in map.Levels)
            {
                MapControllerRef.UpdateLevelProgress(pair.Value.LevelId, stars);
            }
        }

        public void OnOpenMapLevels()
        {
            if (!IsActive())
                return;

            MapControllerRef.MarkAllLevelsAsOpenDEBUG();
        }

        public void OnCheatAddDust()
        {            
            GameController.CurrentProfile.AddDust(10000);
        }

        public void OnCheatCompleteAllTutorials()
        {
            if (!IsActive())
                return;

            MapStructure map = GetMapStructure();
            foreach (KeyValuePair<int, MapLevelInfo> pair in map.Levels)
            {
                GameController.SetTutorialCompletionFlag(pair.Value.LevelId);                
            }

            GameController.CurrentProfile.ProfileData.inventoryEnabled = true;
            GameController.SavePlayerProfile();            
        }

        public void OnCheatChargeMedallion()
        {
            if (GameBoardScreen == null || !GameBoardScreen.IsActive())
                return;

            // Runs the medallion's combo processing with its current match value; the guard above
            // limits this to an active board screen.
            GameBoardScreen.Board.Medallion.ProcessComboColor(GameBoardScreen.Board.Medallion.CurMatchValue, true);
        }

        public void OnCheatReloadForcesData()
        {
            // Clearing the cache makes the next get re-read forces.json.
            mItemForcesData = null;
            GetItemForcesData();
        }
        #endregion

        public void OnSettingsButtonClick()
        {
            AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
            // The click sound plays even when a level load blocks the toggle.
            if (mLoadLevelStarted)
                return;

            SettingPopup.gameObject.SetActive(!SettingPopup.gameObject.activeSelf);
        }

        protected void OnSettingsPopupSFXChanged()
        {
            AudioManager.Instance().SetSFXMixerState(SettingPopup.SFXMixerActive);
        }

        protected void OnSettingsPopupMusicChanged()
        {
            AudioManager.Instance().SetMusicMixerState(SettingPopup.MusicMixerActive);
        }

        public void OnSettingsResetProfile()
        {
            // Resets the profile and then exits the app.
            GameController.OnResetProfileClick();
            GameController.OnExitAppClick();
        }        
    }
}
