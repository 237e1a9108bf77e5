/*
 * Parses item type definitions from JSON text with LitJson. For each node in the itemTypes array,
 * it copies the id, name, stack count and stack price into an ItemTypeDesc and stores it in
 * ItemTypesData.ItemTypes, keyed by id.
 */
using LitJson;
using MysteryGeneral;

namespace MysteryMatch
{
    public class ItemTypesJsonHelper
    {
        public static ItemTypesData ParseItemTypesData(string rawText)
        {
            var rootNode = JsonMapper.ToObject(rawText);

            var itemTypesData = new ItemTypesData();

            var itemNodes = rootNode["itemTypes"];

            for (var i = 0; i < itemNodes.Count; i++)
            {
                var itemNodeData = itemNodes[i];

                var it = new ItemTypeDesc();
                it.ItemTypeId = (int) itemNodeData["itemTypeId"];
                it.ItemTypeName = (string) itemNodeData["itemTypeName"];
                it.ShopStackAmount = (int) itemNodeData["stackCount"];
                it.ShopStackPrice = (int) itemNodeData["stackPrice"];

                // A missing shopTab key gives -1, which keeps the item out of every shop tab.
                it.ShopTabType = itemNodeData.Keys.Contains("shopTab")
                    ? (int) itemNodeData["shopTab"]
                    : -1;

                Utils.MyLog.AddLog("[GameStaticData] Loaded item type: " + it.ItemTypeId + " - " + it.ItemTypeName);

                // A repeated id replaces the earlier entry.
                itemTypesData.ItemTypes[it.ItemTypeId] = it;
            }

            return itemTypesData;
        }
    }
}
