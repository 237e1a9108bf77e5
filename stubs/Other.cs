// Stand-ins for the non-Unity code the game names: BansheeGz BG Curve's cursor component
// (BGCcCursor, a point moved along a spline by the ratio of its distance), and the Facebook SDK
// (Facebook.Unity) and AppMetrica helper (MetricaUtil) namespaces, which the game only imports;
// each of those two holds one empty placeholder type so the using lines compile.
using UnityEngine;

namespace BansheeGz.BGSpline.Components
{
    /// <summary>
    /// DistanceRatio (0..1) is only kept; there is no spline to move along.
    /// </summary>
    public class BGCcCursor : MonoBehaviour
    {
        private float mDistanceRatio;

        public float DistanceRatio
        {
            get { return mDistanceRatio; }
            set { mDistanceRatio = Mathf.Clamp01(value); }
        }
    }
}

namespace Facebook.Unity
{
    /// <summary>
    /// Placeholder for the Facebook SDK's entry class; nothing of it is used.
    /// </summary>
    public static class FB
    {
    }
}

namespace MetricaUtil
{
    /// <summary>
    /// Placeholder for the AppMetrica helper namespace; nothing of it is used.
    /// </summary>
    public static class MetricaPlaceholder
    {
    }
}
