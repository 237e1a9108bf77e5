using UnityEngine;

namespace MysteryMatch.MedForces
{
    /// <summary>
    /// One aura around the medallion; BoardMedallion shows at most one at a time.
    /// </summary>
    public class MedAuraDecor : MonoBehaviour
    {
        public bool Visible
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }
    }
}
