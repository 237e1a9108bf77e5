/*
 * Holds item type descriptions keyed by integer id with a lookup that returns null for unknown
 * ids, and orders map level records by ascending LevelId so they can be sorted.
 */
using System.Collections.Generic;
using GameGeneral.Data.JSON;

namespace MysteryMatch
{
    public class ItemTypesData
    {
        public readonly Dictionary<int, ItemTypeDesc> ItemTypes = new Dictionary<int, ItemTypeDesc>();

        public ItemTypesData()
        {
            ItemTypes.Clear();
        }

        public ItemTypeDesc GetItemTypeDesc(int itemTypeId)
        {
            ItemTypeDesc foundItemTypeDesc;
            // An id absent from the dictionary yields null rather than throwing, so callers must
            // check the result.
            return ItemTypes.TryGetValue(itemTypeId, out foundItemTypeDesc) ? foundItemTypeDesc : null;
        }
    }

    class MapLevelInfoComparer<T> : IComparer<T> where T : MapLevelInfo
    {
        public int Compare(T n1, T n2)
        {
            if (n1.LevelId < n2.LevelId)
                return -1;
            if (n1.LevelId > n2.LevelId)
                return 1;

            return 0;
        }
    }
}
