using System;
using System.Reflection;
using GameGeneral.Managers;
using MysteryGeneral;
using MysteryMatch;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Scenes for the sample scripts that preview one window each, placed as the script expects
    /// it: OuterToInventoryScript with the bag as its child 1; OuterToWin, OuterToLose and
    /// OuterToSettingsInGame with their window as child 0; OuterScript on the map panel (ten
    /// locations, the avatar, the round menu and its level popup). Each scene has the managers and
    /// a canvas. Load("OuterToWin") opens one; CommandRunner drives it and ScreenPrinter prints it
    /// as in the game.
    /// Names a player's commands use: the bag's (see BoardInventoryBuilder); WinNextButton,
    /// WinRestartButton, WinExitButton; LoseRestartButton, LoseExitButton; SettingsRestartButton,
    /// SettingsExitButton, SettingsCloseButton, SoundToggle, MusicToggle; Location1..10,
    /// RoundMenuButton, RoundElement1..9, PopUpCloseButton.
    /// </summary>
    public static class PreviewScenes
    {
        public static readonly string[] Names = { "OuterScript", "OuterToInventoryScript", "OuterToWin", "OuterToLose", "OuterToSettingsInGame" };

        public static void Load(string name)
        {
            if (Array.IndexOf(Names, name) < 0)
                throw new ArgumentException("no preview named " + name);
            SceneManager.RegisterScene("Preview" + name, () => Build(name));
            SceneManager.LoadScene("Preview" + name);
            CommandRunner.Step();
        }

        private static void Build(string name)
        {
            var managers = Go("Managers");
            var resources = GameResources.Create();
            managers.AddComponent<ResourceManager>().ResourceHolder = resources;
            managers.AddComponent<LocaleManager>().ResourceHolder = resources;
            managers.AddComponent<AudioManager>();
            Transform holder = Holder("Prefabs").transform;
            GameObject canvas = UI("UICanvas");
            canvas.AddComponent<Canvas>();
            Transform t = canvas.transform;

            switch (name)
            {
                case "OuterToInventoryScript":
                    GameObject root = UI("InventoryPreview", t);
                    UI("InventoryBackground", root.transform);
                    BoardInventoryBuilder.BuildBag(root.transform, holder);
                    root.AddComponent<OuterToInventoryScript>();
                    break;
                case "OuterToWin":
                    WinLose<MysteryWinWindow>(t, holder, "Win", "Level complete").AddComponent<OuterToWin>();
                    break;
                case "OuterToLose":
                    WinLose<MysteryLoseWindow>(t, holder, "Lose", "Level failed").AddComponent<OuterToLose>();
                    break;
                case "OuterToSettingsInGame":
                    SettingsInGame(t).AddComponent<OuterToSettingsInGame>();
                    break;
                case "OuterScript":
                    MapPanel(t, holder).AddComponent<OuterScript>();
                    break;
            }

            foreach (GameObject go in SceneManager.GetActiveScene().GetRootGameObjects())
                AutoFillTree(go);
        }

        /// <summary>
        /// The window as child 0 of the returned root: title, the left, centre and right goal
        /// panels, the goal icons ("Rune: SCORE_YELLOW") and the buttons.
        /// </summary>
        private static GameObject WinLose<T>(Transform canvas, Transform holder, string prefix, string title) where T : WinLoseWindow
        {
            GameObject root = UI(prefix + "Preview", canvas);
            GameObject go = UI(prefix + "Window", root.transform);
            var window = go.AddComponent<T>();
            Label(prefix + "Title", go.transform, title);
            window.Panels = BoardSceneBuilder.GoalPanels(go.transform, false);

            // The goal icons, indexed by WinConditionType (first name of each value).
            var icons = new GameObject[Enum.GetValues(typeof(WinConditionType)).Length];
            foreach (FieldInfo f in typeof(WinConditionType).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                int value = (int)f.GetValue(null);
                if (value < icons.Length && icons[value] == null)
                {
                    icons[value] = UI("Goal_" + f.Name, holder);
                    Label("Rune", icons[value].transform, f.Name);
                }
            }
            window.ScoreCounterGO = Go("GoalCounter", holder).AddComponent<ScoreCounter>();
            window.ScoreCounterGO.ConditionTypePrefabs = icons;

            window.NormalColorT = Color.white;
            window.NotNormalColorT = new Color(0.8f, 0.8f, 0.8f, 1f);
            window.ButRemColorT = Color.yellow;
            window.NormalColorToSpr = Color.white;
            window.TranspColorToSpr = new Color(1f, 1f, 1f, 0.35f);
            if (typeof(T) == typeof(MysteryWinWindow))
                Btn(prefix + "NextButton", go.transform, window, "Next");
            Btn(prefix + "RestartButton", go.transform, window, "RestartLevel");
            Btn(prefix + "ExitButton", go.transform, window, "Exit");
            return root;
        }

        /// <summary>
        /// The in-game settings window as child 0 of the returned root: block and level texts, the
        /// goal panels with the centre background, the sound and music toggles and the buttons.
        /// </summary>
        private static GameObject SettingsInGame(Transform canvas)
        {
            GameObject root = UI("SettingsPreview", canvas);
            SettingsInGame settings = BoardSceneBuilder.Settings(root.transform);
            settings.BlockDescT.text = "Block";
            settings.gameObject.SetActive(true);
            return root;
        }

        /// <summary>
        /// The map panel (tagged "Map", returned) under a MapController, which MysteryMapPanel asks
        /// to refresh the levels: its map screen has an empty map, so only the script's levels are
        /// shown. Ten locations (LocationN, with the label "LocationNLabel: Location N STATE_01"),
        /// the avatar, and the round menu with nine elements ("RoundElementNLabel: Level 12 OPEN ★★☆")
        /// and the level popup.
        /// </summary>
        private static GameObject MapPanel(Transform canvas, Transform holder)
        {
            GameObject root = UI("MapPreview", canvas);
            var controller = root.AddComponent<MapController>();
            var screen = Go("MapScreen", holder).AddComponent<EmptyMapScreen>();
            screen.LevelStarsValueText = Label("LevelStarsValueText", root.transform);
            controller.GameMapScreen = screen;

            GameObject panelGo = UI("MapPanel", root.transform);
            panelGo.tag = "Map";
            var panel = panelGo.AddComponent<MysteryMapPanel>();
            controller.MapPanel = panel;
            panel.MapScroll = UI("MapScroll", panelGo.transform).AddComponent<ScrollRect>();
            panel.MapScroll.horizontalScrollbar = UI("HorizontalScrollbar", panel.MapScroll.transform).AddComponent<Scrollbar>();
            panel.MapScroll.verticalScrollbar = UI("VerticalScrollbar", panel.MapScroll.transform).AddComponent<Scrollbar>();
            // Pixels scaled to world units, and the walk's speed, as in the game's map.
            Transform world = UI("MapWorld", panel.MapScroll.transform).transform;
            world.localScale = new Vector3(MapSceneBuilder.MapWorldScale, MapSceneBuilder.MapWorldScale, MapSceneBuilder.MapWorldScale);
            panel.MoveAvatarSpeed = MapSceneBuilder.AvatarSpeed;

            panel.MapLocations = new MapLocationInfo[MapController.MAP_LOCATIONS_COUNT];
            for (int id = 1; id <= panel.MapLocations.Length; id++)
            {
                Button button = Btn("Location" + id, world);
                button.GetComponent<RectTransform>().anchoredPosition = new Vector2(id * 100, 0);
                button.onClick.AddPersistentListener(panel, "ChangeAvatarPosition", id);
                var info = button.gameObject.AddComponent<MapLocationInfo>();
                panel.MapLocations[id - 1] = info;
                info.LocationId = id;
                info.LocationName = "Location " + id;
                info.HorScrollBarValue = (id - 1) / 9f;
                // The walk goes through every child of a location: the start point only.
                info.StartPoint = UI("Location" + id + "Point0", button.transform).GetComponent<RectTransform>();
                GameObject art = UI("Location" + id + "Art", world);
                foreach (FieldInfo f in typeof(MapLocationInfo).GetFields())
                {
                    if (f.FieldType == typeof(GameObject) && f.Name.StartsWith("State_"))
                        f.SetValue(info, UI(f.Name, art.transform));
                }
                Caption(UI("Location" + id + "Label", art.transform), () => info.LocationName + " " + info.CurrentLocationState);
            }

            GameObject avatar = UI("Avatar", world);
            avatar.AddComponent<Animator>();
            panel.AvatarTransform = avatar.GetComponent<RectTransform>();
            panel.GirlMove = avatar.AddComponent<GirlMovement>();
            panel.GirlAnim = avatar.AddComponent<GirlAnimationController>();
            Caption(UI("AvatarLabel", avatar.transform), () => "at Location " + panel.CurrentLocationId);

            var menu = UI("RoundMenu", root.transform).AddComponent<RoundMenu>();
            panel.MyRoundMenu = menu;
            panel.MenuGO = menu.gameObject;
            menu.CloseB = Btn("RoundMenuButton", menu.transform, menu, "OpenClosedRoundMenu");
            menu.RoundGO = UI("RoundRing", menu.transform);
            menu.RoundS = UI("Ring", menu.RoundGO.transform).AddComponent<SpriteRenderer>();
            menu.BackGroundsS = new[] { UI("RingBackdrop", menu.RoundGO.transform).AddComponent<SpriteRenderer>() };
            menu.BackGroundBlockers = new[] { UI("RingBlocker", menu.RoundGO.transform).AddComponent<Image>() };
            menu.Elements = new RoundElement[9];
            for (int i = 0; i < menu.Elements.Length; i++)
            {
                string name = "RoundElement" + (i + 1);
                var element = Btn(name, menu.RoundGO.transform).gameObject.AddComponent<RoundElement>();
                menu.Elements[i] = element;
                element.ElementB = element.GetComponent<Button>();
                element.MyRectTr = element.GetComponent<RectTransform>();
                element.MySR = UI(name + "Sprite", element.transform).AddComponent<SpriteRenderer>();
                element.MySR.material = new Material();
                element.OverlaySR = UI(name + "Overlay", element.transform).AddComponent<SpriteRenderer>();
                element.StarsGO = UI(name + "Stars", element.transform);
                element.FullStars = new GameObject[3];
                for (int s = 0; s < 3; s++)
                {
                    element.FullStars[s] = UI(name + "Star" + (s + 1), element.StarsGO.transform);
                    element.FullStars[s].SetActive(false);
                }
                Caption(UI(name + "Label", element.transform), () => element.LevelId == 0 ? "no level"
                    : "Level " + element.LevelId + " " + element.LevelType + " " + Stars(element.FullStars));
            }

            // The level popup: child 0 is its window.
            GameObject popUpGo = UI("PopUpInFight", root.transform);
            popUpGo.AddComponent<ButtonAnim>();
            var popUp = popUpGo.AddComponent<PopUpInFight>();
            GameObject window = UI("LevelPopUp", popUpGo.transform);
            popUp.LevelDescT = Label("LevelTitle", window.transform);
            popUp.FullStars = new GameObject[3];
            for (int s = 0; s < 3; s++)
                popUp.FullStars[s] = UI("PopUpStar" + (s + 1), window.transform);
            Caption(UI("PopUpStars", window.transform), () => Stars(popUp.FullStars));
            popUp.ForceI = UI("MedallionIcon", window.transform).AddComponent<Image>();
            Btn("PopUpCloseButton", window.transform, popUp, "OnWindowClose");
            window.SetActive(false);
            popUp.BlackOutS = UI("PopUpShadow", popUpGo.transform).AddComponent<SpriteRenderer>();
            typeof(PopUpInFight).GetField("rMenu", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popUp, menu);
            menu.InFightW = popUp;
            return panelGo;
        }

        private static string Stars(GameObject[] stars)
        {
            string text = string.Empty;
            foreach (GameObject star in stars)
                text += star.activeSelf ? "★" : "☆";
            return text;
        }

        private static void Caption(GameObject go, Func<string> source)
        {
            var caption = go.AddComponent<TextCaption>();
            caption.Source = source;
            caption.Text = go.AddComponent<Text>();
        }
    }

    /// <summary>
    /// A map screen with an empty map, for the map preview's MapController.
    /// </summary>
    public class EmptyMapScreen : MapScreen
    {
        public EmptyMapScreen()
        {
            mMap = new MapStructure();
        }
    }

    /// <summary>
    /// Writes what its source reads into a Text after every frame's updates.
    /// </summary>
    public class TextCaption : MonoBehaviour
    {
        public Func<string> Source;
        public Text Text;

        private void LateUpdate()
        {
            if (Source != null && Text != null)
                Text.text = Source();
        }
    }
}
