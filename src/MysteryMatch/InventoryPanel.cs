/*
 * Wraps a MysteryInventory shop view for the board screen and keeps it in step with the current
 * player profile. The first time Visible turns true, InitInventory builds the shop tabs and their
 * items from the map's item type data, restores the booster and item slots saved in the profile,
 * and subscribes to dust and crystal changes. Later shows only reactivate the background.
 * Purchases pass through TryToBuyItemHandle, which checks and deducts dust, and closing the
 * inventory from its own UI refreshes the board's booster slots.
 */
using GameGeneral.Managers;
using LitJson;
using ToolBox;
using UnityEngine;
using Utils;

namespace MysteryMatch
{
    public class InventoryPanel : MonoBehaviour
    {
        public MysteryInventory Inventory;
        /// <summary>
        /// Set after the first InitInventory call, so event subscriptions and shop items are added
        /// only once.
        /// </summary>
        protected bool mInventoryInitCompleted;

        public BoardScreen GameBoardScreen;

        protected bool mVisible;

        /// <summary>
        /// Read through the board's controller each time, so it is null after the profile has been
        /// reset.
        /// </summary>
        public PlayerProfile CurrentPlayerProfile
        {
            get { return GameBoardScreen.GameController.CurrentProfile; }
        }

        protected void ShowInventory()
        {
            Inventory.InventoryBGGO.SetActive(true);

            if (!mInventoryInitCompleted)
            {
                InitInventory();
                mInventoryInitCompleted = true;
            }

            // The tutorial panel is told on every show, not only the first.
            GameBoardScreen.TutorialPanel.OnOpenShop();
        }

        protected void HideInventory()
        {
            Inventory.InventoryBGGO.SetActive(false);
        }

        protected void InitInventory()
        {
            // These handlers are attached inside the one-time init, so each is subscribed once.
            Inventory.OnHide += OnInventoryHide;
            Inventory.TryToBuyItem += TryToBuyItemHandle;

            Inventory.Init(8, MysteryInventory.ShopTabType.SHARE);
            Inventory.Init(5, MysteryInventory.ShopTabType.BOOSTERS);
            Inventory.Init(8, MysteryInventory.ShopTabType.CRYSTALS);
            Inventory.Init(8, MysteryInventory.ShopTabType.FOLIANT);
            Inventory.Init(7, MysteryInventory.ShopTabType.ITEMS);

            Inventory.Init(5, MysteryInventory.ShopTabType.BONUS_RUNES);

            foreach (var keyValItem in GameBoardScreen.GameMapScreen.GetItemTypesData().ItemTypes)
            {
                var itemType = (ItemType) keyValItem.Value.ItemTypeId;
                var itemTypeDesc = keyValItem.Value;

                // Item types whose JSON has no shopTab get -1, so they never appear in the shop.
                if (itemTypeDesc.ShopTabType < 0)
                {
                    continue;
                }

                Inventory.AddShopItem((MysteryInventory.ShopTabType) itemTypeDesc.ShopTabType, itemType,
                    itemTypeDesc.ShopStackAmount, itemTypeDesc.ShopStackPrice,
                    LocaleManager.Instance.Resolve(itemTypeDesc.ItemTypeName));
            }

            SwitchTab(MysteryInventory.ShopTabType.BOOSTERS);

            // Restores the three active booster slots, indexes 0 to 2, the same three that
            // CountItemsOfType sums.
            for (var i = 0; i < 3; i++)
            {
                var savedItem = CurrentPlayerProfile.ProfileData.activeSlotsItems[i];
                if (savedItem == (int) ItemType.NONE)
                {
                    continue;
                }

                var savedCount = CurrentPlayerProfile.ProfileData.activeSlotsCounts[i];
                const MysteryInventory.ShopTabType tabType = MysteryInventory.ShopTabType.BOOSTERS;

                var savedItemSlotIndex = i;
                Inventory.RestoreItemToActiveSlot(tabType, savedItemSlotIndex, (ItemType) savedItem, savedCount);

                Utils.MyLog.AddLog("[DEBUG][BOOSTERS][ACTIVE-SLOT] item: " + savedItem + ", slot: " + savedItemSlotIndex + ", count: " + savedCount);
            }

            for (var i = 0; i < CurrentPlayerProfile.ProfileData.saveSlotsItems.Length; i++)
            {
                var savedItem = CurrentPlayerProfile.ProfileData.saveSlotsItems[i];
                
                if (savedItem == (int) ItemType.NONE)
                {
                    continue;
                }
                
                // Only item ids up to 6 are restored into the booster save grid; higher ids are
                // skipped.
                if (savedItem > 6)
                {
                    continue;
                }
                
                var savedCount = CurrentPlayerProfile.ProfileData.saveSlotsCounts[i];
                const MysteryInventory.ShopTabType tabType = MysteryInventory.ShopTabType.BOOSTERS;

                var savedItemSlotIndex = i;

                Inventory.RestoreItemToSaveSlot(tabType, savedItemSlotIndex, (ItemType) savedItem, savedCount);

                Utils.MyLog.AddLog("[DEBUG][BOOSTERS][SAVE-SLOT] item: " + savedItem + ", slot: " + savedItemSlotIndex + ", count: " + savedCount);
            }

            // The items tab as RefreshBoosterSlots saves it: active slot 0, then the save slots.
            for (var i = 0; i < CurrentPlayerProfile.ProfileData.itemsTabItemTypes.Length; i++)
            {
                var savedItem = CurrentPlayerProfile.ProfileData.itemsTabItemTypes[i];
                if (savedItem == (int) ItemType.NONE)
                {
                    continue;
                }

                var savedCount = CurrentPlayerProfile.ProfileData.itemsTabItemCounts[i];
                if (i == 0)
                {
                    Inventory.RestoreItemToActiveSlot(MysteryInventory.ShopTabType.ITEMS, 0, (ItemType) savedItem, savedCount);
                }
                else
                {
                    // Entry 0 fills the items tab's active slot, and entry i fills save slot i -
                    // 1; for example, entry 3 goes to save slot 2.
                    Inventory.RestoreItemToSaveSlot(MysteryInventory.ShopTabType.ITEMS, i - 1, (ItemType) savedItem, savedCount);
                }
            }

            // Labels start from the profile values, and the subscriptions below keep them current
            // afterwards.
            Inventory.DustValueText.text = CurrentPlayerProfile.ProfileData.dustValue.ToString();
            Inventory.CrystalValueText.text = CurrentPlayerProfile.ProfileData.crystalsValue.ToString();

            CurrentPlayerProfile.OnDustValueChanged += OnDustValueChanged;
            CurrentPlayerProfile.OnCrystalsValueChanged += OnCrystalsValueChanged;
            
            MyLog.AddLog("ItemTypes loaded: " + ResourceManager.Instance.ResourceHolder.ItemTypes.Length);
        }

