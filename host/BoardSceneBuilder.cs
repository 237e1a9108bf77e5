using Gui;
using MysteryMatch;
using MysteryMatch.MedForces;
using UnityEngine;
using UnityEngine.UI;
using static GameGeneral.MedDecorTypes;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Builds the board part of the Main scene: the BoardScreen (a screen of the game controller)
    /// with the LevelBoard and its prefabs, the medallion, the booster buttons, the goal counters,
    /// the texts, the win/lose windows and the in-game settings; the camera controller; and the
    /// bag (see BoardInventoryBuilder), which the map shares.
    ///
    /// Names a player's commands use on the board:
    ///   Tile [x:y] (made by LevelBoard at run time; drag one tile to a neighbour to swap, click a
    ///   tile to tap its piece), Booster1..Booster3, Medallion, BagButton, BoardSettingsButton,
    ///   HintButton, ReloadLevelButton;
    ///   win window: WinNextButton, WinRestartButton, WinExitButton;
    ///   lose window: LoseRestartButton, LoseExitButton;
    ///   settings: SoundToggle, MusicToggle, SettingsRestartButton, SettingsExitButton, SettingsCloseButton.
    /// </summary>
    public static class BoardSceneBuilder
    {
        /// <summary>
        /// Creates this part's objects under ctx.Controller and records them in ctx.
        /// </summary>
        public static void Build(SceneContext ctx)
        {
            Transform holder = Go("BoardPrefabs", ctx.Prefabs).transform;

            var screen = UI("BoardScreen", ctx.Controller.transform).AddComponent<BoardScreen>();
            screen.content = UI("BoardContent", screen.transform);
            Transform content = screen.content.transform;
            screen.FloatTextManager = ctx.Controller.FloatTextManager;
            screen.CamController = ctx.Camera.gameObject.AddComponent<CameraController>();

            // The board stays at the origin with scale 1: tiles stand at whole world coordinates.
            var board = Go("Board", content).AddComponent<LevelBoard>();
            board.LevelBoardScreen = screen;
            board.TilePrefab = BoardPrefabs.Tile(holder);
            board.GeneralPiecePrefab = BoardPrefabs.Piece(holder);
            board.TileMarkPrefab = BoardPrefabs.TileMarkPrefab(holder);
            board.CheatPanelRef = ctx.Controller.CheatPanelRef;
            screen.Board = board;

            board.Medallion = Medallion(screen, content);

            BuildHud(screen, content);
            BuildCounters(screen, content, BoardPrefabs.ConditionTypes(holder));
            BuildBoosters(screen, content, holder);

            screen.WinPopup = WinLose<MysteryWinWindow>("WinWindow", "Level complete", screen, content);
            Btn("WinNextButton", screen.WinPopup.transform, screen.WinPopup, "Next");
            Btn("WinRestartButton", screen.WinPopup.transform, screen.WinPopup, "RestartLevel");
            Btn("WinExitButton", screen.WinPopup.transform, screen.WinPopup, "Exit");

            screen.LosePopup = WinLose<MysteryLoseWindow>("LoseWindow", "Level failed", screen, content);
            Btn("LoseRestartButton", screen.LosePopup.transform, screen.LosePopup, "RestartLevel");
            Btn("LoseExitButton", screen.LosePopup.transform, screen.LosePopup, "Exit");

            screen.InGameSettingsPopup = Settings(content);

            // The bag lives beside the screens, as the map opens it too.
            InventoryPanel bag = BoardInventoryBuilder.Build(ctx, ctx.Controller.transform, holder);
            bag.GameBoardScreen = screen;
            screen.InventoryWrapper = bag;

            ctx.Board = screen;
            ctx.LevelBoard = board;
            ctx.Medallion = board.Medallion;
            ctx.BoosterButtons = screen.BoosterButtons;
        }

        /// <summary>
        /// Sets this part's references to the other parts, once every part is built.
        /// </summary>
        public static void Wire(SceneContext ctx)
        {
            BoardScreen screen = ctx.Board;
            screen.GameMapScreen = ctx.Map;
            screen.TutorialPanel = ctx.Tutorial;
        }

        /// <summary>
        /// Turns, dust, the debug texts, the choose-colour/target prompts, the hint panel and the
        /// board's buttons.
        /// </summary>
        private static void BuildHud(BoardScreen screen, Transform content)
        {
            GameObject hud = UI("BoardHud", content);
            screen.LevelNameText = Label("LevelNameText", hud.transform);
            screen.TurnsInfoText = Label("TurnsText", hud.transform);
            screen.ScoreChanger = Label("DustText", hud.transform, "0").gameObject.AddComponent<CounterValueChanger>();
            screen.ScoreInfoText = Label("ScoreInfoText", hud.transform);
            screen.WinConditionsText = Label("WinConditionsText", hud.transform);
            screen.AvailableMovesInfoText = Label("MovesInfoText", hud.transform);
            screen.ChooseBombColorText = Label("ChooseColorText", hud.transform, "Choose a colour for the bomb");
            screen.ChooseBombColorText.gameObject.SetActive(false);
            screen.ChooseBoosterTargetText = Label("ChooseBoosterTargetText", hud.transform, "Choose a piece for the booster");
            screen.ChooseBoosterTargetText.gameObject.SetActive(false);

            screen.HintModePanel = UI("HintModePanel", hud.transform);
            screen.HintTileInfoText = Label("HintTileInfoText", screen.HintModePanel.transform);
            screen.HintModePanel.SetActive(false);

            screen.InventoryObjButton = Btn("BagButton", hud.transform, screen, "OnInventoryButtonClick").gameObject;
            Btn("BoardSettingsButton", hud.transform, screen, "OnSettingsButtonClick");
            Btn("HintButton", hud.transform, screen, "ActivateHintMode");
            screen.ReloadLevelButton = Btn("ReloadLevelButton", hud.transform, screen, "OnReloadLevelClick");
            screen.ReloadLevelButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The four goal counters, each with its icon parent, count text and type text, and the
        /// goal icons for every WinConditionType value.
        /// </summary>
        private static void BuildCounters(BoardScreen screen, Transform content, GameObject[] icons)
        {
            GameObject goals = UI("Goals", content);
            screen.ScoreCounterMain01 = Counter("GoalMain1", goals.transform, icons);
            screen.ScoreCounterMain02 = Counter("GoalMain2", goals.transform, icons);
            screen.ScoreCounterSecond01 = Counter("GoalSecond1", goals.transform, icons);
            screen.ScoreCounterSecond02 = Counter("GoalSecond2", goals.transform, icons);
        }

        private static ScoreCounter Counter(string name, Transform parent, GameObject[] icons)
        {
            var counter = UI(name, parent).AddComponent<ScoreCounter>();
            counter.ScoreImageParent = UI(name + "Icon", counter.transform);
            counter.DebugConditionTypeText = Label(name + "Type", counter.transform);
            counter.CounterText = Label(name + "Count", counter.transform);
            counter.ConditionTypePrefabs = icons;
            return counter;
        }

        /// <summary>
        /// Three booster buttons: a collider for OnMouseUp, the parent for the booster's
        /// idle/active visual, the amount as a UI text and as a (hidden) text mesh.
        /// </summary>
        private static void BuildBoosters(BoardScreen screen, Transform content, Transform holder)
        {
            GameObject[] idle, active;
            BoardPrefabs.BoosterVisuals(holder, out idle, out active);

            GameObject panel = UI("BoostersPanel", content);
            screen.BoostersPanel = panel;
            screen.BoosterButtons = new BoosterButton[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject go = UI("Booster" + (i + 1), panel.transform);
                go.AddComponent<BoxCollider2D>();
                var button = go.AddComponent<BoosterButton>();
                button.BoosterPrefabParent = UI("Visual", go.transform);
                button.BoosterIdlePrefabs = idle;
                button.BoosterActivePrefabs = active;
                button.QuantityText = Label("Amount", go.transform);
                // The world-space copy of the amount; kept hidden so the amount shows once.
                button.AmountTextMesh = Go("AmountMesh", go.transform).AddComponent<TextMesh>();
                button.AmountTextMesh.gameObject.SetActive(false);
                screen.BoosterButtons[i] = button;
            }
        }

        /// <summary>
        /// The medallion: collider for OnMouseUp, the central gem and three charge gems (colour
        /// setters under SpriteParentRef), 26 inside decors and 7 auras indexed by their enum
        /// values, the power item text and a caption with colour and charge.
        /// </summary>
        private static BoardMedallion Medallion(BoardScreen screen, Transform content)
        {
            GameObject go = Go("Medallion", content);
            go.transform.localPosition = new Vector3(-2f, 2f, 0f);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
            var medallion = go.AddComponent<BoardMedallion>();
            medallion.GameBoardScreen = screen;

            GameObject sprites = Go("MedallionSprites", go.transform);
            medallion.SpriteParentRef = sprites;
            medallion.CentalGem = Gem("CentralGem", sprites.transform);
            medallion.CentralGemObj = medallion.CentalGem;
            medallion.ChargeGems = new GameObject[BoardMedallion.MAX_CHARGE];
            for (int i = 0; i < medallion.ChargeGems.Length; i++)
            {
                medallion.ChargeGems[i] = Gem("ChargeGem" + (i + 1), sprites.transform);
                medallion.ChargeGems[i].SetActive(false);
            }

            GameObject decors = Go("Decors", go.transform);
            int decorCount = System.Enum.GetValues(typeof(MedDecorType)).Length;
            medallion.MedDecors = new GameObject[decorCount];
            for (int i = 0; i < decorCount; i++)
            {
                medallion.MedDecors[i] = Go("Decor_" + (MedDecorType)i, decors.transform);
                medallion.MedDecors[i].AddComponent<SpriteRenderer>();
                medallion.MedDecors[i].SetActive(false);
            }

            GameObject auras = Go("Auras", go.transform);
            int auraCount = System.Enum.GetValues(typeof(MedAuraType)).Length;
            medallion.MedAuras = new MedAuraDecor[auraCount];
            for (int i = 0; i < auraCount; i++)
            {
                GameObject aura = Go("Aura_" + (MedAuraType)i, auras.transform);
                aura.AddComponent<SpriteRenderer>();
                medallion.MedAuras[i] = aura.AddComponent<MedAuraDecor>();
                aura.SetActive(false);
            }

            medallion.PowerItemInfoText = Label("MedallionPower", go.transform);
            var caption = UI("MedallionState", go.transform).AddComponent<MedallionCaption>();
            caption.Medallion = medallion;
            caption.Caption = caption.gameObject.AddComponent<Text>();
            return medallion;
        }

        private static GameObject Gem(string name, Transform parent)
        {
            GameObject gem = Go(name, parent);
            gem.AddComponent<SpriteRenderer>().sprite = Sprite(name);
            gem.AddComponent<MaterialBlockHSVSetter>();
            return gem;
        }

        /// <summary>
        /// A win or lose window: title, three goal panels (left, centre, right) each with its
        /// not-done/done marks, count text (with the outline the window colours) and rune image,
        /// and the colours. Hidden until the level ends.
        /// </summary>
        private static T WinLose<T>(string name, string title, BoardScreen screen, Transform content) where T : WinLoseWindow
        {
            GameObject go = UI(name, content);
            go.AddComponent<Image>();
            var window = go.AddComponent<T>();
            Label(name.Replace("Window", "Title"), go.transform, title);
            window.Panels = GoalPanels(go.transform, true);
            window.ScoreCounterGO = screen.ScoreCounterMain01;

            window.NormalColorT = Color.white;
            window.NormalOutlineColorT = Color.black;
            window.ButRemColorT = Color.yellow;
            window.ButRemOutlineColorT = Color.black;
            window.NotNormalColorT = new Color(0.8f, 0.8f, 0.8f, 1f);
            window.NotNormalOutlineColorT = new Color(0.3f, 0.1f, 0.1f, 1f);
            window.NormalColorToSpr = Color.white;
            window.TranspColorToSpr = new Color(1f, 1f, 1f, 0.35f);
            go.SetActive(false);
            return window;
        }

        internal static TaskAndAwardPanel[] GoalPanels(Transform parent, bool visible)
        {
            string[] sides = { "Left", "Center", "Right" };
            var panels = new TaskAndAwardPanel[sides.Length];
            for (int i = 0; i < sides.Length; i++)
            {
                GameObject panel = UI(sides[i] + "Goal", parent);
                GameObject notDone = UI(sides[i] + "NotDone", panel.transform);
                Label(sides[i] + "NotDoneMark", notDone.transform, "not done");
                GameObject done = UI(sides[i] + "Done", panel.transform);
                Label(sides[i] + "DoneMark", done.transform, "done");
                done.SetActive(false);
                Text desc = Label(sides[i] + "Count", panel.transform);
                desc.gameObject.AddComponent<CustomOutline>();
                panels[i] = new TaskAndAwardPanel
                {
                    Panel = panel,
                    Stars = new[] { notDone, done },
                    Desc = desc,
                    RuneI = UI(sides[i] + "Rune", panel.transform).AddComponent<Image>(),
                };
                if (!visible)
                    panel.SetActive(false);
            }
            return panels;
        }

        /// <summary>
        /// The in-game settings popup: level/block texts, goal panels (filled only by scripts that
        /// call them), the sound and music toggles with their on/off sprites, restart, exit and
        /// close. Hidden until the settings button opens it.
        /// </summary>
        internal static SettingsInGame Settings(Transform content)
        {
            GameObject go = UI("SettingsWindow", content);
            go.AddComponent<Image>();
            var settings = go.AddComponent<SettingsInGame>();
            settings.MyGO = go;
            Label("SettingsTitle", go.transform, "Settings");
            settings.BlockDescT = Label("SettingsBlockText", go.transform);
            settings.LevelDescT = Label("SettingsLevelText", go.transform);
            settings.Panels = GoalPanels(go.transform, false);
            settings.CenterPanelBGs = new[]
            {
                Label("CenterBackground", go.transform, "not done").gameObject,
                Label("CenterBackground", go.transform, "done").gameObject,
            };
            settings.CenterPanelBGs[1].SetActive(false);

            settings.OnOffSoundS = new[] { Sprite("SoundOff"), Sprite("SoundOn") };
            settings.OnOffMusicS = new[] { Sprite("MusicOff"), Sprite("MusicOn") };
            settings.SoundI = Toggle("SoundToggle", go.transform, settings, "ChangeSoundToggle", settings.OnOffSoundS[1]);
            settings.MusicI = Toggle("MusicToggle", go.transform, settings, "ChangeMusicToggle", settings.OnOffMusicS[1]);

            Btn("SettingsRestartButton", go.transform, settings, "RestartLevel");
            Btn("SettingsExitButton", go.transform, settings, "Next");
            Btn("SettingsCloseButton", go.transform, settings, "CloseWindow");
            go.SetActive(false);
            return settings;
        }

        private static Image Toggle(string name, Transform parent, Component target, string method, Sprite sprite)
        {
            Button button = Btn(name, parent, target, method);
            Image image = button.GetComponent<Image>();
            image.sprite = sprite;
            var caption = UI(name.Replace("Toggle", "State"), button.transform).AddComponent<SpriteCaption>();
            caption.Source = image;
            caption.Caption = caption.gameObject.AddComponent<Text>();
            return image;
        }
    }
}
