using System;
using MysteryMatch;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The misty way: a panel (closed at first) with MistMap, its grid, background and avatar
    /// parent, and the prefabs it instantiates: the tile (MistMapTile with a collider for the
    /// click, "MistMapTile_X_Y" once placed), the road pieces indexed by MistMapRoadType, the
    /// level place, its road stubs indexed by MistLocRoadType, the decors and the avatar.
    /// </summary>
    public static partial class MapSceneBuilder
    {
        /// <summary>
        /// Decor kinds a mist file's "decorType" can pick (0..Length-1).
        /// </summary>
        private static readonly string[] MistDecorNames = { "Decor_Lantern", "Decor_Stones", "Decor_Tree" };

        private static void BuildMistMap(SceneContext ctx, MapScreen screen, Transform content)
        {
            GameObject panelGo = UI("MistyWayPanel", content);
            var mist = panelGo.AddComponent<MistMap>();
            mist.MapScreenRef = screen;
            Transform t = panelGo.transform;

            mist.BackgroundPanel = UI("MistBackground", t);
            mist.BackgroundPanel.AddComponent<Image>().sprite = Sprite("MistBackground");
            Label("MistTitle", t, "Misty way");
            GameObject view = UI("MistView", t);
            mist.GridPanel = UI("MistGrid", view.transform);
            mist.AvatarParent = UI("MistAvatarParent", view.transform);
            Btn("MistCloseButton", t, screen, "OnCloseMistyWayClick");

            Transform holder = ctx.Prefabs;
            mist.MistMapTilePrefab = MistTilePrefab(holder);
            mist.MistMapAvatarPrefab = Prefab("MistMapAvatar", holder, typeof(RectTransform));
            mist.MistMapAvatarPrefab.AddComponent<Image>().sprite = Sprite("MistGirl");

            screen.MistyWayPanel = panelGo;
            screen.MistMapRef = mist;
            panelGo.SetActive(false);
        }

        private static GameObject MistTilePrefab(Transform holder)
        {
            GameObject prefab = Prefab("MistMapTile", holder, typeof(RectTransform));
            prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
            var tile = prefab.AddComponent<MistMapTile>();
            // OnMouseUp needs a collider in Unity.
            prefab.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
            prefab.AddComponent<Text>();
            prefab.AddComponent<MistTileCaption>();

            Transform t = prefab.transform;
            tile.RoadSpriteParent = UI("Road", t);
            tile.LocBaseSpriteParent = UI("LocBase", t);
            tile.LocRoadParent = UI("LocationRoad", t);
            tile.LocDecorParent = UI("LocationDecor", t);
            tile.AvatarSpriteParent = UI("AvatarSlot", t);
            tile.ProgressStarImages = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                tile.ProgressStarImages[i] = UI("TileStar" + (i + 1), t);
                tile.ProgressStarImages[i].AddComponent<Image>().sprite = Sprite("Star");
                tile.ProgressStarImages[i].SetActive(false);
            }

            tile.CrossroadsPrefabs = PiecePrefabs(holder, Enum.GetNames(typeof(MistMapRoadType)));
            tile.LocationBasePrefab = PiecePrefabs(holder, new[] { "LocationBase" })[0];
            tile.LocRoadPrefabs = PiecePrefabs(holder, Enum.GetNames(typeof(MistLocRoadType)));
            tile.LocDecorPrefabs = PiecePrefabs(holder, MistDecorNames);
            return prefab;
        }

        /// <summary>
        /// One blank sprite prefab per name, in the order given (enum order for the road kinds,
        /// whose values index the arrays).
        /// </summary>
        private static GameObject[] PiecePrefabs(Transform holder, string[] names)
        {
            var prefabs = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                prefabs[i] = Prefab(names[i], holder, typeof(RectTransform));
                prefabs[i].AddComponent<Image>().sprite = Sprite(names[i]);
            }
            return prefabs;
        }
    }
}
