/*
 * Runs app startup and the flow between screens. Awake sets the frame rate, tweening and the error
 * box. OnEnable hooks Unity's log so errors pop up in that box and can be written to a log file.
 * Start loads config.json, the locale and the player profile saved in PlayerPrefs, wires up the
 * board, the tutorial panel and the round menu, and then runs the start-screen coroutine. That
 * coroutine either opens a level named on the command line, or plays queued intro video behind the
 * shared TransitionImage before showing the start screen. Scene loads and video playback animate
 * the same TransitionImage.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using GameGeneral.Managers;
using Gui;
using LitJson;
using MysteryGeneral;
using ToolBox;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using Debug = UnityEngine.Debug;

namespace MysteryMatch
{
    public class GameScreensController : MonoBehaviour
    {
        public const string TITLE_SCREEN_NAME = "TitleScreen";
        public const string GAME_SCREEN_NAME = "Main";
        
        /// <summary>
        /// Added to a clip number to give that clip's tutorial id in the profile, so the first
        /// intro clip is stored as 10000 + 1 = 10001.
        /// </summary>
        public const int TUTORIAL_ID_VIDEOCLIP_OFFSET = 10000;
        /// <summary>
        /// Outer tutorial ids are stored as id + 20000 (for example, 3 becomes 20003), which keeps
        /// them apart from level tutorial ids in the same completion set.
        /// </summary>
        public const int TUTORIAL_ID_OUTER_OFFSET = 20000;      //For sum prog tips and other extra tutorials (ids are more than even level count)

        public BasicGameScreen startScreen;
        public ErrorMessageBox ErrorMsgBox;
        /// <summary>
        /// Replaced in Start by the object parsed from config.json; until then HandleAppLog reads
        /// whatever was assigned in the inspector.
        /// </summary>
        public GameConfig GameConfigData;
        public FloatingTextManager FloatTextManager;
        public GameObject DebugInfoPanel;

        /// <summary>
        /// Parsed on first use in UpdateChangeWindowSize and kept for later key presses.
        /// </summary>
        protected List<ScreenResolutionData> mScreenResList;     //Loaded from config.json

        public BoardScreen GameBoardScreen;
        public GameObject TransitionImage;
        public MapScreen MapScreenRef;

        [HideInInspector] public PlayerProfile CurrentProfile;

        protected string mOutputLogFullPath;
        protected string mAndroidOutputLogFullPath;     //Android files have access restriction, separate output.log is required

        [HideInInspector] public BasicGameScreen CurrentScreen;

        [Header("SceneLoading Controls")] public GameObject LoadingBarParent;
        public Image LoadingBarCoverImage;
        public Text LoadingMsgText;

        [Header("DebugControls")] public GameObject DebugPanelButton;
        public GameObject FpsCounterObj;

        public Text LevelStatsDbgText;
        public DebugCheatPanel CheatPanelRef;
        
        /// <summary>
        /// SetCanvasMatchMode gives each canvas's CanvasScaler the same width-or-height match,
        /// chosen from the camera aspect.
        /// </summary>
        [Header("MatchModeCanvases")] public Canvas[] ControlCanvases;          //For simplification, we'll control PCMatch and AndroidMatch modes using several canvases

        [Header("VideoClips")] public UnityEngine.Video.VideoPlayer AnimationVideoPlayer;
        public UnityEngine.Video.VideoClip[] VideoClips;
        protected VideoClipLauncher mClipLauncher;                              //Plays clips in the queue
        public VideoSkipper VideoSkipperRef;

        [Header("Map Menu")] public RoundMenu RoundMenuRef;

        /// <summary>
        /// Set once SwitchToMainGameScene starts a load, so further calls return without starting a
        /// second load.
        /// </summary>
        protected bool mSceneLoadedStarted;
        /// <summary>
        /// True from the moment PlayVideoClipsRoutine starts playback until the launcher's end
        /// event; Update shows the skipper only while it is set.
        /// </summary>
        protected bool mVideoPlaybackActive;

        /// <summary>
        /// Starts true, but Awake toggles it once, so the debug panel begins hidden at scale zero.
        /// </summary>
        protected bool mDebugInfoVisible = true;

        public bool IsActive
        {
            get { return gameObject.activeSelf; }
        }

        // Use this for initialization
        public void Awake()
        {
            mOutputLogFullPath = Application.dataPath + "\\output.log";
            mAndroidOutputLogFullPath = Application.persistentDataPath + "/output.log";

            DOTween.Init();

            Application.runInBackground = false;
            // With vSyncCount at 0, Unity uses targetFrameRate instead of syncing to the display,
            // so this caps rendering at 30 frames per second.
            Application.targetFrameRate = 30;
            QualitySettings.vSyncCount = 0;

            // The box object is activated but hidden through Visible, so HandleAppLog can show it
            // later.
            ErrorMsgBox.gameObject.SetActive(true);
            ErrorMsgBox.Visible = false;

            DebugInfoPanel.SetActive(true);

            OnDebugButtonClick();
        }

        private void OnEnable()
        {
            // Paired with the unsubscribe in OnDisable, so a disabled controller gets no log
            // callbacks and re-enabling does not add the handler twice.
            Application.logMessageReceived += HandleAppLog;
        }

        private void OnDisable()
        {
            Application.logMessageReceived -= HandleAppLog;
        }

        /// <summary>
        /// Receives each Unity log message while enabled. Errors and exceptions open the message
        /// box with their stack trace. When AndroidFileLogEnabled is set in the config, each
        /// message is appended to the log file with a timestamp, and for errors, exceptions and
        /// warnings the stack trace follows.
        /// </summary>
        private void HandleAppLog(string logString, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                ErrorMsgBox.ShowMessageBox(logString + "\n" + stackTrace);
            }

            var enableFileLog = false;
            var isAndroid = false;

            if (GameConfigData.AndroidFileLogEnabled)
            {
                enableFileLog = true;
            }
            
            isAndroid = true;

            if (enableFileLog)
            {
                File.AppendAllText(isAndroid ? mAndroidOutputLogFullPath : mOutputLogFullPath, System.DateTime.Now.ToString() + " " + logString + "\n");

                if (type == LogType.Error || type == LogType.Exception || type == LogType.Warning)
                {
                    File.AppendAllText(isAndroid ? mAndroidOutputLogFullPath : mOutputLogFullPath, stackTrace);
                }
            }
        }

        // Use this for initialization
        private void Start()
        {
            Application.runInBackground = true;

            // Every BasicGameScreen below this object gets a back reference to the controller and
            // starts with its content hidden; the start-screen routine later shows only the screen
            // it is given.
            var childScreens = GetComponentsInChildren<BasicGameScreen>();

            foreach (var screen in childScreens)
            {
                screen.SetGC(this);
                screen.content.SetActive(false);
            }

            // Must run before the lines below, because they all read the freshly parsed config.
            LoadGameCfg();

            MyLog.AndroidLogEnabled = GameConfigData.AndroidFileLogEnabled;

            if (LocaleManager.Instance != null)
            {
                var chosenLang = MuiLanguage.ML_ENGLISH;

                // Compared in lower case: only "ru" selects Russian, while "en" and any other
                // value give English.
                var langLower = GameConfigData.Lang.ToLower();

                if (langLower == "ru")
                {
                    chosenLang = MuiLanguage.ML_RUSSIAN;
                }
                else if (langLower == "en")
                {
                    chosenLang = MuiLanguage.ML_ENGLISH;
                }
                else
                {
                    chosenLang = MuiLanguage.ML_ENGLISH;
                }

                LocaleManager.Instance.SetLocale(chosenLang);
            }

            // On a first run there is no saved key, so LoadFromString receives null.
            var profileProps = PlayerPrefs.HasKey("PlayerProfile")
                ? PlayerPrefs.GetString("PlayerProfile")
                : null;

            CurrentProfile = new PlayerProfile();
            CurrentProfile.LoadFromString(profileProps);

            if (MapScreenRef != null)
            {
                CurrentProfile.DetectMaxSavedLocation(MapScreenRef.GetMapStructure());
            }

            MyLog.AddLog("Player profile loaded: " + CurrentProfile.ProfileData.dustValue);

            if (GameBoardScreen != null)
            {
                // Shows the inventory and hides it again at once, so its show path runs once at
                // startup, before the booster slots are refreshed.
                GameBoardScreen.InventoryWrapper.Visible = true;
                GameBoardScreen.InventoryWrapper.Visible = false;

                GameBoardScreen.RefreshBoosterSlots();

                // From here on, dust changes in the profile also update the board screen.
                CurrentProfile.OnDustValueChanged += GameBoardScreen.OnDustValueChanged;
            }

            SetCanvasMatchMode();

            // StartCoroutine runs the routine up to its first yield straight away, so a level
            // named on the command line is loaded before the debug and tutorial setup below.
            StartCoroutine(ShowStartScreenRoutine(startScreen));

            if (!GameConfigData.ShowDebugControls)
            {
                if (DebugPanelButton != null)
                {
                    DebugPanelButton.SetActive(false);
                }

                if (FpsCounterObj != null)
                {
                    FpsCounterObj.SetActive(false);
                }
            }

            CheatPanelRef.SetControlsVisibility(GameConfigData.ShowDebugControls);

            if (GameBoardScreen != null)
            {
                GameBoardScreen.TutorialPanel.OnChangeLastCompleteLevel(CurrentProfile.MaxSavedLevelId);
                GameBoardScreen.TutorialPanel.OnChangeLastCompleteBlock(CurrentProfile.MaxSavedCompletedLocId);

                GameBoardScreen.TutorialPanel.OffOnTutorial(GameConfigData.TutorialEnabled);

                // The tutorial panel calls back into this controller to record and query
                // completion, which maps tutorial ids onto the profile's completion set.
                GameBoardScreen.TutorialPanel.OnLevelTutorialCompleted = OnLevelTutorialCompleted;
                GameBoardScreen.TutorialPanel.OnOuterTutorialCompleted = OnOuterTutorialCompleted;
                GameBoardScreen.TutorialPanel.IsTutorialCompleted = IsTutorialCompleted;
            }

            if (RoundMenuRef != null)
            {
                // Config durations are in milliseconds, so a value of 250 becomes 0.25 seconds.
                RoundMenuRef.ElementDuration = GameConfigData.RoundMenuElementDurationMillis / 1000.0f;
                RoundMenuRef.BackDuration = GameConfigData.RoundMenuBackDurationMillis / 1000.0f;
            }
        }

        /// <summary>
        /// The threshold is 320/180 ≈ 1.778, less 0.01. A 16:9 screen (1.778) or a 2:1 screen
        /// matches height (1). A 4:3 screen (1.333) matches width (0). Canvases without a
        /// CanvasScaler are skipped.
        /// </summary>
        protected void SetCanvasMatchMode()
        {
            var widthFullscreenBorder = 320.0f / 180.0f;

            var aspectRatio = Camera.main.aspect;

            for (var i = 0; i < ControlCanvases.Length; i++)
            {
                var scaler = ControlCanvases[i].GetComponent<CanvasScaler>();

                if (scaler == null)
                {
                    continue;
                }

                if (aspectRatio > widthFullscreenBorder - 0.01)
                {
                    scaler.matchWidthOrHeight = 1;
                }
                else
                {
                    scaler.matchWidthOrHeight = 0;
                }
            }
        }

        /// <summary>
        /// Skips everything when a command-line level was opened. Otherwise it plays the first
        /// intro clip once per profile in the main scene, plays any queued clips, shows the given
        /// screen, and then grows the transition image from 3.5 to 150 over 1.5 seconds before
        /// hiding it.
        /// </summary>
        protected IEnumerator ShowStartScreenRoutine(BasicGameScreen startScreenRef)
        {
            // A level file named on the command line opens that level instead of the start screen.
            var externalLevelFound = TryToStartLevel();

            if (externalLevelFound)
            {
                yield break;
            }

            TransitionImage.SetActive(true);
            TransitionImage.transform.localScale =
            new Vector3(3.5f, 3.5f, 3.5f);

            // Holds the transition image for half a second before the video check.
            yield return new WaitForSeconds(0.5f);

            var videoClipId = TUTORIAL_ID_VIDEOCLIP_OFFSET + 1;
            string firstVideoClipName = "b01";
            // Runs only in the main scene and only once per profile: the completion flag and the
            // immediate save stop the intro clip being queued on later launches.
            if (IsMainGameScene && !CurrentProfile.IsTutorialCompleted(videoClipId))
            {
                GetVideoLauncher().AddClipToQueue(firstVideoClipName);

                SetTutorialCompletionFlag(videoClipId);

                if (GameBoardScreen != null)
                {
                    GameBoardScreen.TutorialPanel.OnChangeLastPlayedMovie(firstVideoClipName);
                }

                SavePlayerProfile();
            }

            if (IsMainGameScene)
            {
                // Waits until every queued clip has played, or returns at once when the queue is
                // empty, before the start screen appears.
                yield return StartCoroutine(PlayVideoClipsRoutine());
            }

            if (!externalLevelFound)
            {
                startScreenRef.Show();
            }

            var scaleTween = TransitionImage.transform.DOScale(150.0f, 1.5f);
            yield return scaleTween.WaitForCompletion();

            TransitionImage.SetActive(false);
        }

        // Update is called once per frame
        private void Update()
        {
            // Ctrl+T toggles the debug info panel, and Ctrl+M calls the map screen's medallion
            // cheat when a map screen is wired.
            var ctrlIsDown = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);

            if (Input.GetKeyDown(KeyCode.T) && ctrlIsDown)
            {
                OnDebugButtonClick();
            }

            if (Input.GetKeyDown(KeyCode.M) && ctrlIsDown && MapScreenRef != null)
            {
                MapScreenRef.OnCheatChargeMedallion();
            }

            // A press during video playback restarts the skipper's progress and places it at the
            // cursor; releasing the button hides it again.
            if (Input.GetMouseButtonDown(0) && mClipLauncher != null && mVideoPlaybackActive)
            {
                VideoSkipperRef.ResetLoading();
                VideoSkipperRef.gameObject.SetActive(true);

                var mousePos = Input.mousePosition;
                VideoSkipperRef.transform.position = new Vector3(mousePos.x, mousePos.y, 0.0f);
            }

            if (Input.GetMouseButtonUp(0) && mClipLauncher != null)
            {
                DisableVideoSkipperIfActive();
            }
        }

        protected void DisableVideoSkipperIfActive()
        {
            if (VideoSkipperRef.gameObject.activeSelf)
            {
                VideoSkipperRef.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// You can fix screen resolution by pressing '1', '2', '3', .. etc. keys
        /// </summary>
        protected void UpdateChangeWindowSize()
        {
            if (mScreenResList == null)
            {
                // The resolution list comes from the config's ScreenResolutions value.
                mScreenResList = MyJsonHelper.ParseScreenResolutionData(
                    GameConfigData.ScreenResolutions);
                MyLog.AddLog("Screen resolutions list: " + mScreenResList.Count + " items");
            }

            if (mScreenResList.Count < 1) return; //No screen size settings found

            var foundKeyCode = -1;

            for (var i = (int) KeyCode.Alpha1; i <= (int) KeyCode.Alpha9; i++)
            {
                if (Input.GetKeyDown((KeyCode) i))
                {
                    foundKeyCode = i;

                    break;
                }
            }

            if (foundKeyCode < 0)
            {
                return;
            }

            // Alpha1 to Alpha9 are consecutive key codes, so '1' gives index 0 and '9' gives index
            // 8; pressing '4' with only three resolutions configured does nothing.
            var tgtSizeIndex = foundKeyCode - (int) KeyCode.Alpha1;

            if (tgtSizeIndex < 0 || tgtSizeIndex >= mScreenResList.Count)
            {
                return;
            }

            var screenResProps = mScreenResList[tgtSizeIndex];

            SetScreenSize(screenResProps.Width, screenResProps.Height);
            FloatTextManager.AddTextMessage(FloatChannelType.CHANNEL_GENERAL,
                screenResProps.Width + "x" + screenResProps.Height,
                FloatMessageType.FLOAT_MESSAGE_GOOD, 1.5f, 0.0f, 0.0f);
        }

        protected void SetScreenSize(int width, int height)
        {
            // Switches to windowed mode with 60 as the refresh rate, and keeps the chosen size in
            // PlayerPrefs under ScreenWidth and ScreenHeight.
            Screen.SetResolution(width, height, false, 60);

            PlayerPrefs.SetInt("ScreenWidth", width);
            PlayerPrefs.SetInt("ScreenHeight", height);
        }

        public void OnDebugButtonClick()
        {
            mDebugInfoVisible = !mDebugInfoVisible;

            DebugInfoPanel.transform.localScale = mDebugInfoVisible ? Vector3.one : Vector3.zero;
        }

        public void SavePlayerProfile()
        {
            // After OnResetProfileClick clears the profile, this does nothing, so the deleted
            // PlayerPrefs key is not written back.
            if (CurrentProfile == null)
            {
                return;
            }

            PlayerPrefs.SetString("PlayerProfile", CurrentProfile.ToJsonString());
            MyLog.AddLog("=== PlayerProfile saved");
        }

        private void OnApplicationQuit()
        {
            // The bag's slots go into the profile too, as when the bag closes; that saves it.
            if (GameBoardScreen != null && CurrentProfile != null)
            {
                GameBoardScreen.RefreshBoosterSlots();
                return;
            }
            SavePlayerProfile();
        }

        /// <summary>
        /// Removes the saved profile and the OpenAllLevels key, then drops the in-memory profile;
        /// the tutorial callbacks and SavePlayerProfile check for this null.
        /// </summary>
        public void OnResetProfileClick()
        {
            const string openAllLevelsKey = "OpenAllLevels";

            if (PlayerPrefs.HasKey(openAllLevelsKey))
            {
                PlayerPrefs.DeleteKey(openAllLevelsKey);
            }

            PlayerPrefs.DeleteKey("PlayerProfile");

            CurrentProfile = null;
        }

        public void OnExitAppClick()
        {
            Application.Quit();
        }

        /// <summary>
        /// Reads config.json through FileRoutines, replaces GameConfigData, and pushes the values
        /// that other classes keep statically: the hint fade colours on BoardTile and the maximum
        /// music volume on AudioManager.
        /// </summary>
        protected void LoadGameCfg()
        {
            var text = FileRoutines.LoadTextFromExistentSource(
                "/config.json");

            GameConfigData = MyJsonHelper.ConvertToConfigJson(text);

            BoardTile.InitHintFadeColors(GameConfigData.HintModeInvisColorValue);

            AudioManager.Instance().MUSIC_MAX_VOLUME =
                CommonUtils.ParseFloatSafe(GameConfigData.MusicMaxVolume, 0.0f);
        }

        /// <summary>
        /// Works like TryToStartLevel, except it always opens /Levels/001.json instead of reading
        /// the command line.
        /// </summary>
        protected bool TryToStartLevel_DEBUG()
        {
            if (!IsMainGameScene)
            {
                SwitchToMainGameScene();

                return true;
            }

            var levelTextToLoad = "/Levels/001.json";
            LoadLevelFromFile(levelTextToLoad);

            var foundLevelId =
                MapScreenRef.GetMapStructure().TryToFindLevelIdByLevelName(
                    CommonUtils.GetShortLevelNameFromFullPath(levelTextToLoad));
            GameBoardScreen.CurrentLevelId = foundLevelId;
            GameBoardScreen.LaunchedFromEditor = true;

            return true;
        }

        /// <summary>
        /// Returns true when a level file was given, so the caller skips the start screen. Outside
        /// the main scene, it only starts the scene load; the level itself is not loaded in that
        /// call.
        /// </summary>
        protected bool TryToStartLevel()
        {
            var commandLineArgs = System.Environment.GetCommandLineArgs();
            foreach (var arg in commandLineArgs)
            {
                MyLog.AddLog("COMMAND LINE ARG: " + arg);
            }

            // The first command-line argument is the program path, so fewer than two arguments
            // means no level file was given.
            if (commandLineArgs.Length < 2)
            {
                return false;
            }

            if (!IsMainGameScene)
            {
                SwitchToMainGameScene();

                return true;
            }

            // The second argument is taken as the level file path; any later arguments are
            // ignored.
            var levelTextToLoad = commandLineArgs[1];
            LoadLevelFromFile(levelTextToLoad);

            // Looks up the map's level id for the file's short name, so the board knows which
            // level it is playing, and marks the session as launched from the editor.
            var foundLevelId =
                MapScreenRef.GetMapStructure().TryToFindLevelIdByLevelName(
                    CommonUtils.GetShortLevelNameFromFullPath(levelTextToLoad));
            GameBoardScreen.CurrentLevelId = foundLevelId;
            GameBoardScreen.LaunchedFromEditor = true;

            return true;
        }

        /// <summary>
        /// Each call reads the file again and parses it into a new LevelData.
        /// </summary>
        public LevelData LoadLevelDataFromFile(string fileNameToLoad)
        {
            var levelText = FileRoutines.LoadTextFromExistentSource(
                fileNameToLoad);

            return MyJsonHelper.ParseLevelData(levelText);
        }

        public void LoadLevelFromFile(string fileNameToLoad, bool switchToBoardScreen = true)
        {
            var levelData = LoadLevelDataFromFile(fileNameToLoad);

            MapScreenRef.EditorLevelFileName = fileNameToLoad;

            MyLog.AddLog("Loaded LEVEL: " + levelData.levelName + " " + levelData.width + "x" + levelData.height);

            // The board gets its size and turn limit from the level data before the full data is
            // handed over.
            GameBoardScreen.SetLevelParams(new LevelSettings(
                levelData.width, levelData.height, levelData.turnsLimit));

            GameBoardScreen.SetLevelData(levelData);

            GameBoardScreen.ShowReloadButton = true;

            if (switchToBoardScreen)
            {
                // Always switches from startScreen, whichever screen is current.
                startScreen.SwitchTo(GameBoardScreen);
            }
        }

        public MistyWayData LoadMistyMapFromFile(string mistyFileName)
        {
            // A name of "forest" is read from "/Mists/forest.json".
            var filePath = "/Mists/" + mistyFileName + ".json";
            var mistyText = FileRoutines.LoadTextFromExistentSource(filePath);

            return MyJsonHelper.ParseMistFromJSon(mistyText);
        }

        public bool IsMainGameScene
        {
            get { return SceneManager.GetActiveScene().name == GAME_SCREEN_NAME; }
        }

        /// <summary>
        /// Returns without loading when a load has already started or the main scene is already
        /// active.
        /// </summary>
        public void SwitchToMainGameScene()
        {
            if (mSceneLoadedStarted)
            {
                return;
            }

            if (IsMainGameScene)
            {
                return;
            }

            mSceneLoadedStarted = true;
            StartCoroutine(LoadSceneRoutine(GAME_SCREEN_NAME));
        }

        protected IEnumerator LoadSceneRoutine(string sceneName)
        {
            TransitionImage.SetActive(true);

            // The current screen is hidden only after the transition image has grown to 3.5, so
            // the swap happens behind it.
            var scaleTween = TransitionImage.transform.DOScale(3.5f, 0.6f);
            yield return scaleTween.WaitForCompletion();

            if (CurrentScreen != null)
            {
                CurrentScreen.Hide();
            }

            var asyncLoad = SceneManager.LoadSceneAsync(sceneName);

            if (LoadingBarParent != null)
            {
                LoadingBarParent.SetActive(true);
            }

            string[] loadingMsgs = 
            {
                "$LoadingPhrase01", "$LoadingPhrase02", "$LoadingPhrase03",
            };

            // Random.Range with integers excludes the upper bound, so one of the three phrases is
            // picked, at index 0, 1 or 2.
            var chosenMsg = LocaleManager.Instance.Resolve(
                loadingMsgs[Random.Range(0, loadingMsgs.Length)]) + "... ";

            while (!asyncLoad.isDone)
            {
                // Unity reports async load progress up to 0.9 before the scene activates, so
                // dividing by 0.9 fills the bar; a raw 0.45 shows as "50%".
                var progress = Mathf.Clamp01(asyncLoad.progress / 0.9f);

                if (LoadingMsgText != null)
                {
                    LoadingMsgText.text = chosenMsg + (int)(progress * 100) + "%" ;
                }

                if (LoadingBarCoverImage != null)
                {
                    LoadingBarCoverImage.fillAmount = progress;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Creates the launcher on first use, using the playback speed from the config, and hooks
        /// its end event. Later calls return the same instance, so the handler is subscribed only
        /// once.
        /// </summary>
        public VideoClipLauncher GetVideoLauncher()
        {
            if (mClipLauncher == null)
            {
                mClipLauncher = new VideoClipLauncher(
                    CommonUtils.ParseFloatSafe(GameConfigData.VideoPlaybackSpeed, 0.0f),
                    AnimationVideoPlayer, VideoClips, 
                    AudioManager.Instance().VideoClipSource);

                mClipLauncher.OnPlayerEnd += OnVideoPlayerEnd;

                VideoSkipperRef.ClipLauncherRef = mClipLauncher;
            }

            return mClipLauncher;
        }

        /// <summary>
        /// Clearing the flag ends the wait loop in PlayVideoClipsRoutine and hides the skipper.
        /// </summary>
        protected void OnVideoPlayerEnd()
        {
            mVideoPlaybackActive = false;
            DisableVideoSkipperIfActive();
        }

        /// <summary>
        /// Launches coroutine, which will pull clips from the queue
        /// and play them one-by-one. After the queue is cleared
        /// coroutine will be stopped.
        /// </summary>
        public IEnumerator PlayVideoClipsRoutine()
        {
            // With nothing queued, the routine ends before any transition tween runs.
            if (GetVideoLauncher().IsQueueEmpty)
            {
                yield break;
            }

            TransitionImage.SetActive(true);

            var scaleTween = TransitionImage.transform.DOScale(150.0f, 0.4f);
            yield return scaleTween.WaitForCompletion();

            // Set only after the cover tween finishes, so clicks during the tween do not bring up
            // the skipper.
            mVideoPlaybackActive = true;

            GetVideoLauncher().PlayClipsFromQueue();
            // Polls every frame until OnVideoPlayerEnd clears the flag.
            while (mVideoPlaybackActive)
            {
                yield return null;
            }

            scaleTween = TransitionImage.transform.DOScale(3.5f, 0.4f);
            yield return scaleTween.WaitForCompletion();

            TransitionImage.SetActive(false);
        }
        
        /// <summary>
        /// The tutorial panel calls this when a level tutorial finishes. It can enable the
        /// inventory in the profile and, when the config allows saving, stores the level id as
        /// completed, writes the profile and sends the analytics events.
        /// </summary>
        protected void OnLevelTutorialCompleted(int levelId)
        {
            if (CurrentProfile == null)
            {
                return;
            }

            // Inventory access is granted in memory even when completion is not saved; it reaches
            // PlayerPrefs only on a later save.
            if (GameBoardScreen.IsInventoryAvailableOnLevel())
            {
                CurrentProfile.ProfileData.inventoryEnabled = true;
            }

            // With saving turned off, nothing more happens here: no flag, no profile write and no
            // analytics.
            if (!GameConfigData.SaveTutorialCompletion)
            {
                return;
            }
            
            if (GameConfigData.SaveTutorialCompletion)
            {
                SetTutorialCompletionFlag(levelId);
            }

            SavePlayerProfile();

            if (MysteryAnalytics.Instance != null)
            {
                MysteryAnalytics.Instance.FBLogCompletedTutorialEvent(levelId.ToString(), true);
            }

            if (MysteryAnalytics.Instance != null)
            {
                MysteryAnalytics.Instance.DTDTutorialFinishEvent(levelId);
            }
        }
        
        /// <summary>
        /// Stores the id with the outer offset; for example, tutorial 3 is saved as 20003. The
        /// profile is written even when the config turns saving off.
        /// </summary>
        protected void OnOuterTutorialCompleted(int tutorialId)
        {
            if (CurrentProfile == null)
            {
                return;
            }

            if (GameConfigData.SaveTutorialCompletion)
            {
                SetTutorialCompletionFlag(tutorialId + TUTORIAL_ID_OUTER_OFFSET);
            }

            SavePlayerProfile();

            if (MysteryAnalytics.Instance != null)
            {
                // Analytics receive the raw tutorial id, without the offset.
                MysteryAnalytics.Instance.FBLogCompletedTutorialEvent(tutorialId.ToString(), true);
            }

            if (MysteryAnalytics.Instance != null)
            {
                MysteryAnalytics.Instance.DTDTutorialFinishEvent(tutorialId);
            }
        }

        protected bool IsTutorialCompleted(int tutId)
        {
            // Without a profile, every tutorial counts as not done.
            if (CurrentProfile == null)
            {
                return false;
            }

            // Level tutorials are saved under their level id, the others under id + offset.
            bool isLevelTutorial = GameBoardScreen.TutorialPanel.CurrentTutorialType == TutorialType.TUTORIAL_IN_GAME;
            return CurrentProfile.IsTutorialCompleted(isLevelTutorial ? tutId : tutId + TUTORIAL_ID_OUTER_OFFSET);
        }
        
        public void SetLevelStatsDbgText(string s)
        {
            LevelStatsDbgText.text = s;
        }

        /// <summary>
        /// Needs CurrentProfile and GameBoardScreen to be set; callers check the profile before
        /// calling.
        /// </summary>
        public void SetTutorialCompletionFlag(int levelId)
        {
            GameBoardScreen.AddOptionalVisualLogMsg("Tutorial completion saved for " + levelId);

            CurrentProfile.SetTutorialCompletion(levelId);
        }
    }
}
