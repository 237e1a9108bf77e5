using System.Collections.Generic;

namespace GameGeneral.Data.JSON
{
    /// <summary>
    /// Medallion forces from forces.json, keyed by medallion item type id.
    /// </summary>
    public class ItemForcesData
    {
        public readonly Dictionary<int, ItemForceDesc> Forces = new Dictionary<int, ItemForceDesc>();

        public ItemForcesData()
        {
            Forces.Clear();
        }

        /// <summary>
        /// Returns null for an unknown id, so callers must check the result.
        /// </summary>
        public ItemForceDesc GetItemForce(int itemTypeId)
        {
            ItemForceDesc result;
            return Forces.TryGetValue(itemTypeId, out result) ? result : null;
        }
    }
}
