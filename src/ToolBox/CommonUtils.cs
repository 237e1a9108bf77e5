using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MysteryMatch;
using UnityEngine;
using Utils;

namespace ToolBox
{
    /// <summary>
    /// Small helpers shared across the game.
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// Trail rotations toward a tile above and below.
        /// </summary>
        public static readonly Vector3 ROT_TOP = new Vector3(0f, 0f, 90f);
        public static readonly Vector3 ROT_BOTTOM = new Vector3(0f, 0f, -90f);
        public static readonly Vector3 ROT_RIGHT = new Vector3(0f, 0f, 0f);
        public static readonly Vector3 ROT_LEFT = new Vector3(0f, 0f, 180f);

        /// <summary>
        /// The integer in s, or defaultValue when s is not one ("abc" gives 0).
        /// </summary>
        public static int ParseIntSafe(this string s, int defaultValue = 0)
        {
            int result;
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        /// <summary>
        /// A pooled instance of the prefab placed as a child of parent at its origin.
        /// </summary>
        public static GameObject CreateAndAddChildObject(GameObject parent, GameObject prefab)
        {
            GameObject child = ResourceManager.Instance.GetObject(prefab);
            if (child == null)
            {
                return null;
            }
            child.transform.SetParent(parent.transform, false);
            child.transform.localPosition = Vector3.zero;
            child.transform.localScale = Vector3.one;
            return child;
        }

        /// <summary>
        /// Destroys every child of parent.
        /// </summary>
        public static void DeleteAllChildren(GameObject parent)
        {
            for (int i = parent.transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(parent.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// The float in s (invariant culture), or defaultValue when s is not one.
        /// </summary>
        public static float ParseFloatSafe(this string s, float defaultValue = 0f)
        {
            float result;
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static float ParseFloatClamp(string s, float min, float max)
        {
            return Mathf.Clamp(ParseFloatSafe(s, min), min, max);
        }

        /// <summary>
        /// The whole part of value, plus one with a chance equal to its fraction: 2.3 gives 3 three
        /// times in ten.
        /// </summary>
        public static int ComputeRandomizedFromFloat(float value)
        {
            int whole = Mathf.FloorToInt(value);
            return UnityEngine.Random.Range(0f, 1f) < value - whole ? whole + 1 : whole;
        }

        /// <summary>
        /// Adds to target the items of source it does not hold yet.
        /// </summary>
        public static void FastUnion<T>(List<T> target, List<T> source)
        {
            HashSet<T> present = new HashSet<T>(target);
            foreach (T item in source)
            {
                if (present.Add(item))
                {
                    target.Add(item);
                }
            }
        }

        /// <summary>
        /// "/Levels/001.json" gives "001".
        /// </summary>
        public static string GetShortLevelNameFromFullPath(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// Gem colours keep their own colour style; lightning bonuses take FM_LIGHTING, the other
        /// bonuses FM_BOOM, anything else FLOAT_MESSAGE_GOOD.
        /// </summary>
        public static FloatMessageType GetMsgTypeFromPieceValue(this GamePiece.MatchValueType value)
        {
            switch (value)
            {
                case GamePiece.MatchValueType.LightningHorz:
                case GamePiece.MatchValueType.LightningVert:
                case GamePiece.MatchValueType.Lightning:
                    return FloatMessageType.FM_LIGHTING;
                case GamePiece.MatchValueType.ColorBomb:
                case GamePiece.MatchValueType.Boom:
                case GamePiece.MatchValueType.ColorBombBoom:
                case GamePiece.MatchValueType.MegaColorBombBoom:
                    return FloatMessageType.FM_BOOM;
            }
            return GamePiece.IsGemIndexValid((int)value) ? (FloatMessageType)value : FloatMessageType.FLOAT_MESSAGE_GOOD;
        }

        /// <summary>
        /// A world position as fractions (0..1) of the main camera's view.
        /// </summary>
        public static Vector2 WorldToCanvasPosition(Vector3 worldPos)
        {
            Camera cam = Camera.main;
            float halfHeight = cam.orthographicSize;
            float halfWidth = halfHeight * cam.aspect;
            Vector3 camPos = cam.transform.position;
            return new Vector2((worldPos.x - camPos.x) / (2f * halfWidth) + 0.5f, (worldPos.y - camPos.y) / (2f * halfHeight) + 0.5f);
        }

        /// <summary>
        /// The trail's rotation for a piece flying from one tile toward another.
        /// </summary>
        public static Vector3 GetTrailRotation(BoardTile from, BoardTile to)
        {
            int dx = to.X - from.X;
            int dy = to.Y - from.Y;
            if (Mathf.Abs(dy) > Mathf.Abs(dx))
            {
                return dy > 0 ? ROT_TOP : ROT_BOTTOM;
            }
            return dx < 0 ? ROT_LEFT : ROT_RIGHT;
        }

        /// <summary>
        /// Returns every child of parent to the pool.
        /// </summary>
        public static void ReleaseAllChildren(GameObject parent)
        {
            for (int i = parent.transform.childCount - 1; i >= 0; i--)
            {
                ResourceManager.Instance.ReleaseObject(parent.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Total length of the animator's clips at its speed; the length is logged.
        /// </summary>
        public static float TraceAnimationLength(Animator anim)
        {
            float length = ClipsLength(anim);
            if (anim.speed > 0f)
            {
                length /= anim.speed;
            }
            MyLog.AddLog("Animation length: " + length);
            return length;
        }

        /// <summary>
        /// Total clip length of the first Animator on go (or, with inChildren, below it); 0 with none.
        /// </summary>
        public static float GetFirstAnimatorAnimationsLength(GameObject go, bool inChildren = false)
        {
            if (go == null)
            {
                return 0f;
            }
            Animator anim = inChildren ? go.GetComponentInChildren<Animator>() : go.GetComponent<Animator>();
            return anim == null ? 0f : ClipsLength(anim);
        }

        private static float ClipsLength(Animator anim)
        {
            float length = 0f;
            RuntimeAnimatorController controller = anim.runtimeAnimatorController;
            if (controller != null)
            {
                foreach (AnimationClip clip in controller.animationClips)
                {
                    length += clip.length;
                }
            }
            return length;
        }

        public static void SetSpritesSortingLayer(GameObject go, string layerName)
        {
            foreach (SpriteRenderer sr in go.GetComponentsInChildren<SpriteRenderer>(true))
            {
                sr.sortingLayerName = layerName;
            }
        }

        public static void SetSpritesOrder(GameObject go, int order)
        {
            foreach (SpriteRenderer sr in go.GetComponentsInChildren<SpriteRenderer>(true))
            {
                sr.sortingOrder = order;
            }
        }

        /// <summary>
        /// Tells the tutorial panel that the player did the action.
        /// </summary>
        public static void TriggerTutAction(MysteryTutorial tutorial, TutorialActionType action)
        {
            if (tutorial != null && tutorial.OnTutorialActionComplete != null)
            {
                tutorial.OnTutorialActionComplete(action);
            }
        }
    }
}
