using System.Collections.Generic;
using MysteryMatch;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Captions for what the tutorial's art would show: the stencil (its overlay with the light's
    /// pulse, the board's dimmed and open cells) and the avatars of the tooltip and the dialog.
    /// Display stand-ins only, like MapCaption: nothing of the game reads them.
    /// </summary>
    public static class TutorialCaptions
    {
        public static void Attach(TutorialTrafaret trafaret, TutorialTooltip tooltip, TutorialDialog dialog)
        {
            MapCaption.Attach(UI("TrafaretLabel", trafaret.transform), () => Stencil(trafaret));
            MapCaption.Attach(UI("TooltipAvatarLabel", tooltip.TooltipW.transform), () =>
                MapCaption.Visible(tooltip.TooltipW.AvatarI) ? Avatar(tooltip.TooltipW.AvatarI.sprite) : null);
            MapCaption.Attach(UI("DialogAvatarsLabel", dialog.transform), () => Speakers(dialog));
        }

        /// <summary>
        /// "BUSTER_UP light 80%" or "FIELD, board dimmed but C3 D3": the overlays on, and the in-board cells that
        /// the stencil leaves undimmed while it dims the others.
        /// </summary>
        private static string Stencil(TutorialTrafaret trafaret)
        {
            var parts = new List<string>();
            foreach (TrafaretUI overlay in trafaret.Trafarets)
            {
                if (overlay == null || !overlay.gameObject.activeSelf)
                    continue;
                float light = overlay.LightImgs[0].color.a;
                parts.Add(overlay.name.Replace("Trafaret_", string.Empty) + (light > 0f ? " light " + Mathf.RoundToInt(light * 100) + "%" : string.Empty));
            }
            LevelBoard board = trafaret.LevelB;
            var open = new List<string>();
            int dimmed = 0;
            foreach (TrafaretFieldCell cell in trafaret.RootToFieldTraf.GetComponentsInChildren<TrafaretFieldCell>())
            {
                if (board == null || cell.X >= board.Width || cell.Y >= board.Height)
                    continue;
                if (cell.MySpriteRend.color.a >= 0.3f)
                    dimmed++;
                else
                    open.Add(cell.MyCellType.ToString());
            }
            if (dimmed > 0)
                parts.Add("board dimmed" + (open.Count > 0 ? " but " + string.Join(" ", open) : string.Empty));
            return string.Join(", ", parts);
        }

        /// <summary>
        /// The avatars slid into the dialog window, the one drawn in front first.
        /// </summary>
        private static string Speakers(TutorialDialog dialog)
        {
            foreach (TutorialDialogWindow window in dialog.DialogW)
            {
                if (!window.gameObject.activeInHierarchy)
                    continue;
                bool girl = window.GirlI.rectTransform.anchoredPosition.x > -700f;
                bool doll = window.DollI.rectTransform.anchoredPosition.x < 700f;
                // The doll sits in the window while it is in front, behind it otherwise.
                bool dollInFront = window.DollT.parent == window.transform;
                var names = new List<string>();
                if (girl)
                    names.Add("girl");
                if (doll)
                    names.Insert(dollInFront ? 0 : names.Count, "doll");
                return string.Join(", ", names);
            }
            return null;
        }

        private static string Avatar(Sprite sprite)
        {
            return MapCaption.SpriteName(sprite).Replace("Tutorial", string.Empty).ToLowerInvariant();
        }
    }
}
