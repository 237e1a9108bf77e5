using System.Globalization;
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
    }
}
