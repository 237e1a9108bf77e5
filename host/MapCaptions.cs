using System;
using System.Collections.Generic;
using System.Text;
using MysteryMatch;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The printer shows texts only. These captions put into words what the map's art would show
    /// (sprites, their alpha, active star objects, the avatar's place), read each frame from the
    /// visible objects. They are display stand-ins only: nothing of the game reads them.
    /// </summary>
    public class MapCaption : MonoBehaviour
    {
        private Func<string> mSource;
        private Text mText;

        /// <summary>
        /// A Text on the object, refreshed after every frame's updates from the source.
        /// </summary>
        public static Text Attach(GameObject go, Func<string> source)
        {
            Text text = go.GetComponent<Text>() ?? go.AddComponent<Text>();
            MapCaption caption = go.AddComponent<MapCaption>();
            caption.mSource = source;
            caption.mText = text;
            return text;
        }

        private void OnEnable()
        {
            Refresh();
        }

        private void LateUpdate()
        {
            Refresh();
        }

        private void Refresh()
        {
            if (mSource == null || mText == null)
                return;
            try
            {
                mText.text = mSource() ?? string.Empty;
            }
            catch (Exception)
            {
                // A half-built or destroyed source shows nothing rather than breaking the frame.
                mText.text = string.Empty;
            }
        }

        #region shared wording
        public static bool Visible(SpriteRenderer sr)
        {
            return sr != null && sr.gameObject.activeInHierarchy && sr.color.a >= 0.5f;
        }

        public static bool Visible(Graphic g)
        {
            return g != null && g.gameObject.activeInHierarchy && g.enabled && g.color.a >= 0.5f;
        }

        /// <summary>
        /// "★★☆" from the star objects that are on.
        /// </summary>
        public static string Stars(GameObject[] stars)
        {
            var sb = new StringBuilder();
            foreach (GameObject star in stars)
                sb.Append(star != null && star.activeInHierarchy ? '★' : '☆');
            return sb.ToString();
        }

        public static string SpriteName(Sprite sprite)
        {
            return sprite == null ? string.Empty : sprite.name;
        }

        /// <summary>
        /// The name a clone shows, without Unity's "(Clone)" suffix.
        /// </summary>
        public static string PrefabName(GameObject go)
        {
            return go.name.Replace("(Clone)", string.Empty);
        }
        #endregion
    }

    /// <summary>
    /// On the medallion element prefab: the medallion its icon shows.
    /// </summary>
    public class ForceElementCaption : MonoBehaviour
    {
        private void LateUpdate()
        {
            ForceElement element = GetComponentInParent<ForceElement>();
            Text text = GetComponent<Text>();
            if (element != null && text != null && element.MyIcon != null)
                text.text = MapCaption.SpriteName(element.MyIcon.sprite);
        }
    }

    /// <summary>
    /// On the misty way tile prefab: what lies on the tile (road piece, level place with its sign
    /// and stars, decor) and the avatar when the grid is centred on the tile. Empty tiles show
    /// nothing.
    /// </summary>
    public class MistTileCaption : MonoBehaviour
    {
        private void LateUpdate()
        {
            MistMapTile tile = GetComponentInParent<MistMapTile>();
            Text text = GetComponent<Text>();
            if (tile == null || text == null)
                return;

            var parts = new List<string>();
            AddChildren(parts, tile.RoadSpriteParent, "road ");
            AddChildren(parts, tile.LocBaseSpriteParent, string.Empty);
            if (tile.LocBaseSpriteParent != null && tile.LocBaseSpriteParent.transform.childCount > 0)
            {
                if (!string.IsNullOrEmpty(tile.LocLevelName))
                    parts.Add("level " + tile.LocLevelName + " " + MapCaption.Stars(tile.ProgressStarImages));
            }
            AddChildren(parts, tile.LocRoadParent, string.Empty);
            AddChildren(parts, tile.LocDecorParent, string.Empty);

            // The avatar stands in the middle of the view; the grid is panned to put a tile there.
            Transform grid = tile.transform.parent;
            if (grid != null)
            {
                Vector3 p = grid.localPosition;
                float cx = -100 - (tile.X - 10) * 200;
                float cy = -100 - (tile.Y - 10) * 200;
                if (Mathf.Abs(p.x - cx) < 100f && Mathf.Abs(p.y - cy) < 100f)
                    parts.Add("<avatar>");
            }
            text.text = parts.Count == 0 ? string.Empty : "tile " + tile.X + "," + tile.Y + ": " + string.Join(" ", parts);
        }

        private static void AddChildren(List<string> parts, GameObject parent, string prefix)
        {
            if (parent == null)
                return;
            for (int i = 0; i < parent.transform.childCount; i++)
                parts.Add(prefix + MapCaption.PrefabName(parent.transform.GetChild(i).gameObject));
        }
    }
}
