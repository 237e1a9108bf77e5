/*
 * Unity asset describing one item type: its id, display name, stack limit (default 999), inventory
 * sprite and usage cooldown.
 */
using UnityEngine;

namespace GameStaticData
{
    [CreateAssetMenu]
    public class MysteryItemType : ScriptableObject
    {
        public ItemType ItemTypeId = ItemType.NONE;
        public string ItemTypeName = "Noname";
        public int MaxStackCount = 999;
        public Sprite InventorySprite;
        public int UsageCooldown;
    }
}
