using System.Collections.Generic;

namespace MysteryMatch.MedForces
{
    /// <summary>
    /// Small helpers shared by the medallion effects.
    /// </summary>
    public static class MedEffectHelpers
    {
        /// <summary>
        /// Returns a random candidate colour other than given, or given when there is none.
        /// </summary>
        public static int GetColorExcludingGiven(LinkedList<int> candidates, int given)
        {
            List<int> allowed = new List<int>(candidates.Count);
            foreach (int color in candidates)
            {
                if (color != given)
                {
                    allowed.Add(color);
                }
            }

            if (allowed.Count < 1)
            {
                return given;
            }

            return allowed[UnityEngine.Random.Range(0, allowed.Count)];
        }
    }
}
