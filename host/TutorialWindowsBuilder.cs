using UnityEngine;
using UnityEngine.UI;
using BansheeGz.BGSpline.Components;
using static Host.SceneKit;
using static Host.TutorialSceneBuilder;

namespace Host
{
    /// <summary>
    /// The tutorial's two hint kinds: the tooltip (one window moved to one of nine anchor points,
    /// an avatar sliding in along the girl's or the doll's path) and the dialog (three windows,
    /// DialogWindowNumber picks one; window 1 is the one moved next to the medallion or the bag).
    /// Each window has its Continue button, a Skip button whose image the skip animation flips,
    /// the title / body / full-body texts, the arrows, eight frame lights and two bouncing arrows.
    /// Everything a hint fades in starts faded out; both hint objects start off.
    /// </summary>
    public static class TutorialWindowsBuilder
    {
        public const int DialogWindows = 3;

        /// <summary>Where TypeTooltipPosition LEFT_UP_CORNER .. RIGHT_DOWN_CORNER put the tooltip.</summary>
        private static readonly Vector2[] TooltipPoints =
        {
            new Vector2(-380, 230), new Vector2(0, 230), new Vector2(380, 230),
            new Vector2(-380, 0), new Vector2(0, 0), new Vector2(380, 0),
            new Vector2(-380, -230), new Vector2(0, -230), new Vector2(380, -230),
        };

        public static TutorialTooltip BuildTooltip(SceneContext ctx, MysteryTutorial tutorial, Transform panel, GameObject baseGo, Image baseImage)
        {
            GameObject go = UI("TutorialTooltip", panel);
            var tooltip = go.AddComponent<TutorialTooltip>();
            SetHelpText(tooltip, tutorial, baseGo, baseImage);

            Transform points = UI("TooltipPoints", go.transform).transform;
            tooltip.PointsPos = new RectTransform[TooltipPoints.Length];
            for (int i = 0; i < TooltipPoints.Length; i++)
            {
                tooltip.PointsPos[i] = Rect(UI("TooltipPoint" + i, points), TooltipPoints[i].x, TooltipPoints[i].y, 10, 10);
            }

            // The avatar's paths; the tooltip switches on the one of the speaking avatar.
            tooltip.girlPath = UI("TooltipGirlPath", go.transform).AddComponent<BGCcCursor>();
            tooltip.girlPath.gameObject.SetActive(false);
            tooltip.dollPath = UI("TooltipDollPath", go.transform).AddComponent<BGCcCursor>();
            tooltip.dollPath.gameObject.SetActive(false);

            GameObject windowGo = UI("TooltipWindow", go.transform);
            var window = windowGo.AddComponent<TutorialTooltipWindow>();
            tooltip.TooltipW = window;
            tooltip.TutorialTooltipRect = Rect(windowGo, TooltipPoints[7].x, TooltipPoints[7].y, 720, 220);

            window.TooltipWImgs = new[]
            {
                Img("TooltipPanel", windowGo.transform, Hidden),
                Img("TooltipPanelFrame", windowGo.transform, Hidden, false),
            };
            window.AvatarI = Img("TooltipAvatar", windowGo.transform, Shown, false);
            Rect(window.AvatarI.gameObject, -420, 40, 200, 300);

            window.TitleT = HintText("TooltipTitle", windowGo.transform, 40, 70, 560, 50);
            window.TitleGO = window.TitleT.gameObject;
            window.MainT = HintText("TooltipMain", windowGo.transform, 40, -20, 560, 120);
            window.MainGO = window.MainT.gameObject;
            window.FullMainT = HintText("TooltipFullMain", windowGo.transform, 40, 0, 560, 180);
            window.FullMainGO = window.FullMainT.gameObject;

            window.Arrow = Img("TooltipArrow", windowGo.transform, Hidden, false);
            Rect(window.Arrow.gameObject, 320, -85, 40, 40);
            window.ArrowLight = Img("TooltipArrowLight", windowGo.transform, Hidden, false);
            Rect(window.ArrowLight.gameObject, 320, -85, 60, 60);
            window.FrameLight = FrameLights("TooltipFrameLight", windowGo.transform);
            window.MovementArrows = MovementArrows("TooltipMovementArrow", windowGo.transform);

            Button cont = Btn("TooltipContinueButton", windowGo.transform, tooltip, "ContinueAction");
            Rect(cont.gameObject, 300, -85, 160, 50);
            cont.interactable = false;
            window.ContinueB = cont;

            Button skip = SkipButton(tutorial, windowGo.transform, out window.SkipBText);
            Rect(skip.gameObject, 300, 85, 120, 40);
            window.SkipBImg = skip.GetComponent<Image>();

            go.SetActive(false);
            return tooltip;
        }