        public void SwitchTab(MysteryInventory.ShopTabType tabType)
        {
            // Turns the background on for the tab switch if it was hidden, then restores its
            // previous state, so switching tabs never leaves the inventory visible.
            var inventoryWasActive = Inventory.InventoryBGGO.activeSelf;
            if (!inventoryWasActive)
            {
                Inventory.InventoryBGGO.SetActive(true);
            }

            Inventory.OnChangeTab((int) tabType);
            Inventory.TabType = tabType;

            if (!inventoryWasActive)
            {
                Inventory.InventoryBGGO.SetActive(false);
            }
        }

        /// <summary>
        /// Called by the inventory's own hide event: it clears mVisible directly without going
        /// through the Visible setter, then saves the booster slot state back through the board
        /// screen.
        /// </summary>
        private void OnInventoryHide()
        {
            mVisible = false;

            GameBoardScreen.TutorialPanel.OnStartMap();

            GameBoardScreen.RefreshBoosterSlots();

            AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
        }

        public bool Visible
        {
            get { return mVisible; }

            set
            {
                // Setting the same value does nothing, so show and hide run only on a real change.
                if (mVisible == value)
                {
                    return;
                }

                mVisible = value;

                if (mVisible)
                {
                    ShowInventory();
                }
                else
                {
                    HideInventory();
                }
            }
        }

        /// <summary>
        /// Ignores the passed value and reads dust from the profile, updating both the inventory
        /// label and the map label.
        /// </summary>
        protected void OnDustValueChanged(int value)
        {
            Inventory.DustValueText.text = CurrentPlayerProfile.ProfileData.dustValue.ToString();
                   
            GameBoardScreen.GameMapScreen.DustValueText.text = CurrentPlayerProfile.ProfileData.dustValue.ToString();
        }

        protected void OnCrystalsValueChanged(int value)
        {
            Inventory.CrystalValueText.text = CurrentPlayerProfile.ProfileData.crystalsValue.ToString();

            GameBoardScreen.GameMapScreen.CrystalsValueText.text = CurrentPlayerProfile.ProfileData.crystalsValue.ToString();
        }

        /// <summary>
        /// Rejects a purchase that costs more than the current dust and shows a floating message.
        /// For example, with 40 dust, an item priced 50 is refused; with 60 dust, the price is
        /// deducted, leaving 10. Analytics get 0 for a refused buy and 1 for a completed one.
        /// </summary>
        protected bool TryToBuyItemHandle(ItemType targetItemType, int count, int price)
        {
            AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);

            var actualPrice = price;

            if (CurrentPlayerProfile.ProfileData.dustValue < actualPrice)
            {
                GameBoardScreen.AddFloatText(
                    LocaleManager.Instance.Resolve("$NotEnoughDust"),
                    FloatMessageType.FM_NODUST, 1.0f,
                    0.0f, 0.0f, FloatChannelType.CHANNEL_GENERAL);

                if (MysteryAnalytics.Instance != null)
                {
                    MysteryAnalytics.Instance.DTDSoftBuyItemEvent((int) targetItemType, 0);
                }

                return false;
            }

            CurrentPlayerProfile.AddDust(-actualPrice);

            // The tutorial panel hears about a purchase only when it succeeds.
            GameBoardScreen.TutorialPanel.OnActivateActionInShop(targetItemType);

            if (MysteryAnalytics.Instance != null)
            {
                MysteryAnalytics.Instance.DTDSoftBuyItemEvent((int) targetItemType, 1);
            }

            return true;
        }

        /// <summary>
        /// Switches to the BOOSTERS tab first so the slot queries read booster slots; that tab
        /// stays selected afterwards. Matching stack counts in the three active slots and in every
        /// save slot are added together.
        /// </summary>
        public int CountItemsOfType(ItemType givenItemType)
        {
            SwitchTab(MysteryInventory.ShopTabType.BOOSTERS);

            var result = 0;

            for (var i = 0; i < 3; i++)
            {
                var activeItemType = Inventory.GetItemTypeAtActiveSlot(i);
                var stackCount = Inventory.GetStackCountAtActiveSlot(i);

                if (activeItemType == givenItemType)
                {
                    result += stackCount;
                }
            }

            var saveGridSize = Inventory.GetSaveSlotCount();

            for (var i = 0; i < saveGridSize; i++)
            {
                var elem = Inventory.GetItemAtSaveSlot(i);

                if (elem.Type == givenItemType)
                {
                    result += elem.Count;
                }
            }

            return result;
        }
    }
}
