using System.Globalization;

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
    }
}
