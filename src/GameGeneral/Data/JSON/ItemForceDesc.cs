using System.Collections.Generic;

namespace GameGeneral.Data.JSON
{
    /// <summary>
    /// The force of one medallion item type: an effect list per charge value 1..3.
    /// </summary>
    public class ItemForceDesc
    {
        public int ItemTypeId;
        public readonly Dictionary<int, List<MedEffectDesc>> ChargeEffects = new Dictionary<int, List<MedEffectDesc>>();

        /// <summary>
        /// A charge value without an entry gives an empty list.
        /// </summary>
        public List<MedEffectDesc> GetEffectsList(int chargeValue)
        {
            List<MedEffectDesc> result;
            return ChargeEffects.TryGetValue(chargeValue, out result) ? result : new List<MedEffectDesc>();
        }
    }
}
