/*
 * Builds the game's two scenes in code. Register gives SceneManager one builder for each scene
 * name taken from GameScreensController. Each builder starts with BuildCommon, which creates the
 * shared resources, camera, managers, canvas and GameScreensController with the UI every screen
 * uses, and returns them in a SceneContext. Main passes that context to the map, board and
 * tutorial builders, running every Build step before any Wire step so that wiring can reach
 * objects made by any builder. Both scenes end in Finish, which runs AutoFillTree over every root
 * object once the whole tree exists.
 */
using System.Collections.Generic;
using System.IO;
using GameGeneral.Managers;
using GameStaticData;
using Gui;
using MysteryGeneral;
using MysteryMatch;
using ToolBox;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Utils;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The two scenes the game names, built in code: "TitleScreen" with the start screen, and
    /// "Main" with the map, the board, the bag and the tutorial. Both hold the game controller
    /// with the objects every screen shares.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Seconds each blank video clip lasts.
        /// </summary>
        public const double ClipLength = 10.0;

        /// <summary>
        /// Must run before either name is loaded. The names are the controller's own constants, so
        /// its scene loads find these builders.
        /// </summary>
        public static void Register()
        {
            SceneManager.RegisterScene(GameScreensController.TITLE_SCREEN_NAME, BuildTitle);
            SceneManager.RegisterScene(GameScreensController.GAME_SCREEN_NAME, BuildMain);
        }

        private static void BuildTitle()
        {
            SceneContext ctx = BuildCommon();
            var start = UI("StartScreen", ctx.Controller.transform).AddComponent<StartScreen>();
            start.content = UI("StartContent", start.transform);
            start.BuildInfoText = Label("BuildInfoText", start.content.transform);
            start.TitleGirlPanel = UI("TitleGirlPanel", start.content.transform);
            var button = UI("StartButton", start.content.transform).AddComponent<StartCustomButton>();
            button.gameObject.AddComponent<BoxCollider2D>();
            button.IdleState = UI("Idle", button.transform);
            button.ClickedState = UI("Clicked", button.transform);
            // Only the idle state shows until the button is clicked.
            button.ClickedState.SetActive(false);
            start.StartButton = button;
            ctx.Controller.startScreen = start;
            Finish(ctx);
        }

        private static void BuildMain()
        {
            SceneContext ctx = BuildCommon();
            MapSceneBuilder.Build(ctx);
            BoardSceneBuilder.Build(ctx);
            TutorialSceneBuilder.Build(ctx);
            // Wiring starts only after all three builders ran. The map, board and round menu read
            // from ctx below are also filled in by them.
            MapSceneBuilder.Wire(ctx);
            BoardSceneBuilder.Wire(ctx);
            TutorialSceneBuilder.Wire(ctx);

            GameScreensController gsc = ctx.Controller;
            // In Main the map screen is also the controller's start screen.
            gsc.startScreen = ctx.Map;
            gsc.MapScreenRef = ctx.Map;
            gsc.GameBoardScreen = ctx.Board;
            gsc.RoundMenuRef = ctx.RoundMenu;
            Finish(ctx);
        }

        private static void Finish(SceneContext ctx)
        {
            // Runs last, so AutoFillTree sees every object the builders created.
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
                AutoFillTree(root);
        }

        /// <summary>
        /// Camera, managers, canvas and the game controller with what both scenes share.
        /// </summary>
        private static SceneContext BuildCommon()
        {
            var ctx = new SceneContext();
            // The same holder goes to both ResourceManager and LocaleManager below.
            ctx.Resources = GameResources.Create();
            ctx.Prefabs = Holder("Prefabs").transform;

            var cameraGo = Go("Main Camera");
            // The tag lets Camera.main find this camera.
            cameraGo.tag = "MainCamera";
            ctx.Camera = cameraGo.AddComponent<Camera>();
            ctx.Camera.aspect = 16f / 9f;
            ctx.Camera.orthographicSize = 5f;
            cameraGo.transform.position = new Vector3(0, 0, -10);

            var managers = Go("Managers");
            managers.AddComponent<ResourceManager>().ResourceHolder = ctx.Resources;
            managers.AddComponent<LocaleManager>().ResourceHolder = ctx.Resources;
            // The first AudioManager's Awake claims the static instance, so
            // AudioManager.Instance() returns this one instead of creating its own object.
            managers.AddComponent<AudioManager>();
            managers.AddComponent<MysteryAnalytics>();

            var canvasGo = UI("UICanvas");
            var canvas = canvasGo.AddComponent<Canvas>();
            canvasGo.AddComponent<CanvasScaler>();
            // The canvas is 1280 by 720, the same 16:9 ratio as the camera aspect.
            canvasGo.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
            ctx.Canvas = canvasGo.transform;

            var gsc = UI("GameScreensController", ctx.Canvas).AddComponent<GameScreensController>();
            ctx.Controller = gsc;
            // A config object until Start reads config.json, so that logs before then are handled.
            gsc.GameConfigData = new GameConfig();
            gsc.ControlCanvases = new[] { canvas };

            var floatingParent = UI("FloatingTexts", ctx.Canvas);
            // The floating-text prefab is kept under the Prefabs holder, apart from the canvas
            // parent the texts appear under. FloatingTextManager is given both.
            var floatingPrefab = Prefab("FloatingText", ctx.Prefabs, typeof(RectTransform));
            var message = floatingPrefab.AddComponent<FloatingTextMessage>();
            message.TextObject = floatingPrefab.AddComponent<Text>();
            message.OutlineObject = floatingPrefab.AddComponent<Outline>();
            var floatManager = managers.AddComponent<FloatingTextManager>();
            floatManager.FloatingTextParent = floatingParent;
            floatManager.FloatingTextPrefab = floatingPrefab;
            gsc.FloatTextManager = floatManager;

            var errorBox = UI("ErrorMessageBox", ctx.Canvas).AddComponent<ErrorMessageBox>();
            errorBox.Panel = UI("ErrorPanel", errorBox.transform);
            errorBox.MessageText = Label("ErrorText", errorBox.Panel.transform);
            // The OK button's persistent listener calls SetActive(false) on the panel, which hides
            // the message box.
            Btn("ErrorOkButton", errorBox.Panel.transform).onClick.AddPersistentListener(errorBox.Panel, "SetActive", false);
            gsc.ErrorMsgBox = errorBox;

            gsc.TransitionImage = UI("TransitionImage", ctx.Canvas);
            gsc.TransitionImage.AddComponent<Image>();
            gsc.LoadingBarParent = UI("LoadingBar", ctx.Canvas);
            // The loading bar starts hidden.
            gsc.LoadingBarParent.SetActive(false);
            gsc.LoadingBarCoverImage = UI("LoadingBarCover", gsc.LoadingBarParent.transform).AddComponent<Image>();
            gsc.LoadingMsgText = Label("LoadingText", gsc.LoadingBarParent.transform);

            gsc.DebugInfoPanel = UI("DebugInfoPanel", ctx.Canvas);
            gsc.LevelStatsDbgText = Label("LevelStatsText", gsc.DebugInfoPanel.transform);
            gsc.DebugPanelButton = Btn("DebugPanelButton", ctx.Canvas, gsc, "OnDebugButtonClick").gameObject;
            gsc.FpsCounterObj = UI("FpsCounter", ctx.Canvas);
            var cheats = UI("DebugCheatPanel", gsc.DebugInfoPanel.transform).AddComponent<DebugCheatPanel>();
            cheats.SelectedPieceText = Label("SelectedPieceText", cheats.transform);
            cheats.ClockRef = UI("Clock", cheats.transform);
            cheats.ClockRef.AddComponent<TextClock>().ClockText = cheats.ClockRef.AddComponent<Text>();
            // Makes fifteen buttons, CheatPiece0 to CheatPiece14, each with a persistent listener
            // that passes its own index i to OnSelectPieceClick.
            for (int i = 0; i < 15; i++)
                Btn("CheatPiece" + i, cheats.transform, cheats, "OnSelectPieceClick").onClick.AddPersistentListener(cheats, "OnSelectPieceClick", i);
            gsc.CheatPanelRef = cheats;

            gsc.AnimationVideoPlayer = Go("VideoPlayer", ctx.Canvas).AddComponent<VideoPlayer>();
            gsc.VideoClips = VideoClips();
            var skipper = UI("VideoSkipper", ctx.Canvas).AddComponent<VideoSkipper>();
            skipper.LoadingImage = UI("SkipLoading", skipper.transform).AddComponent<Image>();
            // The skipper starts hidden.
            skipper.gameObject.SetActive(false);
            gsc.VideoSkipperRef = skipper;
            return ctx;
        }

        /// <summary>
        /// The intro clip "b01" and the final clip of every location map.json names; a map.json
        /// the game cannot read (missing or malformed) names none here: the game's own parse shows
        /// its error.
        /// </summary>
        private static VideoClip[] VideoClips()
        {
            // "b01" always comes first. Location clips follow in the order the parsed locations
            // are enumerated, each name once, with empty names skipped. For example, clip names
            // "x", "x" and "" give b01, x.
            var names = new List<string> { "b01" };
            string mapText = FileRoutines.LoadTextFromExistentSource("/map.json");
            try
            {
                foreach (MysLocationInfo location in MapJsonHelper.ParseMapStructureData(mapText).Locations.Values)
                {
                    if (!string.IsNullOrEmpty(location.ClipName) && !names.Contains(location.ClipName))
                        names.Add(location.ClipName);
                }
            }
            catch (System.Exception)
            {
            }
            // Every clip is blank, named after its entry and ClipLength (10) seconds long.
            return names.ConvertAll(n => new VideoClip { name = n, length = ClipLength }).ToArray();
        }
    }
}
