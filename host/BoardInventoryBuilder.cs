using MysteryMatch;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The bag (inventory and shop), shared by the map and the board: the InventoryPanel with its
    /// MysteryInventory on the "Bag" object (InventoryBGGO, tagged "Inventory", hidden until
    /// opened). Names a player's commands use:
    ///   BagTabShare, BagTabBoosters, BagTabCrystals, BagTabFoliant, BagTabItems, BagTabRunes  (tabs)
    ///   Buy_CLAW, Buy_TORNADO, ... (a shop lot's buy button, "Buy_" + ItemType), BuyConfirmButton, BuyCancelButton
    ///   EquipBooster1..3, EquipRune1..3, EquipItem (equip slots), BoostersSlot1.. (storage slots,
    ///   tab name + number), DragIcon, BagCloseButton. Every icon carries a "Sprite" caption.
    /// </summary>
    public static class BoardInventoryBuilder
    {
        /// <summary>Tab names in MysteryInventory.ShopTabType order.</summary>
        public static readonly string[] TabNames = { "Share", "Boosters", "Crystals", "Foliant", "Items", "Runes" };

        public static InventoryPanel Build(SceneContext ctx, Transform parent, Transform holder)
        {
            var panel = UI("InventoryPanel", parent).AddComponent<InventoryPanel>();
            MysteryInventory inv = BuildBag(panel.transform, holder);
            inv.gameObject.SetActive(false);
            panel.Inventory = inv;
            ctx.Inventory = inv;
            ctx.InventoryPanel = panel;
            return panel;
        }

        /// <summary>
        /// The "Bag" object with its MysteryInventory and everything it references, active.
        /// </summary>
        public static MysteryInventory BuildBag(Transform parent, Transform holder)
        {
            GameObject bag = UI("Bag", parent);
            bag.tag = "Inventory";
            var inv = bag.AddComponent<MysteryInventory>();
            bag.AddComponent<Image>();
            inv.InventoryBGGO = bag;
            inv.MainDesc = Label("BagTitle", bag.transform);
            inv.DustValueText = Label("BagDust", bag.transform);
            inv.CrystalValueText = Label("BagCrystals", bag.transform);

            // Tabs: a toggle (child 0 the selected look, child 1 the unselected one), the shop
            // panel (its content two levels down) and the storage panel (content three down).
            GameObject toggles = UI("BagTabs", bag.transform);
            GameObject shops = UI("BagShops", bag.transform);
            GameObject stores = UI("BagStores", bag.transform);
            int tabCount = TabNames.Length;
            inv.Tab = new InventoryTab[tabCount];
            inv.MiddleResizers = new ResizeContent[tabCount];
            inv.DownResizers = new ResizeContent[tabCount];
            for (int i = 0; i < tabCount; i++)
            {
                Button toggle = Btn("BagTab" + TabNames[i], toggles.transform);
                toggle.onClick.AddPersistentListener(inv, "OnChangeTab", i);
                UI("Selected", toggle.transform).SetActive(false);
                UI("Unselected", toggle.transform);

                GameObject shop = UI(TabNames[i] + "Shop", shops.transform);
                GameObject shopScroll = UI("Scroll", shop.transform);
                GameObject shopContent = UI(TabNames[i] + "ShopContent", shopScroll.transform);
                shopContent.AddComponent<HorizontalLayoutGroup>().spacing = 10;
                inv.MiddleResizers[i] = shopContent.AddComponent<ResizeContent>();

                GameObject store = UI(TabNames[i] + "Bag", stores.transform);
                GameObject storeScroll = UI("Scroll", store.transform);
                GameObject storeViewport = UI("Viewport", storeScroll.transform);
                GameObject storeContent = UI(TabNames[i] + BagCaption.BagContentSuffix, storeViewport.transform);
                storeContent.AddComponent<HorizontalLayoutGroup>().spacing = 10;
                inv.DownResizers[i] = storeContent.AddComponent<ResizeContent>();

                shop.SetActive(false);
                store.SetActive(false);
                inv.Tab[i] = new InventoryTab { Toggle = toggle.gameObject, Tab = shop, DownPanelTab = store };
            }

            // Equip slots, each row on its tab's storage panel: three for boosters, three for bonus
            // runes, one for the medallion item.
            inv.ActiveBoostersSlots = new InventorySlot[3];
            inv.ActiveRunesSlots = new InventorySlot[3];
            for (int i = 0; i < 3; i++)
                inv.ActiveBoostersSlots[i] = Slot("EquipBooster" + (i + 1), inv.Tab[(int)MysteryInventory.ShopTabType.BOOSTERS].DownPanelTab.transform);
            for (int i = 0; i < 3; i++)
                inv.ActiveRunesSlots[i] = Slot("EquipRune" + (i + 1), inv.Tab[(int)MysteryInventory.ShopTabType.BONUS_RUNES].DownPanelTab.transform);
            inv.ActiveItemSlot = Slot("EquipItem", inv.Tab[(int)MysteryInventory.ShopTabType.ITEMS].DownPanelTab.transform);

            inv.InventoryPrefab = Slot("BagSlot", holder, false).gameObject;
            inv.ShopPrefab = ShopLot(holder);

            var drag = UI("DragIcon", bag.transform).AddComponent<DraggerItem>();
            drag.MyImage = drag.gameObject.AddComponent<Image>();
            drag.MyGo = drag.gameObject;
            drag.gameObject.SetActive(false);
            inv.DraggedItem = drag;

            var buy = UI("BuyWindow", bag.transform).AddComponent<BuySellInventoryWindow>();
            buy.DescImg = UI("BuyItemIcon", buy.transform).AddComponent<Image>();
            SpriteLabel(buy.DescImg);
            buy.Name = Label("BuyItemName", buy.transform);
            buy.Desc = Label("BuyItemDesc", buy.transform);
            buy.Cost = Label("BuyItemCost", buy.transform);
            // Its click is set in code for the lot being bought.
            buy.BuyB = Btn("BuyConfirmButton", buy.transform);
            Btn("BuyCancelButton", buy.transform, inv, "OnCloseBuyWindow");
            buy.gameObject.SetActive(false);
            inv.BuySellInvenWindow = buy;
            inv.BuySellWindow = buy.gameObject;

            Btn("BagCloseButton", bag.transform, inv, "Hide");
            return inv;
        }

        /// <summary>
        /// A slot: its icon (DescImg with MainImg) and count (CountGO with CountT) shown only when
        /// it holds something, the cooldown overlay, a caption with the item, and a Button with no
        /// click so it is listed on screen; the pointer handlers do the work.
        /// </summary>
        private static InventorySlot Slot(string name, Transform parent, bool keepName = true)
        {
            GameObject go = UI(name, parent);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            var slot = go.AddComponent<InventorySlot>();
            slot.DescImg = UI("Icon", go.transform);
            slot.MainImg = slot.DescImg.AddComponent<Image>();
            SpriteLabel(slot.MainImg);
            slot.DescImg.SetActive(false);
            slot.CountT = Label("Count", go.transform);
            slot.CountGO = slot.CountT.gameObject;
            slot.CountGO.SetActive(false);
            slot.CoolDownI = UI("Cooldown", go.transform).AddComponent<Image>();
            slot.TimeT = Label("CooldownTime", slot.CoolDownI.transform);
            slot.CoolDownI.gameObject.SetActive(false);

            var caption = go.AddComponent<BagCaption>();
            // Equip slots keep their name; the storage slots made from the prefab are named from
            // their tab and number.
            caption.FixedName = keepName ? name : string.Empty;
            caption.Caption = Label("Item", go.transform);
            return slot;
        }

        /// <summary>
        /// A shop lot: icon, name caption, stack count, price and its buy button.
        /// </summary>
        private static GameObject ShopLot(Transform holder)
        {
            GameObject go = UI("ShopLot", holder);
            var lot = go.AddComponent<InventoryItem>();
            lot.DescImg = UI("Icon", go.transform);
            lot.MainImg = lot.DescImg.AddComponent<Image>();
            SpriteLabel(lot.MainImg);
            var caption = go.AddComponent<BagCaption>();
            caption.FixedName = string.Empty;
            caption.Caption = Label("Name", go.transform);
            lot.CountT = Label("Count", go.transform);
            lot.CostT = Label("Price", go.transform);
            lot.BuyB = Btn("BuyButton", go.transform);
            return go;
        }

        /// <summary>
        /// "Sprite: CLAW" under an icon: the sprite it shows.
        /// </summary>
        private static void SpriteLabel(Image icon)
        {
            var caption = icon.gameObject.AddComponent<SpriteCaption>();
            caption.Source = icon;
            caption.Caption = Label("Sprite", icon.transform);
        }
    }
}
