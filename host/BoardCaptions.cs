using MysteryMatch;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Names the bag's run-time objects so that a player's command can address them, and writes
    /// what their icons would show into a caption: a shop lot becomes "ShopLot_CLAW" with its buy
    /// button "Buy_CLAW" and its caption the lot's name; a storage slot becomes "BoostersSlot1"
    /// (the tab from its content's name "BoostersBagContent", numbered from 1) and an equip slot keeps FixedName;
    /// a slot's caption is the item it holds. Runs after the frame's updates.
    /// </summary>
    public class BagCaption : MonoBehaviour
    {
        /// <summary>The name an equip slot keeps; empty for storage slots and shop lots.</summary>
        public string FixedName;
        public Text Caption;

        public const string BagContentSuffix = "BagContent";

        private void LateUpdate()
        {
            InventoryItem lot = GetComponent<InventoryItem>();
            if (lot != null)
            {
                if (lot.Type == ItemType.NONE)
                    return;
                gameObject.name = "ShopLot_" + lot.Type;
                if (lot.BuyB != null)
                    lot.BuyB.gameObject.name = "Buy_" + lot.Type;
                SetCaption(lot.ItemDescName);
                return;
            }

            InventorySlot slot = GetComponent<InventorySlot>();
            if (slot == null)
                return;
            if (!string.IsNullOrEmpty(FixedName))
            {
                gameObject.name = FixedName;
            }
            else if (transform.parent != null)
            {
                string tab = transform.parent.name;
                if (tab.EndsWith(BagContentSuffix))
                    tab = tab.Substring(0, tab.Length - BagContentSuffix.Length);
                gameObject.name = tab + "Slot" + (slot.SlotNo + 1);
            }
            SetCaption(slot.IsSlotActive && slot.Type != ItemType.NONE ? slot.Type.ToString() : string.Empty);
        }

        private void SetCaption(string text)
        {
            if (Caption != null)
                Caption.text = text;
        }
    }

    /// <summary>
    /// Writes the medallion's colour and charge into a caption, as its gems would show them.
    /// </summary>
    public class MedallionCaption : MonoBehaviour
    {
        public BoardMedallion Medallion;
        public Text Caption;

        private void LateUpdate()
        {
            if (Medallion == null || Caption == null)
                return;
            Caption.text = Medallion.CurrentColor + ", charge " + Medallion.ChargeValue + "/" + BoardMedallion.MAX_CHARGE;
        }
    }

    /// <summary>
    /// Writes the name of the sprite an image shows into a caption (a toggle's on/off look).
    /// </summary>
    public class SpriteCaption : MonoBehaviour
    {
        public Image Source;
        public Text Caption;

        private void LateUpdate()
        {
            if (Source == null || Caption == null)
                return;
            Caption.text = Source.sprite != null ? Source.sprite.name : string.Empty;
        }
    }
}