        public static TutorialDialog BuildDialog(SceneContext ctx, MysteryTutorial tutorial, Transform panel, GameObject baseGo, Image baseImage)
        {
            GameObject go = UI("TutorialDialog", panel);
            var dialog = go.AddComponent<TutorialDialog>();
            SetHelpText(dialog, tutorial, baseGo, baseImage);

            dialog.DialogW = new TutorialDialogWindow[DialogWindows];
            for (int i = 0; i < DialogWindows; i++)
            {
                dialog.DialogW[i] = DialogWindow("DialogWindow" + i, go.transform, tutorial, dialog);
                dialog.DialogW[i].gameObject.SetActive(i == 0);
            }
            // Window 1 is the one the dialog moves beside the medallion or the bag.
            dialog.WindowDialogToTrafaretTrans = dialog.DialogW[1].GetComponent<RectTransform>();

            go.SetActive(false);
            return dialog;
        }

        /// <summary>
        /// A dialog window. Its children are in the order the dialog re-sorts them in: the girl
        /// first (behind), the doll at index 5 (before the arrows and buttons).
        /// </summary>
        private static TutorialDialogWindow DialogWindow(string name, Transform parent, MysteryTutorial tutorial, TutorialDialog dialog)
        {
            GameObject windowGo = UI(name, parent);
            Rect(windowGo, 0, -200, 1280, 300);
            var window = windowGo.AddComponent<TutorialDialogWindow>();

            // 0: the girl, slid in from the left.
            GameObject girl = UI("DialogGirl", windowGo.transform);
            Rect(girl, 0, -102, 360, 540);
            window.GirlT = girl.transform;
            window.GirlI = Img("DialogGirlImage", girl.transform, Shown, false);
            window.GirlI.sprite = SizedSprite("TutorialGirl", 360, 540);
            Rect(window.GirlI.gameObject, -846, 0, 360, 540);

            // 1: the panel.
            window.DialogWImgs = new[] { Img("DialogPanel", windowGo.transform, Hidden) };
            Rect(window.DialogWImgs[0].gameObject, 0, 0, 1000, 260);

            // 2-4: the texts.
            window.TitleT = HintText("DialogTitle", windowGo.transform, -56, 90, 807.5f, 50);
            window.TitleGO = window.TitleT.gameObject;
            window.MainT = HintText("DialogMain", windowGo.transform, -56, -10, 807.5f, 140);
            window.MainGO = window.MainT.gameObject;
            window.FullMainT = HintText("DialogFullMain", windowGo.transform, -56, 0, 807.5f, 200);
            window.FullMainGO = window.FullMainT.gameObject;

            // 5: the doll, slid in from the right.
            GameObject doll = UI("DialogDoll", windowGo.transform);
            Rect(doll, 0, -102, 330, 500);
            window.DollT = doll.transform;
            window.DollI = Img("DialogDollImage", doll.transform, Shown, false);
            window.DollI.sprite = SizedSprite("TutorialDoll", 330, 500);
            Rect(window.DollI.gameObject, 809, 0, 330, 500);

            window.Arrow = Img("DialogArrow", windowGo.transform, Hidden, false);
            Rect(window.Arrow.gameObject, 440, -100, 40, 40);
            window.ArrowLight = Img("DialogArrowLight", windowGo.transform, Hidden, false);
            Rect(window.ArrowLight.gameObject, 440, -100, 60, 60);
            window.FrameLight = FrameLights("DialogFrameLight", windowGo.transform);
            window.MovementArrows = MovementArrows("DialogMovementArrow", windowGo.transform);

            Button cont = Btn("DialogContinueButton", windowGo.transform, dialog, "ContinueAction");
            Rect(cont.gameObject, 420, -100, 160, 50);
            cont.interactable = false;
            window.ContinueB = cont;

            Button skip = SkipButton(tutorial, windowGo.transform, out window.SkipBText);
            Rect(skip.gameObject, 440, 110, 120, 40);
            window.SkipBImg = skip.GetComponent<Image>();
            return window;
        }

