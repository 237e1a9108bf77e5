using MysteryMatch;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The round level menu (9 elements, as RoundMenu's code assumes), the level popup
    /// (PopUpInFight) and its medallion picker (ForcePopUp with the ForceElement prefab).
    /// </summary>
    public static partial class MapSceneBuilder
    {
        /// <summary>
        /// RoundMenu hard-codes element index 8 (the open completes on its tween).
        /// </summary>
        public const int RoundElementCount = 9;

        private const int ButtonAnimFrames = 3;

        /// <summary>
        /// Fills the RoundMenu object made first in the map content: the toggle button
        /// (RoundMenuButton, CloseB) stays outside the ring (RoundGO), which the close hides.
        /// </summary>
        private static void FillRoundMenu(RoundMenu menu, PopUpInFight popUp)
        {
            Transform t = menu.transform;
            menu.InFightW = popUp;
            menu.CloseB = Btn("RoundMenuButton", t, menu, "OpenClosedRoundMenu");

            GameObject ring = UI("RoundRing", t);
            menu.RoundGO = ring;
            menu.BackGroundsS = new SpriteRenderer[2];
            menu.BackGroundBlockers = new Image[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject back = UI("RingBackdrop" + (i + 1), ring.transform);
                menu.BackGroundsS[i] = back.AddComponent<SpriteRenderer>();
                menu.BackGroundsS[i].sprite = Sprite("RingBackdrop");
                menu.BackGroundsS[i].color = new Color(0f, 0f, 0f, 0f);
                menu.BackGroundBlockers[i] = UI("RingBlocker" + (i + 1), ring.transform).AddComponent<Image>();
                menu.BackGroundBlockers[i].color = new Color(0f, 0f, 0f, 0f);
                menu.BackGroundBlockers[i].raycastTarget = false;
            }
            menu.RoundS = UI("Ring", ring.transform).AddComponent<SpriteRenderer>();
            menu.RoundS.sprite = Sprite("Ring");

            menu.Elements = new RoundElement[RoundElementCount];
            for (int i = 0; i < RoundElementCount; i++)
                menu.Elements[i] = BuildRoundElement(ring.transform, i);
        }

        /// <summary>
        /// "RoundElementN": the button whose listener RoundMenu sets per level state, its sprite
        /// and highlight overlay, and three stars. The label reads what the element shows.
        /// </summary>
        private static RoundElement BuildRoundElement(Transform ring, int index)
        {
            string name = "RoundElement" + (index + 1);
            Button button = Btn(name, ring);
            float angle = Mathf.PI / 2 - index * 2 * Mathf.PI / RoundElementCount;
            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Cos(angle) * 220f, Mathf.Sin(angle) * 220f);

            var element = button.gameObject.AddComponent<RoundElement>();
            element.ElementB = button;
            element.MyRectTr = button.GetComponent<RectTransform>();
            element.MySR = UI(name + "Sprite", button.transform).AddComponent<SpriteRenderer>();
            element.MySR.sprite = Sprite("LevelElement");
            element.MySR.material = new Material { name = "RoundElementMaterial" };
            element.OverlaySR = UI(name + "Overlay", button.transform).AddComponent<SpriteRenderer>();
            element.OverlaySR.sprite = Sprite("LevelElementOverlay");
            element.OverlaySR.color = new Color(1f, 1f, 1f, 0f);
            element.StarsGO = UI(name + "Stars", button.transform);
            element.FullStars = new GameObject[3];
            for (int s = 0; s < 3; s++)
            {
                element.FullStars[s] = UI(name + "Star" + (s + 1), element.StarsGO.transform);
                element.FullStars[s].AddComponent<SpriteRenderer>().sprite = Sprite("Star");
                element.FullStars[s].SetActive(false);
            }

            MapCaption.Attach(UI(name + "Label", button.transform), () =>
            {
                if (element.LevelId == 0)
                    return "no level";
                string text = "Level " + element.LevelId;
                // Locked levels are drawn greyed by the material's "_EffectAmount".
                if (element.MySR.material.GetFloat("_EffectAmount") >= 0.5f)
                    text += " locked";
                if (MapCaption.Visible(element.OverlaySR))
                    text += " highlighted";
                if (element.StarsGO.activeInHierarchy)
                    text += " " + MapCaption.Stars(element.FullStars);
                return text;
            });
            return element;
        }

        /// <summary>
        /// PopUpInFight: child 0 is the window (title, stars, the picked medallion's icon, Play,
        /// medallion and close buttons); then its shadow and the medallion picker. ButtonAnim on
        /// the same object plays Play's frames before the level starts.
        /// </summary>
        private static PopUpInFight BuildPopUpInFight(SceneContext ctx, Transform content, RoundMenu menu)
        {
            GameObject root = UI("PopUpInFight", content);
            root.AddComponent<ButtonAnim>();
            var popUp = root.AddComponent<PopUpInFight>();

            GameObject window = UI("LevelPopUp", root.transform);
            popUp.LevelDescT = Label("LevelTitle", window.transform);
            GameObject stars = UI("PopUpStars", window.transform);
            popUp.FullStars = new GameObject[3];
            for (int s = 0; s < 3; s++)
            {
                popUp.FullStars[s] = UI("PopUpStar" + (s + 1), stars.transform);
                popUp.FullStars[s].AddComponent<Image>().sprite = Sprite("Star");
                popUp.FullStars[s].SetActive(false);
            }
            MapCaption.Attach(stars, () => MapCaption.Stars(popUp.FullStars));

            popUp.ForceI = UI("MedallionIcon", window.transform).AddComponent<Image>();
            popUp.ForceI.color = new Color(0f, 0f, 0f, 0f);
            MapCaption.Attach(UI("MedallionIconLabel", popUp.ForceI.transform),
                () => MapCaption.Visible(popUp.ForceI) ? "medallion " + MapCaption.SpriteName(popUp.ForceI.sprite) : string.Empty);

            Button play = Btn("PlayButton", window.transform);
            play.onClick.AddPersistentListener(popUp, "Play", play.GetComponent<Image>());
            Btn("MedallionButton", window.transform, popUp, "OpenForcePopUp");
            Btn("PopUpCloseButton", window.transform, popUp, "OnWindowClose");
            window.SetActive(false);

            popUp.BlackOutS = UI("PopUpShadow", root.transform).AddComponent<SpriteRenderer>();
            popUp.BlackOutS.color = new Color(0f, 0f, 0f, 0f);
            SetField(popUp, "butAnimPlaySprites", Frames("PlayButtonFrame"));
            SetField(popUp, "rMenu", menu);

            popUp.ForceWindow = BuildForcePopUp(ctx, root.transform, menu);
            return popUp;
        }

        /// <summary>
        /// ForcePopUp: child 0 is the window with the content the element prefab is instantiated
        /// into (ResizeContent) and its close button; its root stays active so that OnEnable binds
        /// its ButtonAnim.
        /// </summary>
        private static ForcePopUp BuildForcePopUp(SceneContext ctx, Transform parent, RoundMenu menu)
        {
            GameObject root = UI("ForcePopUp", parent);
            root.AddComponent<ButtonAnim>();
            var force = root.AddComponent<ForcePopUp>();

            GameObject window = UI("ForceWindow", root.transform);
            Label("ForceTitle", window.transform, "Medallions");
            GameObject list = UI("ForceContent", window.transform);
            list.AddComponent<HorizontalLayoutGroup>().spacing = 10f;
            var resize = list.AddComponent<ResizeContent>();
            Button close = Btn("ForceCloseButton", window.transform);
            close.onClick.AddPersistentListener(force, "Close", close.GetComponent<Image>());
            window.SetActive(false);

            force.BlackOutS = UI("ForceShadow", root.transform).AddComponent<SpriteRenderer>();
            force.BlackOutS.color = new Color(0f, 0f, 0f, 0f);

            SetField(force, "butAnimCloseSprites", Frames("CloseButtonFrame"));
            SetField(force, "rMenu", menu);
            SetField(force, "rContent", resize);
            SetField(force, "elementPref", ForceElementPrefab(ctx));
            return force;
        }

        /// <summary>
        /// One medallion of the picker: a button that picks it (SetMedallionType, as the prefab's
        /// listener) and its icon; the label names the medallion the icon shows.
        /// </summary>
        private static GameObject ForceElementPrefab(SceneContext ctx)
        {
            GameObject prefab = Prefab("ForceElement", ctx.Prefabs, typeof(RectTransform));
            prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
            prefab.AddComponent<Image>();
            var button = prefab.AddComponent<Button>();
            var element = prefab.AddComponent<ForceElement>();
            button.onClick.AddPersistentListener(element, "SetMedallionType");
            element.MyIcon = UI("ForceElementIcon", prefab.transform).AddComponent<Image>();
            GameObject label = UI("ForceElementLabel", prefab.transform);
            label.AddComponent<Text>();
            label.AddComponent<ForceElementCaption>();
            return prefab;
        }

        private static Sprite[] Frames(string name)
        {
            var frames = new Sprite[ButtonAnimFrames];
            for (int i = 0; i < frames.Length; i++)
                frames[i] = Sprite(name + (i + 1));
            return frames;
        }
    }
}
