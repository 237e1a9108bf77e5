/*
 * Plain data for one item type; a ShopTabType of -1 means no shop tab.
 */
namespace MysteryMatch
{
    public class ItemTypeDesc
    {
        public int ItemTypeId;
        public string ItemTypeName;
        public int ShopStackAmount;
        public int ShopStackPrice;
        public int ShopTabType = -1;
    }
}