        /// <summary>
        /// What both hint kinds share: the controller, the one dimming base, visible colours
        /// (white panels, dark text, a black 60 % base; all fading to clear), the avatar sprites
        /// indexed by TutorialAvatarType (DOLL, GIRL) and the skip animation frames.
        /// </summary>
        private static void SetHelpText(TutorialHelpText help, MysteryTutorial tutorial, GameObject baseGo, Image baseImage)
        {
            help.MainTutorial = tutorial;
            help.Base = baseGo;
            help.BaseI = baseImage;
            help.NormalColor = Shown;
            help.NormalBaseColor = Dim;
            help.NormalTextColor = Ink;
            help.UnvisibleColor = Hidden;
            help.UnvisibleBaseColor = DimOff;
            help.MainArrowAlphaColor = ArrowHalf;
            help.AvatarsSprites = new[]
            {
                SizedSprite("TutorialDoll", 330, 500),
                SizedSprite("TutorialGirl", 360, 540),
            };
            SetSerialized(help, "butAnimSkipSprites", new[]
            {
                Sprite("TutorialSkipPressed0"),
                Sprite("TutorialSkipPressed1"),
                Sprite("TutorialSkipPressed2"),
            });
        }

        private static Text HintText(string name, Transform parent, float x, float y, float width, float height)
        {
            Text text = Label(name, parent);
            text.color = Hidden;
            text.raycastTarget = false;
            Rect(text.gameObject, x, y, width, height);
            return text;
        }

        /// <summary>
        /// The Skip button: its click plays the skip frames on its own image, then the tutorial
        /// cancels (MysteryTutorial.SkipTutorial(Image)).
        /// </summary>
        private static Button SkipButton(MysteryTutorial tutorial, Transform parent, out Text label)
        {
            Button skip = Btn("TutorialSkipButton", parent);
            Image image = skip.GetComponent<Image>();
            image.color = Hidden;
            image.sprite = Sprite("TutorialSkip");
            skip.onClick.AddPersistentListener(tutorial, "SkipTutorial", image);
            label = Label("TutorialSkipText", skip.transform, "Skip");
            label.color = Hidden;
            label.raycastTarget = false;
            return skip;
        }

        /// <summary>Eight lights around the window's frame (TutorialHelpText animates eight).</summary>
        private static Image[] FrameLights(string name, Transform parent)
        {
            Transform holder = UI(name + "s", parent).transform;
            var lights = new Image[8];
            for (int i = 0; i < lights.Length; i++)
                lights[i] = Img(name + i, holder, Hidden, false);
            return lights;
        }

        /// <summary>The two bouncing arrows (TutorialHelpText moves two).</summary>
        private static RectTransform[] MovementArrows(string name, Transform parent)
        {
            var arrows = new RectTransform[2];
            for (int i = 0; i < arrows.Length; i++)
            {
                Image arrow = Img(name + i, parent, Shown, false);
                arrows[i] = Rect(arrow.gameObject, i == 0 ? -40 : 40, 0, 30, 30);
            }
            return arrows;
        }
    }
}
