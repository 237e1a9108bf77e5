using System;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;
using static Host.TutorialSceneBuilder;

namespace Host
{
    /// <summary>
    /// The tutorial's stencil ("trafaret"): TutorialTrafaret with one TrafaretUI overlay per
    /// TrafaretType but NONE (indexed by the enum value), the blockers over the medallion and the
    /// three booster slots, the frame switcher by screen aspect, and the field: a cell prefab
    /// (SpriteRenderer + TrafaretFieldCell with its shadow pieces and four light sprites) that
    /// TutorialTrafaret.Start copies 11x11 times under a root at world origin, one unit apart,
    /// so cell (x, y) lies on the board's tile (x, y).
    /// </summary>
    public static class TutorialTrafaretBuilder
    {
        private const int LightImages = 4;

        public static TutorialTrafaret Build(SceneContext ctx, MysteryTutorial tutorial, Transform panel)
        {
            var trafaret = UI("TutorialTrafaret", panel).AddComponent<TutorialTrafaret>();
            trafaret.MainTutorial = tutorial;
            trafaret.NormalTrafaretColor = Dim;
            trafaret.UnvisibleTrafaretColor = DimOff;

            // Overlays, in TrafaretType order; NONE (the last value) has none.
            var overlays = new TrafaretUI[(int)TrafaretType.NONE];
            foreach (TrafaretType type in Enum.GetValues(typeof(TrafaretType)))
            {
                if (type == TrafaretType.NONE)
                    continue;
                overlays[(int)type] = Overlay("Trafaret_" + type, trafaret.transform);
            }
            trafaret.Trafarets = overlays;

            // Medallion, upper, middle and lower booster slot: the stencil lets clicks through
            // (raycastTarget false) where the player has to act.
            Transform blockers = UI("TrafaretBlockers", trafaret.transform).transform;
            trafaret.Blockers = new[]
            {
                Img("BlockerMedallion", blockers, DimOff, false),
                Img("BlockerBoosterUp", blockers, DimOff, false),
                Img("BlockerBoosterMiddle", blockers, DimOff, false),
                Img("BlockerBoosterDown", blockers, DimOff, false),
            };

            // The field's frame for the screen's aspect: the switcher enables one of eight frames
            // and then switches itself off, so it sits beside them, not above them.
            Transform frames = UI("TrafaretFieldFrames", trafaret.transform).transform;
            var aspects = new GameObject[8];
            for (int i = 0; i < aspects.Length; i++)
            {
                aspects[i] = Go("TrafaretFieldFrame" + i, frames, typeof(SpriteRenderer));
                aspects[i].GetComponent<SpriteRenderer>().color = DimOff;
                aspects[i].SetActive(false);
            }
            var changer = Go("TrafaretFrameChanger", trafaret.transform).AddComponent<ChangerFieldTrafaret>();
            changer.AsppectRatios = aspects;

            trafaret.FieldCell = FieldCellPrefab(ctx.Prefabs);
            // World space, where LevelBoard puts tile (x, y) at (x, y).
            var root = Go("TutorialFieldTrafaret");
            root.transform.position = Vector3.zero;
            trafaret.RootToFieldTraf = root.transform;
            return trafaret;
        }

        /// <summary>
        /// An overlay for one stencil kind: hard and soft shadows faded in and out, and four light
        /// images pulsed at its corners. Off until a hint shows it.
        /// </summary>
        private static TrafaretUI Overlay(string name, Transform parent)
        {
            GameObject go = UI(name, parent);
            var overlay = go.AddComponent<TrafaretUI>();
            overlay.IsAnimStatic = false;
            overlay.HardShadows = new[]
            {
                Img(name + "_HardShadowLeft", go.transform, DimOff, false),
                Img(name + "_HardShadowRight", go.transform, DimOff, false),
            };
            overlay.SoftShadows = new[]
            {
                Img(name + "_SoftShadowTop", go.transform, DimOff, false),
                Img(name + "_SoftShadowBottom", go.transform, DimOff, false),
            };
            overlay.LightImgs = new Image[LightImages];
            for (int i = 0; i < LightImages; i++)
                overlay.LightImgs[i] = Img(name + "_Light" + i, go.transform, Hidden, false);
            go.SetActive(false);
            return overlay;
        }

        /// <summary>
        /// The cell prefab. Its own sprite dims the cell; the corner, border, inner-corner and
        /// open pieces shade the edges of an opening; OpenLightGo's four sprites pulse on an
        /// opening.
        /// </summary>
        private static GameObject FieldCellPrefab(Transform holder)
        {
            GameObject go = Prefab("TrafaretFieldCell", holder, typeof(SpriteRenderer), typeof(TrafaretFieldCell));
            var sprite = go.GetComponent<SpriteRenderer>();
            sprite.sprite = Sprite("TrafaretCell");
            sprite.color = DimOff;
            var cell = go.GetComponent<TrafaretFieldCell>();
            cell.NormalColor = Shown;
            cell.UnvisibleColor = Hidden;

            cell.CornersGo = Pieces("Corner", go.transform, 4);
            cell.BordersGo = Pieces("Border", go.transform, 4);
            cell.InnerOutCornersGo = Pieces("InnerOutCorner", go.transform, 4);
            cell.InnerInCornersGo = Pieces("InnerInCorner", go.transform, 4);

            // Open towards the left, right, up and down neighbour, each of two pieces.
            cell.OpensGo = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                cell.OpensGo[i] = Go("Opens" + i, go.transform);
                Pieces("OpenPiece", cell.OpensGo[i].transform, 2);
                cell.OpensGo[i].SetActive(false);
            }
            cell.OpenGo = Go("Open", go.transform);
            Pieces("OpenPiece", cell.OpenGo.transform, 4);
            cell.OpenGo.SetActive(false);
            cell.OpenLightGo = Go("OpenLight", go.transform);
            GameObject[] lights = Pieces("Light", cell.OpenLightGo.transform, 4);
            foreach (GameObject light in lights)
                light.GetComponent<SpriteRenderer>().color = Hidden;
            cell.OpenLightGo.SetActive(false);

            // Filled again by the cell's Awake; set here so that nothing else fills them.
            cell.MyGO = go;
            cell.MySpriteRend = sprite;
            cell.Corners = Renderers(cell.CornersGo);
            cell.Borders = Renderers(cell.BordersGo);
            cell.InnerOutCorners = Renderers(cell.InnerOutCornersGo);
            cell.InnerInCorners = Renderers(cell.InnerInCornersGo);
            return go;
        }

        private static GameObject[] Pieces(string name, Transform parent, int count)
        {
            var pieces = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                pieces[i] = Go(name + i, parent, typeof(SpriteRenderer));
                var renderer = pieces[i].GetComponent<SpriteRenderer>();
                renderer.sprite = Sprite("Trafaret" + name);
                renderer.color = DimOff;
                if (parent.gameObject.GetComponent<TrafaretFieldCell>() != null)
                    pieces[i].SetActive(false);
            }
            return pieces;
        }

        private static SpriteRenderer[] Renderers(GameObject[] gos)
        {
            return Array.ConvertAll(gos, g => g.GetComponent<SpriteRenderer>());
        }
    }
}
