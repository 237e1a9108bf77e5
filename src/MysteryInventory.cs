/*
 * Runs a tabbed shop-and-inventory panel with six tabs. Each tab has a grid of shop offers and a
 * row of storage slots, and the boosters, bonus runes and items tabs also have equip slots. A
 * purchase starts at a shop item's button, goes through OpenBuySellWindow and BuyItem, which check
 * the stack limit and the TryToBuyItem callback, and then AddItemByType places the stack and may
 * move it into a free equip slot. For each tab, three lists are kept in step: every storage slot
 * object in the row, the occupied subset of those slots, and the shop offers, which also decide
 * which icons can be drawn. Most methods act on the tab in TabType, so OnChangeTab has to set it
 * first, and emptied or moved stacks are followed by AutoMoveItemsSlots, which packs occupied
 * slots to the front of the row.
 */
using System.Collections.Generic;
using System.Linq;
using GameGeneral.Managers;
using GameStaticData;
using MysteryMatch;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class MysteryInventory : MonoBehaviour
{
    /// <summary>
    /// Headings written to MainDesc when a tab opens. The names starting with $ are passed through
    /// LocaleManager.Resolve, and the other three are shown exactly as written.
    /// </summary>
    private const string SHARE_NAME = "Акции";
    private const string BOOSTERS_NAME = "$Boosters";
    private const string CRYSTALS_NAME = "$Crystals";
    private const string FOLIANT_NAME = "Фолианты";
    private const string ITEMS_NAME = "$Items";
    private const string BONUS_RUNES_NAME = "Бонусные руны";
    
    /// <summary>
    /// Tab kinds. Their integer values index Tab, both content transform arrays and both resizer
    /// arrays, and OnChangeTab receives them as plain ints, so the inspector arrays must follow
    /// this order.
    /// </summary>
    public enum ShopTabType
    {
        SHARE,
        BOOSTERS,
        CRYSTALS,
        FOLIANT,
        ITEMS,
        BONUS_RUNES
    }

    [Header("Ссылки на объекты")]
    public Text MainDesc;
    /// <summary>
    /// One entry per ShopTabType in enum order. Each entry supplies the toggle, the shop grid Tab
    /// and the storage row DownPanelTab; InitTabs finds the content parents inside them.
    /// </summary>
    public InventoryTab[] Tab;

    /// <summary>
    /// BuySellInvenWindow supplies the texts, image and buy button that OpenBuySellWindow fills in,
    /// while BuySellWindow is the object shown and hidden around a purchase.
    /// </summary>
    public BuySellInventoryWindow BuySellInvenWindow;
    public GameObject BuySellWindow;
    /// <summary>
    /// Instantiated once per shop offer by CreateItem, so it must carry an InventoryItem component.
    /// </summary>
    public GameObject ShopPrefab;
    /// <summary>
    /// Instantiated once per storage slot by CreateEmptyItems and CreateNewSlot, so it must carry
    /// an InventorySlot component.
    /// </summary>
    public GameObject InventoryPrefab;
    /// <summary>
    /// Equip slots: a single one for the ITEMS tab and arrays for BOOSTERS and BONUS_RUNES.
    /// MainInit sets ActiveSlot on them, and that flag is how ChangeItemInListItems tells them
    /// apart from storage slots.
    /// </summary>
    public InventorySlot ActiveItemSlot;
    public InventorySlot[] ActiveBoostersSlots;
    public InventorySlot[] ActiveRunesSlots;
    /// <summary>
    /// Indexed by (int)TabType in ResizeCurrentMiddlePanel and ResizeCurrentDownPanel, so each
    /// array needs one entry per tab.
    /// </summary>
    public ResizeContent[] MiddleResizers;
    public ResizeContent[] DownResizers;
    public DraggerItem DraggedItem;
    public GameObject InventoryBGGO;

    [Header("DustAndCrystals")]
    public Text DustValueText;
    public Text CrystalValueText;

    [Header("Настройки")]
    public ShopTabType TabType;
    /// <summary>
    /// Purchase callback. Returning false cancels BuyItem before anything is added. When no
    /// callback is set, purchases go ahead without a check.
    /// </summary>
    public TryToBuyItemHandle TryToBuyItem;
    public OnHideHandle OnHide;

    private GameObject myGo;
    private Transform[] tabsContentTrans;
    private Transform[] inventoryTabsContentTrans;
    /// <summary>
    /// Set by ChangeEmptyItems when AddItemByType managed to place the stack into a free row slot;
    /// AddItemByType reads it to decide whether a fallback is needed.
    /// </summary>
    private bool addItemComplete;
    /// <summary>
    /// Set by AddCountToItemInTab when a bought type merged into an existing stack, so that BuyItem
    /// skips the equip auto-move once. BuyItem is the only method that clears it.
    /// </summary>
    private bool isNotNeedAutoMoveToActive;

    /// <summary>
    /// Every storage slot object in each tab's row, occupied or free, in row order. Entries are
    /// only appended, by CreateEmptyItems and CreateNewSlot. Emptying a slot leaves it in this list
    /// with IsSlotActive false.
    /// </summary>
    private List<InventorySlot> itemSlotsEmptyShare = new List<InventorySlot>();
    private List<InventorySlot> itemSlotsEmptyBoosters = new List<InventorySlot>();
    private List<InventorySlot> itemSlotsEmptyCrystals = new List<InventorySlot>();
    private List<InventorySlot> itemSlotsEmptyFoliant = new List<InventorySlot>();
    private List<InventorySlot> itemSlotsEmptyItems = new List<InventorySlot>();
    private List<InventorySlot> itemSlotsEmptyBonusRunes = new List<InventorySlot>();

    /// <summary>
    /// Occupied storage slots per tab, a subset of the matching row list. ChangeItemSlot and
    /// ChangeActivePassiveSlot add to it, and SetEmptySlot, the auto-move methods and
    /// AutoClearEmptySlots remove from it. GetItemAtSaveSlot, the cooldown methods and
    /// ChangeTabInactiveItems use the order of this list, not the row's order.
    /// </summary>
    private List<InventorySlot> itemSlotsShare = new List<InventorySlot>();
    private List<InventorySlot> itemSlotsBoosters = new List<InventorySlot>();
    private List<InventorySlot> itemSlotsCrystals = new List<InventorySlot>();
    private List<InventorySlot> itemSlotsFoliant = new List<InventorySlot>();
    private List<InventorySlot> itemSlotsItems = new List<InventorySlot>();
    private List<InventorySlot> itemSlotsBonusRunes = new List<InventorySlot>();

    /// <summary>
    /// Shop offers per tab, filled by AddShopItem. GetSpriteFromType only returns an icon for a
    /// type that has an offer in the current tab's list, so a stored type that is not sold in its
    /// tab is drawn with no sprite.
    /// </summary>
    private List<InventoryItem> listItemsShare = new List<InventoryItem>();
    private List<InventoryItem> listItemsBoosters = new List<InventoryItem>();
    private List<InventoryItem> listItemsCrystals = new List<InventoryItem>();
    private List<InventoryItem> listItemsFoliant = new List<InventoryItem>();
    private List<InventoryItem> listItemsItems = new List<InventoryItem>();
    private List<InventoryItem> listItemsBonusRunes = new List<InventoryItem>();

    /// <summary>
    /// Caches the GameObject for Show, then finds each tab's content parents before marking the
    /// equip slots. CreateEmptyItems and CreateItem need those parents, so Init and AddShopItem
    /// only work after Awake has run.
    /// </summary>
    private void Awake()
    {
        myGo = gameObject;
        InitTabs();
        MainInit();
    }

    /// <summary>
    /// Ticks cooldown timers every frame for all six tabs, not just the one on screen.
    /// </summary>
    private void Update()
    {
        UpdateTimers();
    }

    /// <summary>
    /// Each time the panel is re-enabled, refits the current tab's panels and refreshes the count
    /// labels of its equip slots.
    /// </summary>
    private void OnEnable()
    {
        ResizeCurrentMiddlePanel();
        ResizeCurrentDownPanel();
        UpdateActiveSlots();
    }

    /// <summary>
    /// Creates SlotCount free storage slots in the row of the given tab; every case does the same
    /// thing. The down panel resized afterwards belongs to TabType, which can differ from type.
    /// </summary>
    public void Init(int SlotCount, ShopTabType type)
    {
        switch (type)
        {
            case ShopTabType.SHARE:
            {
                CreateEmptyItems(SlotCount, (int) type);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                CreateEmptyItems(SlotCount, (int) type);
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                CreateEmptyItems(SlotCount, (int) type);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                CreateEmptyItems(SlotCount, (int) type);
                break;
            }
            case ShopTabType.ITEMS:
            {
                CreateEmptyItems(SlotCount, (int) type);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                CreateEmptyItems(SlotCount, (int) type);
                break;
            }
        }
        ResizeCurrentDownPanel();
    }

    /// <summary>
    /// Adds stackCount to an equip slot of the current tab. The type argument is not used, so the
    /// slot's type, icon and label stay as they are. For ITEMS, slotNo is ignored because there is
    /// only one equip slot.
    /// </summary>
    public void InitActiveSlot(ItemType type, int stackCount, int slotNo)
    {
        switch (TabType)
        {
            case ShopTabType.BOOSTERS:
            {
                ActiveBoostersSlots[slotNo].Count += stackCount;
                break;
            }
            case ShopTabType.ITEMS:
            {
                ActiveItemSlot.Count += stackCount;
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                ActiveRunesSlots[slotNo].Count += stackCount;
                break;
            }
        }
    }
    
    /// <summary>
    /// Places count of type into the current tab in up to three steps. First, ChangeEmptyItems
    /// fills the first free row slot, unless the type is already equipped or a matching occupied
    /// slot comes earlier in the row. If that fails and the type is found nowhere, a new slot is
    /// created. If the type already exists in storage or an equip slot, AddCountToItem adds count
    /// to that stack.
    /// </summary>
    public void AddItemByType(ItemType type, int count)
    {
        // Cleared here so that a true value left over from an earlier call cannot skip the
        // fallback below.
        addItemComplete = false;
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                ChangeEmptyItems(itemSlotsEmptyShare, count, type);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                ChangeEmptyItems(itemSlotsEmptyBoosters, count, type);
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                ChangeEmptyItems(itemSlotsEmptyCrystals, count, type);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                ChangeEmptyItems(itemSlotsEmptyFoliant, count, type);
                break;
            }
            case ShopTabType.ITEMS:
            {
                ChangeEmptyItems(itemSlotsEmptyItems, count, type);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                ChangeEmptyItems(itemSlotsEmptyBonusRunes, count, type);
                break;
            }
        }

        if (!addItemComplete)
        {
            // False means the type is neither in the occupied list nor in an equip slot, so a new
            // row slot is created after the existing ones.
            if (!ContainItemSlotIT(type))
            {
                InventorySlot newSlot = CreateNewSlot((int)TabType);
                // Also adds the new slot to the occupied list.
                ChangeItemSlot(newSlot, count, type);
            }
            else
            {
                AddCountToItem(type, count);
            }
        }
    }

    /// <summary>
    /// Removes count of type from the current tab. On tabs with equip slots, the first equip slot
    /// that holds the type with at least count loses count, and then ReduceItemByTab reduces a
    /// matching storage stack separately. A type held in both places is therefore reduced in both:
    /// equip 3 and storage 5 with count 1 end as 2 and 4.
    /// </summary>
    public void ReduceItemByItem(ItemType type, int count)
    {
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                ReduceItemByTab(type, count, itemSlotsShare);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                for (int i = 0; i < ActiveBoostersSlots.Length; i++)
                {
                    // An equip stack smaller than the request is skipped, and the loop moves on to
                    // the next booster slot.
                    if (ActiveBoostersSlots[i].Type == type && count <= ActiveBoostersSlots[i].Count)
                    {
                        ActiveBoostersSlots[i].Count -= count;
                        ActiveBoostersSlots[i].CountT.text = ActiveBoostersSlots[i].Count.ToString();
                        // When the count reaches zero, the equip slot's type and visuals are
                        // cleared. SetEmptySlot's removal from the occupied list finds nothing
                        // here, because this class never places equip slots in that list.
                        if (ActiveBoostersSlots[i].Count < 1)
                        {
                            SetEmptySlot(ActiveBoostersSlots[i], i);
                        }
                        break;
                    }
                }
                
                ReduceItemByTab(type, count, itemSlotsBoosters);
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                ReduceItemByTab(type, count, itemSlotsCrystals);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                ReduceItemByTab(type, count, itemSlotsFoliant);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                for (int i = 0; i < ActiveRunesSlots.Length; i++)
                {
                    if (ActiveRunesSlots[i].Type == type && count <= ActiveRunesSlots[i].Count)
                    {
                        ActiveRunesSlots[i].Count -= count;
                        ActiveRunesSlots[i].CountT.text = ActiveRunesSlots[i].Count.ToString();
                        if (ActiveRunesSlots[i].Count < 1)
                        {
                            SetEmptySlot(ActiveRunesSlots[i], i);
                        }
                        break;
                    }
                }
                ReduceItemByTab(type, count, itemSlotsBonusRunes);
                break;
            }
            case ShopTabType.ITEMS:
            {
                // ITEMS has a single equip slot, so no loop is needed and 0 is passed as its
                // index.
                if (ActiveItemSlot.Type == type && count <= ActiveItemSlot.Count)
                {
                    ActiveItemSlot.Count -= count;
                    ActiveItemSlot.CountT.text = ActiveItemSlot.Count.ToString();
                    if (ActiveItemSlot.Count < 1)
                    {
                        SetEmptySlot(ActiveItemSlot, 0);
                    }
                }
                ReduceItemByTab(type, count, itemSlotsItems);
                break;
            }
        }
    }

    /// <summary>
    /// Number of occupied storage slots in the current tab. GetItemAtSaveSlot indexes the same
    /// list, so valid indexes run from 0 to this value minus one.
    /// </summary>
    public int GetSaveSlotCount()
    {
        int i = 0;
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                i = itemSlotsShare.Count;
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                i = itemSlotsBoosters.Count;
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                i = itemSlotsCrystals.Count;
                break;
            }
            case ShopTabType.FOLIANT:
            {
                i = itemSlotsFoliant.Count;
                break;
            }
            case ShopTabType.ITEMS:
            {
                i = itemSlotsItems.Count;
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                i = itemSlotsBonusRunes.Count;
                break;
            }
        }

        return i;
    }

    /// <summary>
    /// Returns the slotNo-th occupied storage slot of the current tab, counted in the order of the
    /// occupied list, not by the slot's SlotNo. An index outside the list makes the List indexer
    /// throw.
    /// </summary>
    public InventorySlot GetItemAtSaveSlot(int slotNo)
    {
        InventorySlot slot = null;
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                slot = itemSlotsShare[slotNo];
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                slot = itemSlotsBoosters[slotNo];
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                slot = itemSlotsCrystals[slotNo];
                break;
            }
            case ShopTabType.FOLIANT:
            {
                slot = itemSlotsFoliant[slotNo];
                break;
            }
            case ShopTabType.ITEMS:
            {
                slot = itemSlotsItems[slotNo];
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                slot = itemSlotsBonusRunes[slotNo];
                break;
            }
        }

        return slot;
    }

    /// <summary>
    /// Type held in an equip slot of the current tab, or NONE for tabs without equip slots. For
    /// ITEMS, the single slot's type is returned whatever slotNo is.
    /// </summary>
    public ItemType GetItemTypeAtActiveSlot(int slotNo)
    {
        ItemType type = ItemType.NONE;
        switch (TabType)
        {
            case ShopTabType.BOOSTERS:
            {
                type = ActiveBoostersSlots[slotNo].Type;
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                type = ActiveRunesSlots[slotNo].Type;
                break;
            }
            case ShopTabType.ITEMS:
            {
                type = ActiveItemSlot.Type;
                break;
            }
        }

        return type;
    }

    /// <summary>
    /// Creates a shop offer under the given tab's grid and records it in that tab's offer list,
    /// which also makes icons of that type drawable in storage. The middle panel resized afterwards
    /// belongs to the current TabType, not necessarily to shopType.
    /// </summary>
    public void AddShopItem(ShopTabType shopType, ItemType type, int count, int price, string name)
    {
        switch (shopType)
        {
            case ShopTabType.SHARE:
            {
                listItemsShare.Add(CreateItem(count, (int)shopType, type, price, name));
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                listItemsBoosters.Add(CreateItem(count, (int)shopType, type, price, name));
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                listItemsCrystals.Add(CreateItem(count, (int)shopType, type, price, name));
                break;
            }
            case ShopTabType.FOLIANT:
            {
                listItemsFoliant.Add(CreateItem(count, (int)shopType, type, price, name));
                break;
            }
            case ShopTabType.ITEMS:
            {
                listItemsItems.Add(CreateItem(count, (int)shopType, type, price, name));
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                listItemsBonusRunes.Add(CreateItem(count, (int)shopType, type, price, name));
                break;
            }
        }
        
        ResizeCurrentMiddlePanel();
    }

    /// <summary>
    /// Show activates this component's own object, while Hide deactivates InventoryBGGO, so the two
    /// act on different objects.
    /// </summary>
    public void Show()
    {
        myGo.SetActive(true);
    }

    public void Hide()
    {
        if (OnHide != null)
        {
            OnHide();
        }

        InventoryBGGO.SetActive(false);
    }

    /// <summary>
    /// Starts a cooldown of seconds on the SlotNo-th occupied storage slot of tabType and leaves
    /// TabType set to tabType. A SlotNo at or past the list size is ignored. The timer is unstopped
    /// and IsStartRespaunTime is cleared, and UpdateTimers then ticks it every frame.
    /// </summary>
    public void SetItemCooldown(ShopTabType tabType, int SlotNo, int seconds)
    {
        TabType = tabType;
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                if (SlotNo < itemSlotsShare.Count)
                {
                    itemSlotsShare[SlotNo].CoolDownTime.SetTimeInSeconds(seconds);
                    itemSlotsShare[SlotNo].CoolDownTime.StopTimer = false;
                    itemSlotsShare[SlotNo].IsStartRespaunTime = false;
                }
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                if (SlotNo < itemSlotsBoosters.Count)
                {
                    itemSlotsBoosters[SlotNo].CoolDownTime.SetTimeInSeconds(seconds);
                    itemSlotsBoosters[SlotNo].CoolDownTime.StopTimer = false;
                    itemSlotsBoosters[SlotNo].IsStartRespaunTime = false;
                }
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                if (SlotNo < itemSlotsCrystals.Count)
                {
                    itemSlotsCrystals[SlotNo].CoolDownTime.SetTimeInSeconds(seconds);
                    itemSlotsCrystals[SlotNo].CoolDownTime.StopTimer = false;
                    itemSlotsCrystals[SlotNo].IsStartRespaunTime = false;
                }
                break;
            }
            case ShopTabType.FOLIANT:
            {
                if (SlotNo < itemSlotsFoliant.Count)
                {
                    itemSlotsFoliant[SlotNo].CoolDownTime.SetTimeInSeconds(seconds);
                    itemSlotsFoliant[SlotNo].CoolDownTime.StopTimer = false;
                    itemSlotsFoliant[SlotNo].IsStartRespaunTime = false;
                }
                break;
            }
            case ShopTabType.ITEMS:
            {
                if (SlotNo < itemSlotsItems.Count)
                {
                    itemSlotsItems[SlotNo].CoolDownTime.SetTimeInSeconds(seconds);
                    itemSlotsItems[SlotNo].CoolDownTime.StopTimer = false;
                    itemSlotsItems[SlotNo].IsStartRespaunTime = false;
                }
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                if (SlotNo < itemSlotsBonusRunes.Count)
                {
                    itemSlotsBonusRunes[SlotNo].CoolDownTime.SetTimeInSeconds(seconds);
                    itemSlotsBonusRunes[SlotNo].CoolDownTime.StopTimer = false;
                    itemSlotsBonusRunes[SlotNo].IsStartRespaunTime = false;
                }
                break;
            }
        }
    }
    
    //return seconds(!)
    public int GetItemCooldown(ShopTabType tabType, int SlotNo)
    {
        // Stays 0 when SlotNo is at or past the size of the occupied list. Like SetItemCooldown,
        // this leaves TabType switched to tabType.
        int seconds = 0;
        TabType = tabType;
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                if (SlotNo < itemSlotsShare.Count)
                {
                    seconds = itemSlotsShare[SlotNo].CoolDownTime.GetTimeInSeconds();
                }
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                if (SlotNo < itemSlotsBoosters.Count)
                {
                    seconds = itemSlotsBoosters[SlotNo].CoolDownTime.GetTimeInSeconds();
                }
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                if (SlotNo < itemSlotsCrystals.Count)
                {
                    seconds = itemSlotsCrystals[SlotNo].CoolDownTime.GetTimeInSeconds();
                }
                break;
            }
            case ShopTabType.FOLIANT:
            {
                if (SlotNo < itemSlotsFoliant.Count)
                {
                    seconds = itemSlotsFoliant[SlotNo].CoolDownTime.GetTimeInSeconds();
                }
                break;
            }
            case ShopTabType.ITEMS:
            {
                if (SlotNo < itemSlotsItems.Count)
                {
                    seconds = itemSlotsItems[SlotNo].CoolDownTime.GetTimeInSeconds();
                }
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                if (SlotNo < itemSlotsBonusRunes.Count)
                {
                    seconds = itemSlotsBonusRunes[SlotNo].CoolDownTime.GetTimeInSeconds();
                }
                break;
            }
        }

        return seconds;
    }

    /// <summary>
    /// Restores a stack into an equip slot and then refits the current tab's down panel. The stack
    /// is added to whatever count the slot already holds.
    /// </summary>
    public void RestoreItemToActiveSlot(ShopTabType tab, int slotNo, ItemType itemType, int stackCount)
    {
        OnChangeItemActiveSlotInRestore(tab, slotNo, itemType, stackCount);
        ResizeCurrentDownPanel();
    }
    
    /// <summary>
    /// Restores a stack into storage. slotNo is a position in the row list, unlike
    /// GetItemAtSaveSlot, which counts positions in the occupied list.
    /// </summary>
    public void RestoreItemToSaveSlot(ShopTabType tab, int slotNo, ItemType itemType, int stackCount)
    {
        OnChangeItemSlotInRestore(tab, slotNo, itemType, stackCount);
        ResizeCurrentDownPanel();
    }

    /// <summary>
    /// Switches to the tab whose ShopTabType value arrives as an int. It hides every tab, redraws
    /// the booster or rune equip slots, shows the chosen tab's toggle state, grid and row, and
    /// rebuilds the row from the occupied list. TabType is assigned first because the sprite lookup
    /// in ChangeActiveSlots and the row rebuild both read it.
    /// </summary>
    public void OnChangeTab(int type)
    {
        TabType = (ShopTabType) type;
        OffAllTabs();
        ChangeActiveSlots(TabType);

        
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                MainDesc.text = SHARE_NAME;
                
                // Child 0 of a toggle is the selected look and child 1 the unselected one.
                // OffAllTabs has just set the reverse on every tab.
                Tab[0].Toggle.transform.GetChild(0).gameObject.SetActive(true);
                Tab[0].Toggle.transform.GetChild(1).gameObject.SetActive(false);
                Tab[0].Tab.SetActive(true);
                Tab[0].DownPanelTab.SetActive(true);
                
                ChangeTabInactiveItems(itemSlotsEmptyShare, (int)TabType);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                MainDesc.text = LocaleManager.Instance.Resolve(BOOSTERS_NAME);
                
                Tab[1].Toggle.transform.GetChild(0).gameObject.SetActive(true);
                Tab[1].Toggle.transform.GetChild(1).gameObject.SetActive(false);
                Tab[1].Tab.SetActive(true);
                Tab[1].DownPanelTab.SetActive(true);
                
                ChangeTabInactiveItems(itemSlotsEmptyBoosters, (int)TabType);
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                MainDesc.text = LocaleManager.Instance.Resolve(CRYSTALS_NAME);
                
                Tab[2].Toggle.transform.GetChild(0).gameObject.SetActive(true);
                Tab[2].Toggle.transform.GetChild(1).gameObject.SetActive(false);
                Tab[2].Tab.SetActive(true);
                Tab[2].DownPanelTab.SetActive(true);
                
                ChangeTabInactiveItems(itemSlotsEmptyCrystals, (int)TabType);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                MainDesc.text = FOLIANT_NAME;
                
                Tab[3].Toggle.transform.GetChild(0).gameObject.SetActive(true);
                Tab[3].Toggle.transform.GetChild(1).gameObject.SetActive(false);
                Tab[3].Tab.SetActive(true);
                Tab[3].DownPanelTab.SetActive(true);
                
                ChangeTabInactiveItems(itemSlotsEmptyFoliant, (int)TabType);
                break;
            }
            case ShopTabType.ITEMS:
            {
                MainDesc.text = LocaleManager.Instance.Resolve(ITEMS_NAME);
                
                Tab[4].Toggle.transform.GetChild(0).gameObject.SetActive(true);
                Tab[4].Toggle.transform.GetChild(1).gameObject.SetActive(false);
                Tab[4].Tab.SetActive(true);
                Tab[4].DownPanelTab.SetActive(true);
                
                ChangeTabInactiveItems(itemSlotsEmptyItems, (int)TabType);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                MainDesc.text = BONUS_RUNES_NAME;
                
                Tab[5].Toggle.transform.GetChild(0).gameObject.SetActive(true);
                Tab[5].Toggle.transform.GetChild(1).gameObject.SetActive(false);
                Tab[5].Tab.SetActive(true);
                Tab[5].DownPanelTab.SetActive(true);
                
                ChangeTabInactiveItems(itemSlotsEmptyBonusRunes, (int)TabType);
                break;
            }
        }
    }

    /// <summary>
    /// Fills the purchase dialog from a shop item; Name and Desc both receive ItemDescName.
    /// Listeners are removed first so that the buy button buys only this item and not items whose
    /// dialog was opened earlier.
    /// </summary>
    public void OpenBuySellWindow(InventoryItem item)
    {
        AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
        BuySellWindow.SetActive(true);
        BuySellInvenWindow.Name.text = item.ItemDescName;
        BuySellInvenWindow.Desc.text = item.ItemDescName;
        BuySellInvenWindow.Cost.text = item.CostT.text;
        BuySellInvenWindow.DescImg.sprite = GetItemTypeByType(item.Type).InventorySprite;

        BuySellInvenWindow.BuyB.onClick.RemoveAllListeners();
        BuySellInvenWindow.BuyB.onClick.AddListener(() => BuyItem(item));
    }

    /// <summary>
    /// The order of checks matters. A stack already at its limit closes the dialog before
    /// TryToBuyItem runs, so no purchase callback is made for it, and a refused callback closes the
    /// dialog without adding anything. Only after both checks is the stack added and, unless it
    /// merged into an existing stack, moved toward a free equip slot.
    /// </summary>
    public void BuyItem(InventoryItem item)
    {
        if (IsItemHaveMaxStackCount(item.Type))
        {
            BuySellWindow.SetActive(false);
            return;
        }
        
        if (TryToBuyItem != null && !TryToBuyItem(item.Type, item.Count, item.LotPrice))
        {
            BuySellWindow.SetActive(false);
            return;
        }
        
        BuySellWindow.SetActive(false);
        AddItemByType(item.Type, item.Count);
        // True when AddItemByType merged the count into an existing stack. The flag is cleared
        // here so the next purchase starts without it.
        if (!isNotNeedAutoMoveToActive)
        {
            AutoMoveItemsFromActiveSlots(item.Type);
        }
        else
        {
            isNotNeedAutoMoveToActive = false;
        }

        ResizeCurrentDownPanel();
    }

    /// <summary>
    /// Adds a stack with no purchase check and always tries the equip auto-move. It neither reads
    /// nor clears isNotNeedAutoMoveToActive.
    /// </summary>
    public void AddItemToSaveSlot(ItemType itemType, int stackCount)
    {
        AddItemByType(itemType, stackCount);
        AutoMoveItemsFromActiveSlots(itemType);
        
        ResizeCurrentDownPanel();
    }
    
    /// <summary>
    /// Packs the current tab's row so that occupied slots sit at the front, then drops free slots
    /// from the occupied list. BOOSTERS only packs the row and skips AutoClearEmptySlots.
    /// </summary>
    public void AutoMoveItemsSlots()
    {
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                AutoMoveByTabs(itemSlotsEmptyShare, itemSlotsShare);
                AutoClearEmptySlots(itemSlotsShare);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                AutoMoveByTabs(itemSlotsEmptyBoosters, itemSlotsBoosters);    
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                AutoMoveByTabs(itemSlotsEmptyCrystals, itemSlotsCrystals);
                AutoClearEmptySlots(itemSlotsCrystals);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                AutoMoveByTabs(itemSlotsEmptyFoliant, itemSlotsFoliant);
                AutoClearEmptySlots(itemSlotsFoliant);
                break;
            }
            case ShopTabType.ITEMS:
            {
                AutoMoveByTabs(itemSlotsEmptyItems, itemSlotsItems);
                AutoClearEmptySlots(itemSlotsItems);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                AutoMoveByTabs(itemSlotsEmptyBonusRunes, itemSlotsBonusRunes);
                AutoClearEmptySlots(itemSlotsBonusRunes);
                break;
            }
        }
    }

    /// <summary>
    /// Drag-and-drop entry. The handler is chosen from the ActiveSlot flags of the two slots: equip
    /// with equip, equip with storage in either order, or storage with storage. Exactly one of the
    /// three conditions holds for any pair, so only one handler runs.
    /// </summary>
    public void ChangeItemInListItems(InventorySlot currentItem, InventorySlot linkItem)
    {
        if (currentItem.ActiveSlot && linkItem.ActiveSlot)
        {
            ChangeItemInActiveSlot(currentItem, linkItem);
        }
        
        if ((currentItem.ActiveSlot && !linkItem.ActiveSlot) || (!currentItem.ActiveSlot && linkItem.ActiveSlot))
        {
            ChangeItemActiveStaticSlot(currentItem, linkItem);
        }

        if (!currentItem.ActiveSlot && !linkItem.ActiveSlot)
        {
            ChangeDNDItemInSlot(currentItem, linkItem);
        }
    }

    /// <summary>
    /// Double-click only acts on BOOSTERS. The ITEMS and BONUS_RUNES cases, and every other tab, do
    /// nothing.
    /// </summary>
    public void ChangeItemsWithDoubleClick(InventorySlot current)
    {
        switch (TabType)
        {
            case ShopTabType.BOOSTERS:
            {
                OnDoubleClick(ActiveBoostersSlots, itemSlotsEmptyBoosters, current);
                break;
            }
            case ShopTabType.ITEMS:
            {
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                break;
            }
        }
    }

    /// <summary>
    /// Count held in an equip slot of the current tab. It is reported as 0 when the slot's type is
    /// NONE, whatever Count holds, and it is 0 for tabs without equip slots.
    /// </summary>
    public int GetStackCountAtActiveSlot(int slotNo)
    {
        int stackCount = 0;
        switch (TabType)
        {
            case ShopTabType.BOOSTERS:
            {
                stackCount = ActiveBoostersSlots[slotNo].Type != ItemType.NONE ? ActiveBoostersSlots[slotNo].Count : 0;
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                stackCount = ActiveRunesSlots[slotNo].Type != ItemType.NONE ? ActiveRunesSlots[slotNo].Count : 0;
                break;
            }
            case ShopTabType.ITEMS:
            {
                stackCount = ActiveItemSlot.Type != ItemType.NONE ? ActiveItemSlot.Count : 0;
                break;
            }
        }

        return stackCount;
    }

    public void OnCloseBuyWindow()
    {
        AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
        BuySellWindow.SetActive(false);
    }
    
    /// <summary>
    /// Callback that Hide invokes before the background object is deactivated.
    /// </summary>
    public delegate void OnHideHandle();

    /// <summary>
    /// Purchase check for a type, count and price. Returning false cancels the purchase in BuyItem.
    /// </summary>
    public delegate bool TryToBuyItemHandle(ItemType type, int count, int price);
    
    /// <summary>
    /// Searches ResourceHolder.ItemTypes in order for the entry whose ItemTypeId equals type.
    /// Returns the first match, or null when none matches.
    /// </summary>
    public MysteryItemType GetItemTypeByType(ItemType type)
    {
        MysteryItemType itemPrefab = null;
        for (int i = 0; i < ResourceManager.Instance.ResourceHolder.ItemTypes.Length; i++)
        {
            if (type == ResourceManager.Instance.ResourceHolder.ItemTypes[i].ItemTypeId)
            {
                itemPrefab = ResourceManager.Instance.ResourceHolder.ItemTypes[i];
                break;
            }
        }

        return itemPrefab;
    }

    /// <summary>
    /// Clears the ITEMS equip slot's type, count and visuals, whichever tab is current.
    /// </summary>
    public void SetItemsActiveSlotEmpty()
    {
        SetEmptySlot(ActiveItemSlot, 0);
    }
    
    /// <summary>
    /// Caches each tab's parents by walking a fixed prefab hierarchy. The grid content is the first
    /// child of Tab's first child, and the storage row content lies three first-child levels below
    /// DownPanelTab. Changing the child order in those prefabs would send CreateItem and
    /// CreateEmptyItems to the wrong parents.
    /// </summary>
    private void InitTabs()
    {
        tabsContentTrans = new Transform[Tab.Length];
        inventoryTabsContentTrans = new Transform[Tab.Length];
        for (int i = 0; i < Tab.Length; i++)
        {
            tabsContentTrans[i] = Tab[i].Tab.transform.GetChild(0).GetChild(0).GetComponent<Transform>();
            inventoryTabsContentTrans[i] = Tab[i].DownPanelTab.transform.GetChild(0)
                .GetChild(0).GetChild(0).GetComponent<Transform>();
        }
    }

    /// <summary>
    /// Sets ActiveSlot and type NONE on every equip slot, and numbers booster and rune slots by
    /// array index; ChangeItemInActiveSlot and ChangeActivePassiveSlot match on those numbers.
    /// ActiveRunesSlots is indexed with the booster loop's i, so it needs at least as many entries
    /// as ActiveBoostersSlots.
    /// </summary>
    private void MainInit()
    {
        for (int i = 0; i < ActiveBoostersSlots.Length; i++)
        {
            ActiveBoostersSlots[i].ActiveSlot = true;
            ActiveRunesSlots[i].ActiveSlot = true;
            ActiveBoostersSlots[i].SlotNo = i;
            ActiveRunesSlots[i].SlotNo = i;
            ActiveBoostersSlots[i].Type = ItemType.NONE;
            ActiveRunesSlots[i].Type = ItemType.NONE;
        }

        ActiveItemSlot.ActiveSlot = true;
        ActiveItemSlot.Type = ItemType.NONE;
    }

    /// <summary>
    /// Resets every tab to unselected: grid and row hidden, and the toggle showing child 1.
    /// </summary>
    private void OffAllTabs()
    {
        for (int i = 0; i < Tab.Length; i++)
        {
            Tab[i].Tab.SetActive(false);
            Tab[i].Toggle.transform.GetChild(0).gameObject.SetActive(false);
            Tab[i].Toggle.transform.GetChild(1).gameObject.SetActive(true);
            Tab[i].DownPanelTab.SetActive(false);
        }
    }
    
    /// <summary>
    /// Appends Count free slots to the tab's row and to its row list. They are numbered 0 to
    /// Count-1 no matter how many slots the list already holds, so a later call with Count 1
    /// numbers its slot 0. This is why ChangeTabInactiveItemsInTab renumbers the slot it creates.
    /// </summary>
    private void CreateEmptyItems(int Count, int choosenTab)
    {
        for (int i = 0; i < Count; i++)
        {
            GameObject go = Instantiate(InventoryPrefab, inventoryTabsContentTrans[choosenTab]);
            InventorySlot slot = go.GetComponent<InventorySlot>();
            slot.IsSlotActive = false;
            slot.SlotNo = i;
            slot.Type = ItemType.NONE;
            
            switch ((ShopTabType)choosenTab)
            {
                case ShopTabType.SHARE:
                {
                    itemSlotsEmptyShare.Add(slot);
                    break;
                }
                case ShopTabType.BOOSTERS:
                {
                    itemSlotsEmptyBoosters.Add(slot);
                    break;
                }
                case ShopTabType.CRYSTALS:
                {
                    itemSlotsEmptyCrystals.Add(slot);
                    break;
                }
                case ShopTabType.FOLIANT:
                {
                    itemSlotsEmptyFoliant.Add(slot);
                    break;
                }
                case ShopTabType.ITEMS:
                {
                    itemSlotsEmptyItems.Add(slot);
                    break;
                }
                case ShopTabType.BONUS_RUNES:
                {
                    itemSlotsEmptyBonusRunes.Add(slot);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Adds count to the first storage stack of type in the current tab, then to the matching equip
    /// slot of that tab: the first booster or rune slot holding the type, or the ITEMS slot. Both
    /// places are raised, in the same way that ReduceItemByItem lowers both.
    /// </summary>
    private void AddCountToItem(ItemType type, int count)
    {
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                AddCountToItemInTab(type, count, itemSlotsShare);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                AddCountToItemInTab(type, count, itemSlotsBoosters);
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                AddCountToItemInTab(type, count, itemSlotsCrystals);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                AddCountToItemInTab(type, count, itemSlotsFoliant);
                break;
            }
            case ShopTabType.ITEMS:
            {
                AddCountToItemInTab(type, count, itemSlotsItems);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                AddCountToItemInTab(type, count, itemSlotsBonusRunes);
                break;
            }
        }
        
        // One loop serves boosters and runes. The TabType checks decide which array is changed,
        // and ActiveRunesSlots is read with booster indices.
        for (int i = 0; i < ActiveBoostersSlots.Length; i++)
        {
            if (ActiveBoostersSlots[i].Type == type && TabType == ShopTabType.BOOSTERS)
            {
                ActiveBoostersSlots[i].Count += count;
                ActiveBoostersSlots[i].CountT.text = ActiveBoostersSlots[i].Count.ToString();
                break;
            }

            if (ActiveRunesSlots[i].Type == type && TabType == ShopTabType.BONUS_RUNES)
            {
                ActiveRunesSlots[i].Count += count;
                ActiveRunesSlots[i].CountT.text = ActiveRunesSlots[i].Count.ToString();
                break;
            }
        }

        if (type == ActiveItemSlot.Type && TabType == ShopTabType.ITEMS)
        {
            ActiveItemSlot.Count += count;
            ActiveItemSlot.CountT.text = ActiveItemSlot.Count.ToString();
        }
    }

    /// <summary>
    /// Makes a new storage slot beyond the initial ones. Its number is one past the last free slot.
    /// For example, with slots numbered 0..4 it gets 5. The new slot joins the end of the
    /// itemSlotsEmpty list, so the row keeps it on a tab switch.
    /// </summary>
    private InventorySlot CreateNewSlot(int choosenTab)
    {
        GameObject go = Instantiate(InventoryPrefab, inventoryTabsContentTrans[choosenTab]);
        go.GetComponent<InventorySlot>().IsSlotActive = false;
        
        switch ((ShopTabType)choosenTab)
        {
            case ShopTabType.SHARE:
            {
                // Reads the last entry of the row list, so the row must already hold at least one
                // slot, such as those Init creates.
                go.GetComponent<InventorySlot>().SlotNo = itemSlotsEmptyShare[itemSlotsEmptyShare.Count - 1].SlotNo + 1;
                itemSlotsEmptyShare.Add(go.GetComponent<InventorySlot>());
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                go.GetComponent<InventorySlot>().SlotNo = itemSlotsEmptyBoosters[itemSlotsEmptyBoosters.Count - 1].SlotNo + 1;
                itemSlotsEmptyBoosters.Add(go.GetComponent<InventorySlot>());
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                go.GetComponent<InventorySlot>().SlotNo = itemSlotsEmptyCrystals[itemSlotsEmptyCrystals.Count - 1].SlotNo + 1;
                itemSlotsEmptyCrystals.Add(go.GetComponent<InventorySlot>());
                break;
            }
            case ShopTabType.FOLIANT:
            {
                go.GetComponent<InventorySlot>().SlotNo = itemSlotsEmptyFoliant[itemSlotsEmptyFoliant.Count - 1].SlotNo + 1;
                itemSlotsEmptyFoliant.Add(go.GetComponent<InventorySlot>());
                break;
            }
            case ShopTabType.ITEMS:
            {
                go.GetComponent<InventorySlot>().SlotNo = itemSlotsEmptyItems[itemSlotsEmptyItems.Count - 1].SlotNo + 1;
                itemSlotsEmptyItems.Add(go.GetComponent<InventorySlot>());
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                go.GetComponent<InventorySlot>().SlotNo = itemSlotsEmptyBonusRunes[itemSlotsEmptyBonusRunes.Count - 1].SlotNo + 1;
                itemSlotsEmptyBonusRunes.Add(go.GetComponent<InventorySlot>());
                break;
            }
        }

        return go.GetComponent<InventorySlot>();
        
    }

    /// <summary>
    /// Builds one shop offer under the tab's grid and gives it a back-reference to this inventory.
    /// The buy button's listeners are replaced so that pressing it opens the purchase dialog for
    /// this item.
    /// </summary>
    private InventoryItem CreateItem(int Count, int choosenTab, ItemType typeItem, int price = 0, string name = "")
    {
        GameObject go = Instantiate(ShopPrefab, tabsContentTrans[choosenTab]);
        InventoryItem item = go.GetComponent<InventoryItem>();
        item.MInventory = this;
        item.SetItemType(typeItem, Count, price, name);
        item.BuyB.onClick.RemoveAllListeners();
        item.BuyB.onClick.AddListener(()=> OpenBuySellWindow(item));
        
        return item;
    }

    /// <summary>
    /// Tries to put count of type into the first free row slot and sets addItemComplete on success.
    /// Nothing is placed when the type already sits in an occupied equip slot of the tab. Example:
    /// in a row [A, free, free], type B fills slot 1, while type A stops at slot 0 and is merged
    /// later by AddItemByType.
    /// </summary>
    private void ChangeEmptyItems(List<InventorySlot> slots, int count, ItemType type)
    {
        bool isItemStackable = false;
        if (TabType == ShopTabType.BOOSTERS)
        {
            for (int i = 0; i < ActiveBoostersSlots.Length; i++)
            {
                // Only occupied equip slots count. A slot whose type matches but whose
                // IsSlotActive is false does not block placement.
                if (ActiveBoostersSlots[i].IsSlotActive && ActiveBoostersSlots[i].Type == type)
                {
                    isItemStackable = true;
                    break;
                }
            }
        }
        
        if (TabType == ShopTabType.BONUS_RUNES)
        {
            for (int i = 0; i < ActiveRunesSlots.Length; i++)
            {
                if (ActiveRunesSlots[i].IsSlotActive && ActiveRunesSlots[i].Type == type)
                {
                    isItemStackable = true;
                    break;
                }
            }
        }

        if (TabType == ShopTabType.ITEMS && ActiveItemSlot.IsSlotActive && ActiveItemSlot.Type == type)
        {
            isItemStackable = true;
        }
        
        if (!isItemStackable)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                // An occupied slot of the same type that comes before any free slot ends the
                // search, leaving addItemComplete false so the count is merged into that stack
                // instead.
                if (slots[i].IsSlotActive && slots[i].Type == type)
                {
                    break;
                }

                if (!slots[i].IsSlotActive)
                {
                    addItemComplete = true;
                    ChangeItemSlot(slots[i], count, type);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// After a tab switch, redraws booster or rune equip slots from their stored data, setting the
    /// icon from GetSpriteFromType and the count label. Only occupied slots are redrawn; free slots
    /// keep their current visuals, and the ITEMS equip slot is not redrawn here.
    /// </summary>
    private void ChangeActiveSlots(ShopTabType type)
    {
        switch (type)
        {
            case ShopTabType.BOOSTERS:
            {
                for (int i = 0; i < ActiveBoostersSlots.Length; i++)
                {
                    if (ActiveBoostersSlots[i].IsSlotActive)
                    {
                        ActiveBoostersSlots[i].DescImg.SetActive(true);
                        ActiveBoostersSlots[i].CountGO.SetActive(true);
                        ActiveBoostersSlots[i].CurrentSprite = GetSpriteFromType(ActiveBoostersSlots[i].Type);
                        ActiveBoostersSlots[i].MainImg.sprite = ActiveBoostersSlots[i].CurrentSprite;
                        ActiveBoostersSlots[i].CountT.text = ActiveBoostersSlots[i].Count.ToString();
                    }
                }
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                for (int i = 0; i < ActiveRunesSlots.Length; i++)
                {
                    if (ActiveRunesSlots[i].IsSlotActive)
                    {
                        ActiveRunesSlots[i].DescImg.SetActive(true);
                        ActiveRunesSlots[i].CountGO.SetActive(true);
                        ActiveRunesSlots[i].CurrentSprite = GetSpriteFromType(ActiveRunesSlots[i].Type);
                        ActiveRunesSlots[i].MainImg.sprite = ActiveRunesSlots[i].CurrentSprite;
                        ActiveRunesSlots[i].CountT.text = ActiveRunesSlots[i].Count.ToString();
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Fills slot with the stack and appends it to the current tab's occupied list. Count is added
    /// to rather than assigned, so a free slot must hold 0, as SetEmptySlot leaves it. The icon
    /// comes from GetSpriteFromType, which depends on TabType; the restore methods switch TabType
    /// for that reason.
    /// </summary>
    private void ChangeItemSlot(InventorySlot slot, int count, ItemType type)
    {
        slot.IsSlotActive = true;
        slot.DescImg.SetActive(true);
        slot.CountGO.SetActive(true);
        slot.MainImg.sprite = GetSpriteFromType(type);
        slot.CurrentSprite = slot.MainImg.sprite;
        slot.Count += count;
        slot.Type = type;
        slot.CountT.text = slot.Count.ToString();
    
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                itemSlotsShare.Add(slot);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                itemSlotsBoosters.Add(slot);
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                itemSlotsCrystals.Add(slot);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                itemSlotsFoliant.Add(slot);
                break;
            }
            case ShopTabType.ITEMS:
            {
                itemSlotsItems.Add(slot);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                itemSlotsBonusRunes.Add(slot);
                break;
            }
        }
    }

    /// <summary>
    /// True when the current tab's occupied list, the tab's booster or rune equip slots, or the
    /// ITEMS equip slot hold type. AddItemByType treats false as the signal to create a new row
    /// slot.
    /// </summary>
    private bool ContainItemSlotIT(ItemType type)
    {
        bool result = false;
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                result = ContainItemSlotITInTab(type, itemSlotsShare);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                result = ContainItemSlotITInTab(type, itemSlotsBoosters);
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                result = ContainItemSlotITInTab(type, itemSlotsCrystals);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                result = ContainItemSlotITInTab(type, itemSlotsFoliant);
                break;
            }
            case ShopTabType.ITEMS:
            {
                result = ContainItemSlotITInTab(type, itemSlotsItems);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                result = ContainItemSlotITInTab(type, itemSlotsBonusRunes);
                break;
            }
        }

        for (int i = 0; i < ActiveBoostersSlots.Length; i++)
        {
            if (TabType == ShopTabType.BOOSTERS && type == ActiveBoostersSlots[i].Type)
            {
                result = true;
                break;
            }
            
            if (TabType == ShopTabType.BONUS_RUNES && type == ActiveRunesSlots[i].Type)
            {
                result = true;
                break;
            }
        }

        // This check sits outside the TabType switch, so on any tab a type held in the ITEMS equip
        // slot counts as present.
        if (type == ActiveItemSlot.Type)
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Returns the type's inventory sprite from ResourceHolder, but only when the current tab's
    /// shop list offers that type; otherwise returns null. Shop offers therefore have to be added
    /// before stacks of that type are drawn.
    /// </summary>
    private Sprite GetSpriteFromType(ItemType type)
    {
        Sprite img = null;
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                for (int i = 0; i < listItemsShare.Count; i++)
                {
                    if (listItemsShare[i].Type == type)
                    {
                        img = GetItemTypeByType(type).InventorySprite;
                        break;
                    }
                }
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                for (int i = 0; i < listItemsBoosters.Count; i++)
                {
                    if (listItemsBoosters[i].Type == type)
                    {
                        img = GetItemTypeByType(type).InventorySprite;
                        break;
                    }
                }
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                for (int i = 0; i < listItemsCrystals.Count; i++)
                {
                    if (listItemsCrystals[i].Type == type)
                    {
                        img = GetItemTypeByType(type).InventorySprite;
                        break;
                    }
                }
                break;
            }
            case ShopTabType.FOLIANT:
            {
                for (int i = 0; i < listItemsFoliant.Count; i++)
                {
                    if (listItemsFoliant[i].Type == type)
                    {
                        img = GetItemTypeByType(type).InventorySprite;
                        break;
                    }
                }
                break;
            }
            case ShopTabType.ITEMS:
            {
                for (int i = 0; i < listItemsItems.Count; i++)
                {
                    if (listItemsItems[i].Type == type)
                    {
                        img = GetItemTypeByType(type).InventorySprite;
                        break;
                    }
                }
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                for (int i = 0; i < listItemsBonusRunes.Count; i++)
                {
                    if (listItemsBonusRunes[i].Type == type)
                    {
                        img = GetItemTypeByType(type).InventorySprite;
                        break;
                    }
                }
                break;
            }
        }

        return img;
    }

    /// <summary>
    /// Refits the storage row panel of the current tab. It is called after changes to the row's
    /// contents or slot count.
    /// </summary>
    private void ResizeCurrentDownPanel()
    {
        DownResizers[(int)TabType].ChangeRects();
        DownResizers[(int) TabType].ResizeHorizontal();
    }

    /// <summary>
    /// Refits the shop grid panel of the current tab.
    /// </summary>
    private void ResizeCurrentMiddlePanel()
    {
        MiddleResizers[(int)TabType].ChangeRects();
        MiddleResizers[(int)TabType].ResizeHorizontal();
    }

    /// <summary>
    /// After an item is added, tries to move the stack into a free equip slot. Tabs without equip
    /// slots do nothing.
    /// </summary>
    private void AutoMoveItemsFromActiveSlots(ItemType type)
    {
        switch (TabType)
        {
            case ShopTabType.BOOSTERS:
            {
                AutoMoveBoosters(type);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                AutoMoveBonusRunes(type);
                break;
            }
            case ShopTabType.ITEMS:
            {
                AutoMoveItems(type);
                break;
            }
            default:
                break;
        }
    }

    /// <summary>
    /// Fills each free booster equip slot with the first occupied storage stack of type, moving the
    /// whole count and clearing that storage slot. count is taken before any move. When storage
    /// held more than one stack, the row is packed so the emptied slot leaves no gap.
    /// </summary>
    private void AutoMoveBoosters(ItemType type)
    {
        int count = itemSlotsBoosters.Count;
        for (int i = 0; i < ActiveBoostersSlots.Length; i++)
        {
            if (!ActiveBoostersSlots[i].IsSlotActive)
            {
                for (int j = 0; j < itemSlotsBoosters.Count; j++)
                {
                    if (itemSlotsBoosters[j].IsSlotActive && itemSlotsBoosters[j].Type == type)
                    {
                        ActiveBoostersSlots[i].IsSlotActive = true;
                        ActiveBoostersSlots[i].ActiveSlot = true;
                        ActiveBoostersSlots[i].Count = itemSlotsBoosters[j].Count;
                        ActiveBoostersSlots[i].Type = itemSlotsBoosters[j].Type;
                        ActiveBoostersSlots[i].DescImg.SetActive(true);
                        ActiveBoostersSlots[i].CountGO.SetActive(true);
                        ActiveBoostersSlots[i].MainImg.sprite = GetSpriteFromType(itemSlotsBoosters[j].Type);
                        ActiveBoostersSlots[i].CountT.text = ActiveBoostersSlots[i].Count.ToString();
                        
                        // Clears the storage slot the stack came from.
                        itemSlotsBoosters[j].IsSlotActive = false;
                        itemSlotsBoosters[j].Type = ItemType.NONE;
                        itemSlotsBoosters[j].Count = 0;
                        itemSlotsBoosters[j].DescImg.SetActive(false);
                        itemSlotsBoosters[j].CountGO.SetActive(false);
                        // The removal happens inside the j loop and is followed straight away by
                        // break, so shifted indexes are never read.
                        itemSlotsBoosters.Remove(itemSlotsBoosters[j]);
                        break;
                    }
                }
            }
        }

        // Example: with storage stacks [A, B] and A moved, count is 2 and the row [free, B] is
        // packed to [B, free]. With a single stack there is nothing left to pack.
        if (count > 1)
        {
            AutoMoveItemsSlots();
        }
    }

    /// <summary>
    /// The same move as AutoMoveBoosters, into the rune equip slots.
    /// </summary>
    private void AutoMoveBonusRunes(ItemType type)
    {
        int count = itemSlotsBonusRunes.Count;
        for (int i = 0; i < ActiveRunesSlots.Length; i++)
        {
            if (!ActiveRunesSlots[i].IsSlotActive)
            {
                for (int j = 0; j < itemSlotsBonusRunes.Count; j++)
                {
                    if (itemSlotsBonusRunes[j].IsSlotActive && itemSlotsBonusRunes[j].Type == type)
                    {
                        ActiveRunesSlots[i].IsSlotActive = true;
                        ActiveRunesSlots[i].ActiveSlot = true;
                        ActiveRunesSlots[i].Count = itemSlotsBonusRunes[j].Count;
                        ActiveRunesSlots[i].Type = itemSlotsBonusRunes[j].Type;
                        ActiveRunesSlots[i].DescImg.SetActive(true);
                        ActiveRunesSlots[i].CountGO.SetActive(true);
                        ActiveRunesSlots[i].MainImg.sprite = GetSpriteFromType(itemSlotsBonusRunes[j].Type);
                        ActiveRunesSlots[i].CountT.text = ActiveRunesSlots[i].Count.ToString();

                        itemSlotsBonusRunes[j].IsSlotActive = false;
                        itemSlotsBonusRunes[j].Type = ItemType.NONE;
                        itemSlotsBonusRunes[j].Count = 0;
                        itemSlotsBonusRunes[j].DescImg.SetActive(false);
                        itemSlotsBonusRunes[j].CountGO.SetActive(false);
                        itemSlotsBonusRunes.Remove(itemSlotsBonusRunes[j]);
                        break;
                    }
                }
            }
        }

        if (count > 1)
        {
            AutoMoveItemsSlots();
        }
    }

    /// <summary>
    /// Fills the single ITEMS equip slot, if it is free, with the first occupied storage stack.
    /// Unlike the booster and rune versions, this loop does not compare the type argument, so any
    /// stored item qualifies. The row is packed afterwards when storage held more than one stack.
    /// </summary>
    private void AutoMoveItems(ItemType type)
    {
        int count = itemSlotsItems.Count;

        if (!ActiveItemSlot.IsSlotActive)
        {
            for (int j = 0; j < itemSlotsItems.Count; j++)
            {
                if (itemSlotsItems[j].IsSlotActive)
                {
                    ActiveItemSlot.IsSlotActive = true;
                    ActiveItemSlot.Count = itemSlotsItems[j].Count;
                    ActiveItemSlot.Type = itemSlotsItems[j].Type;
                    ActiveItemSlot.CurrentSprite = itemSlotsItems[j].CurrentSprite;
                    ActiveItemSlot.ActiveSlot = true;
                    ActiveItemSlot.DescImg.SetActive(true);
                    ActiveItemSlot.CountGO.SetActive(true);
                    ActiveItemSlot.MainImg.sprite = GetSpriteFromType(itemSlotsItems[j].Type);
                    ActiveItemSlot.CountT.text = ActiveItemSlot.Count.ToString();

                    itemSlotsItems[j].IsSlotActive = false;
                    itemSlotsItems[j].Type = ItemType.NONE;
                    itemSlotsItems[j].Count = 0;
                    itemSlotsItems[j].DescImg.SetActive(false);
                    itemSlotsItems[j].CountGO.SetActive(false);
                    itemSlotsItems.Remove(itemSlotsItems[j]);
                    
                    break;
                }
            }
        }

        if (count > 1)
        {
            AutoMoveItemsSlots();
        }
    }

    /// <summary>
    /// Both slots are equip slots. The array entry numbered like current receives link's count,
    /// sprite, type and occupancy, and the entry numbered like link receives current's. Images and
    /// labels are not touched here.
    /// </summary>
    private void ChangeItemInActiveSlot(InventorySlot current, InventorySlot link)
    {
        switch (TabType)
        {
            case ShopTabType.BOOSTERS:
            {
                for (int i = 0; i < ActiveBoostersSlots.Length; i++)
                {
                    if (ActiveBoostersSlots[i].SlotNo == current.SlotNo)
                    {
                        ActiveBoostersSlots[i].Count = link.Count;
                        ActiveBoostersSlots[i].CurrentSprite = link.CurrentSprite;
                        ActiveBoostersSlots[i].Type = link.Type;
                        ActiveBoostersSlots[i].IsSlotActive = link.IsSlotActive;
                    }
                    
                    if (ActiveBoostersSlots[i].SlotNo == link.SlotNo)
                    {
                        ActiveBoostersSlots[i].Count = current.Count;
                        ActiveBoostersSlots[i].CurrentSprite = current.CurrentSprite;
                        ActiveBoostersSlots[i].Type = current.Type;
                        ActiveBoostersSlots[i].IsSlotActive = current.IsSlotActive;
                    }
                }
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                for (int i = 0; i < ActiveRunesSlots.Length; i++)
                {
                    if (ActiveRunesSlots[i].SlotNo == current.SlotNo)
                    {
                        ActiveRunesSlots[i].Count = link.Count;
                        ActiveRunesSlots[i].CurrentSprite = link.CurrentSprite;
                        ActiveRunesSlots[i].Type = link.Type;
                        ActiveRunesSlots[i].IsSlotActive = link.IsSlotActive;
                    }
                    
                    if (ActiveRunesSlots[i].SlotNo == link.SlotNo)
                    {
                        ActiveRunesSlots[i].Count = current.Count;
                        ActiveRunesSlots[i].CurrentSprite = current.CurrentSprite;
                        ActiveRunesSlots[i].Type = current.Type;
                        ActiveRunesSlots[i].IsSlotActive = current.IsSlotActive;
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Both slots are storage slots, so the exchange is routed to ChangeDND with the current tab's
    /// row list.
    /// </summary>
    private void ChangeDNDItemInSlot(InventorySlot current, InventorySlot link)
    {
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                ChangeDND(itemSlotsEmptyShare, current, link);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                ChangeDND(itemSlotsEmptyBoosters, current, link);
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                ChangeDND(itemSlotsEmptyCrystals, current, link);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                ChangeDND(itemSlotsEmptyFoliant, current, link);
                break;
            }
            case ShopTabType.ITEMS:
            {
                ChangeDND(itemSlotsEmptyItems, current, link);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                ChangeDND(itemSlotsEmptyBonusRunes, current, link);
                break;
            }
        }
    }

    /// <summary>
    /// Exchanges stack data between the two row slots found by SlotNo: the slot numbered like
    /// current takes link's values, and the slot numbered like link takes current's. Occupied-list
    /// membership and visuals are not changed here.
    /// </summary>
    private void ChangeDND(List<InventorySlot> slots, InventorySlot current, InventorySlot link)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].SlotNo == current.SlotNo)
            {
                slots[i].Count = link.Count;
                slots[i].CurrentSprite = link.CurrentSprite;
                slots[i].Type = link.Type;
                slots[i].IsSlotActive = link.IsSlotActive;
            }

            if (slots[i].SlotNo == link.SlotNo)
            {
                slots[i].Count = current.Count;
                slots[i].CurrentSprite = current.CurrentSprite;
                slots[i].Type = current.Type;
                slots[i].IsSlotActive = current.IsSlotActive;
            }
        }
    }

    /// <summary>
    /// One equip slot and one storage slot. Whichever has ActiveSlot set is passed as active and
    /// the other as passive; since the caller guarantees exactly one is set, only one of the two
    /// blocks runs. SHARE, CRYSTALS and FOLIANT have no equip slots, so nothing happens on those
    /// tabs.
    /// </summary>
    private void ChangeItemActiveStaticSlot(InventorySlot current, InventorySlot link)
    {
        List<InventorySlot> activeSlots = new List<InventorySlot>();
        if (current.ActiveSlot)
        {
            switch (TabType)
            {
                case ShopTabType.BOOSTERS:
                {
                    // ToList copies the array into a new list that holds the same slot references.
                    activeSlots = ActiveBoostersSlots.ToList();
                    ChangeActivePassiveSlot(itemSlotsEmptyBoosters, activeSlots, current, link);
                    break;
                }
                case ShopTabType.ITEMS:
                {
                    activeSlots.Add(ActiveItemSlot);
                    ChangeActivePassiveSlot(itemSlotsEmptyItems, activeSlots, current, link);
                    break;
                }
                case ShopTabType.BONUS_RUNES:
                {
                    activeSlots = ActiveRunesSlots.ToList();
                    ChangeActivePassiveSlot(itemSlotsEmptyBonusRunes, activeSlots, current, link);
                    break;
                }
            }
        }

        if (link.ActiveSlot)
        {
            switch (TabType)
            {
                case ShopTabType.BOOSTERS:
                {
                    activeSlots = ActiveBoostersSlots.ToList();
                    ChangeActivePassiveSlot(itemSlotsEmptyBoosters, activeSlots, link, current);
                    break;
                }
                case ShopTabType.ITEMS:
                {
                    activeSlots.Add(ActiveItemSlot);
                    ChangeActivePassiveSlot(itemSlotsEmptyItems, activeSlots, link, current);
                    break;
                }
                case ShopTabType.BONUS_RUNES:
                {
                    activeSlots = ActiveRunesSlots.ToList();
                    ChangeActivePassiveSlot(itemSlotsEmptyBonusRunes, activeSlots, link, current);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Moves data both ways between an equip slot and a storage slot. The row slot numbered like
    /// passive takes active's stack, and the occupied list is kept in step: an equip stack dropped
    /// on a free storage slot adds that slot. Then the equip slot numbered like active takes
    /// passive's stack, and the booster or rune array entry with the same SlotNo is updated too.
    /// </summary>
    private void ChangeActivePassiveSlot(List<InventorySlot> slots, List<InventorySlot> activeSlots, InventorySlot active, InventorySlot passive)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].SlotNo == passive.SlotNo)
            {
                slots[i].Count = active.Count;
                slots[i].CurrentSprite = active.CurrentSprite;
                slots[i].Type = active.Type;
                slots[i].IsSlotActive = active.IsSlotActive;

                switch (TabType)
                {
                    case ShopTabType.SHARE:
                    {
                        if (active.Type != ItemType.NONE && passive.Type == ItemType.NONE)
                        {
                            itemSlotsShare.Add(slots[i]);
                        }
                        break;
                    }
                    case ShopTabType.BOOSTERS:
                    {
                        if (active.Type != ItemType.NONE && passive.Type == ItemType.NONE)
                        {
                            itemSlotsBoosters.Add(slots[i]);
                        }

                        // Emptying a storage slot removes it from the occupied list.
                        if (active.Type == ItemType.NONE && passive.Type != ItemType.NONE)
                        {
                            itemSlotsBoosters.Remove(slots[i]);
                        }

                        break;
                    }
                    case ShopTabType.CRYSTALS:
                    {
                        if (active.Type != ItemType.NONE && passive.Type == ItemType.NONE)
                        {
                            itemSlotsCrystals.Add(slots[i]);
                        }
                        break;
                    }
                    case ShopTabType.FOLIANT:
                    {
                        if (active.Type != ItemType.NONE && passive.Type == ItemType.NONE)
                        {
                            itemSlotsFoliant.Add(slots[i]);
                        }
                        break;
                    }
                    case ShopTabType.ITEMS:
                    {
                        if (active.Type != ItemType.NONE && passive.Type == ItemType.NONE)
                        {
                            itemSlotsItems.Add(slots[i]);
                        }
                        break;
                    }
                    case ShopTabType.BONUS_RUNES:
                    {
                        if (active.Type != ItemType.NONE && passive.Type == ItemType.NONE)
                        {
                            itemSlotsBonusRunes.Add(slots[i]);
                        }

                        if (active.Type == ItemType.NONE && passive.Type != ItemType.NONE)
                        {
                            itemSlotsBonusRunes.Remove(slots[i]);
                        }
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < activeSlots.Count; i++)
        {
            if (activeSlots[i].SlotNo == active.SlotNo)
            {
                // passive itself is not modified, so the equip slot receives the stack the storage
                // slot held before the exchange.
                activeSlots[i].Count = passive.Count;
                activeSlots[i].CurrentSprite = passive.CurrentSprite;
                activeSlots[i].Type = passive.Type;
                activeSlots[i].IsSlotActive = passive.IsSlotActive;

                for (int j = 0; j < ActiveBoostersSlots.Length; j++)
                {
                    if (TabType == ShopTabType.BOOSTERS && ActiveBoostersSlots[j].SlotNo == activeSlots[i].SlotNo)
                    {
                        ActiveBoostersSlots[j].Count = passive.Count;
                        ActiveBoostersSlots[j].CurrentSprite = passive.CurrentSprite;
                        ActiveBoostersSlots[j].Type = passive.Type;
                        ActiveBoostersSlots[j].IsSlotActive = passive.IsSlotActive;
                    }
                    if (TabType == ShopTabType.BONUS_RUNES && ActiveRunesSlots[j].SlotNo == activeSlots[i].SlotNo)
                    {
                        ActiveRunesSlots[j].Count = passive.Count;
                        ActiveRunesSlots[j].CurrentSprite = passive.CurrentSprite;
                        ActiveRunesSlots[j].Type = passive.Type;
                        ActiveRunesSlots[j].IsSlotActive = passive.IsSlotActive;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Packs a row: each free slot i takes the next occupied slot j at or after it, and j is then
    /// cleared. The occupied list keeps its order because slot i is put where the first entry of
    /// the same type stood. Example: row [A, free, B, free, C] becomes [A, B, C, free, free], with
    /// the occupied list pointing at row slots 0, 1 and 2.
    /// </summary>
    private void AutoMoveByTabs(List<InventorySlot> emptySlots, List<InventorySlot> slots)
    {
        for (int i = 0; i < emptySlots.Count; i++)
        {
            if (!emptySlots[i].IsSlotActive)
            {
                for (int j = i; j < emptySlots.Count; j++)
                {
                    if (emptySlots[j].IsSlotActive)
                    {
                        emptySlots[i].IsSlotActive = true;
                        emptySlots[i].Count = emptySlots[j].Count;
                        emptySlots[i].Type = emptySlots[j].Type;
                        emptySlots[i].CurrentSprite = emptySlots[j].CurrentSprite;
                        emptySlots[i].DescImg.SetActive(true);
                        emptySlots[i].CountGO.SetActive(true);
                        emptySlots[i].MainImg.sprite = GetSpriteFromType(emptySlots[j].Type);
                        emptySlots[i].CountT.text = emptySlots[i].Count.ToString();

                        for (int k = 0; k < slots.Count; k++)
                        {
                            // Matching is by type, so the first entry of that type in the occupied
                            // list is the one replaced.
                            if (slots[k].Type == emptySlots[i].Type)
                            {
                                slots.RemoveAt(k);
                                // RemoveAt followed by Insert at the same k keeps the list's order
                                // and length.
                                slots.Insert(k, emptySlots[i]);
                                break;
                            }
                        }

                        emptySlots[j].IsSlotActive = false;
                        emptySlots[j].Type = ItemType.NONE;
                        emptySlots[j].DescImg.SetActive(false);
                        emptySlots[j].CountGO.SetActive(false);
                        emptySlots[j].Count = 0;

                        break;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the given row from the current tab's occupied list on a tab switch, then refits the
    /// panel.
    /// </summary>
    private void ChangeTabInactiveItems(List<InventorySlot> slots, int tab)
    {
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                ChangeTabInactiveItemsInTab(slots, tab, itemSlotsShare);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                ChangeTabInactiveItemsInTab(slots, tab, itemSlotsBoosters);
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                ChangeTabInactiveItemsInTab(slots, tab, itemSlotsCrystals);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                ChangeTabInactiveItemsInTab(slots, tab, itemSlotsFoliant);
                break;
            }
            case ShopTabType.ITEMS:
            {
                ChangeTabInactiveItemsInTab(slots, tab, itemSlotsItems);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                ChangeTabInactiveItemsInTab(slots, tab, itemSlotsBonusRunes);
                break;
            }
        }
        
        ResizeCurrentDownPanel();
    }

    /// <summary>
    /// Equips the double-clicked storage stack current. index is the row position of the first slot
    /// with current's type, or 0 when no slot matches. If every equip slot is occupied, the equip
    /// slots shift right, the last equip stack returns to row slot 0 and the clicked stack takes
    /// equip slot 0. Otherwise the stack takes the first equip slot of type NONE, every row slot of
    /// its type is cleared and the row is packed.
    /// </summary>
    private void OnDoubleClick(InventorySlot[] activeSlots, List<InventorySlot> emptySlots, InventorySlot current)
    {
        int index = 0;
        bool isAllActive = true;

        for (int i = 0; i < emptySlots.Count; i++)
        {
            if (emptySlots[i].Type == current.Type)
            {
                index = i;
                break;
            }
        }

        for (int i = 0; i < activeSlots.Length; i++)
        {
            if (!activeSlots[i].IsSlotActive)
            {
                isAllActive = false;
            }
        }

        if (isAllActive)
        {
            //Сдвигаем пустые слоты вправо, записываем данные с последнего активного слота
            for (int i = index; i > 0; i--)
            {
                // Runs from index down to 1 so that each slot copies its left neighbour before
                // that neighbour is overwritten. The clicked stack at index is overwritten first.
                // Example: row [A, B, C] with C clicked becomes [A, A, B], and slot 0 then takes
                // the old last equip stack.
                emptySlots[i].IsSlotActive = emptySlots[i-1].IsSlotActive;
                emptySlots[i].Count = emptySlots[i-1].Count;
                emptySlots[i].Type = emptySlots[i-1].Type;
                emptySlots[i].CurrentSprite = emptySlots[i-1].CurrentSprite;
                emptySlots[i].DescImg.SetActive(true);
                emptySlots[i].CountGO.SetActive(true);
                emptySlots[i].MainImg.sprite = emptySlots[i-1].CurrentSprite;
                emptySlots[i].CountT.text = emptySlots[i-1].Count.ToString();
            }
            
            //Сдвигаем активные лоты вправо на 1, записываем данные последнего слота с 0 слота
            bool lastActiveStored = false;
            // On its first pass, the loop saves the last equip slot into row slot 0 while that
            // slot still holds its own stack, then shifts equip slots right from the end. Example:
            // equip [X, Y, Z] becomes [X, X, Y] with Z saved to storage, and slot 0 then takes the
            // clicked stack, giving [C, X, Y].
            int lastActive = activeSlots.Length - 1;
            for (int i = lastActive; i > 0; i--)
            {
                if (!lastActiveStored)
                {
                    emptySlots[0].IsSlotActive = activeSlots[i].IsSlotActive;
                    emptySlots[0].Count = activeSlots[i].Count;
                    emptySlots[0].Type = activeSlots[i].Type;
                    emptySlots[0].CurrentSprite = activeSlots[i].MainImg.sprite;
                    emptySlots[0].DescImg.SetActive(true);
                    emptySlots[0].CountGO.SetActive(true);
                    emptySlots[0].MainImg.sprite = activeSlots[i].MainImg.sprite;
                    emptySlots[0].CountT.text = activeSlots[i].Count.ToString();
                    lastActiveStored = true;
                }
                
                activeSlots[i].IsSlotActive = activeSlots[i-1].IsSlotActive;
                activeSlots[i].Count = activeSlots[i-1].Count;
                activeSlots[i].Type = activeSlots[i-1].Type;
                activeSlots[i].CurrentSprite = activeSlots[i-1].MainImg.sprite;
                activeSlots[i].DescImg.SetActive(true);
                activeSlots[i].CountGO.SetActive(true);
                activeSlots[i].MainImg.sprite = activeSlots[i-1].MainImg.sprite;
                activeSlots[i].CountT.text = activeSlots[i-1].Count.ToString();
                
                // Writes the slot's data into the current tab's equip array at the same index.
                WorkWithActiveSlots(activeSlots[i], i);
            }
            
            activeSlots[0].IsSlotActive = current.IsSlotActive;
            activeSlots[0].Count = current.Count;
            activeSlots[0].Type = current.Type;
            activeSlots[0].CurrentSprite = current.CurrentSprite;
            activeSlots[0].DescImg.SetActive(true);
            activeSlots[0].CountGO.SetActive(true);
            activeSlots[0].MainImg.sprite = current.CurrentSprite;
            activeSlots[0].CountT.text = current.Count.ToString();
            
            WorkWithActiveSlots(activeSlots[0], 0);
        }
        else
        {
            for (int i = 0; i < activeSlots.Length; i++)
            {
                // The first free equip slot is found by type NONE, not by IsSlotActive.
                if (activeSlots[i].Type == ItemType.NONE)
                {
                    activeSlots[i].IsSlotActive = current.IsSlotActive;
                    activeSlots[i].Count = current.Count;
                    activeSlots[i].Type = current.Type;
                    activeSlots[i].CurrentSprite = current.CurrentSprite;
                    activeSlots[i].DescImg.SetActive(true);
                    activeSlots[i].CountGO.SetActive(true);
                    activeSlots[i].MainImg.sprite = current.CurrentSprite;
                    activeSlots[i].CountT.text = current.Count.ToString();
                    
                    WorkWithActiveSlots(activeSlots[i], i);

                    break;
                }
            }

            // Every row slot of the clicked type is cleared and dropped from the occupied list,
            // not only the clicked one. The packing that follows closes the gaps.
            for (int i = 0; i < emptySlots.Count; i++)
            {
                if (emptySlots[i].Type == current.Type)
                {
                    emptySlots[i].IsSlotActive = false;
                    emptySlots[i].Type = ItemType.NONE;
                    emptySlots[i].DescImg.SetActive(false);
                    emptySlots[i].CountGO.SetActive(false);
                    emptySlots[i].Count = 0;
    
                    switch (TabType)
                    {
                        case ShopTabType.SHARE:
                        {
                            itemSlotsShare.Remove(emptySlots[i]);
                            break;
                        }
                        case ShopTabType.BOOSTERS:
                        {
                            itemSlotsBoosters.Remove(emptySlots[i]);
                            break;
                        }
                        case ShopTabType.CRYSTALS:
                        {
                            itemSlotsCrystals.Remove(emptySlots[i]);
                            break;
                        }
                        case ShopTabType.FOLIANT:
                        {
                            itemSlotsFoliant.Remove(emptySlots[i]);
                            break;
                        }
                        case ShopTabType.ITEMS:
                        {
                            itemSlotsItems.Remove(emptySlots[i]);
                            break;
                        }
                        case ShopTabType.BONUS_RUNES:
                        {
                            itemSlotsBonusRunes.Remove(emptySlots[i]);
                            break;
                        }
                    }
                }
            }

            AutoMoveItemsSlots();
        }
    }

    /// <summary>
    /// Resets a slot to free and removes it from the current tab's occupied list if it is listed
    /// there. It is used for storage and equip slots alike.
    /// </summary>
    private void SetEmptySlot(InventorySlot invSlot, int i)
    {
        invSlot.IsSlotActive = false;
        invSlot.Type = ItemType.NONE;
        invSlot.Count = 0;
        invSlot.DescImg.SetActive(false);
        invSlot.CountGO.SetActive(false);

        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                itemSlotsShare.Remove(invSlot);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                itemSlotsBoosters.Remove(invSlot);
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                itemSlotsCrystals.Remove(invSlot);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                itemSlotsFoliant.Remove(invSlot);
                break;
            }
            case ShopTabType.ITEMS:
            {
                itemSlotsItems.Remove(invSlot);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                itemSlotsBonusRunes.Remove(invSlot);
                break;
            }
        }
    }
    
    /// <summary>
    /// Only the first stack holding at least count is reduced. A stack that runs out leaves the
    /// row, which is packed again.
    /// </summary>
    private void ReduceItemByTab(ItemType type, int count, List<InventorySlot> slots)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            // Example: a stack of 2 reduced by 2 reaches 0 and is freed. Reduced by 3, the stack
            // is skipped because the request exceeds it, and the search goes on to later stacks.
            if (slots[i].Type == type && count <= slots[i].Count)
            {
                slots[i].Count -= count;
                slots[i].CountT.text = slots[i].Count.ToString();
                if (slots[i].Count < 1)
                {
                    SetEmptySlot(slots[i], i);
                    AutoMoveItemsSlots();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Adds count to the first occupied stack of type and flags the merge so that BuyItem skips the
    /// equip auto-move. No stack cap is applied here.
    /// </summary>
    private void AddCountToItemInTab(ItemType type, int count, List<InventorySlot> slots)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].Type == type)
            {
                slots[i].Count += count;
                slots[i].CountT.text = slots[i].Count.ToString();
                isNotNeedAutoMoveToActive = true;
                break;
            }
        }
    }

    /// <summary>
    /// Membership test by type over one occupied list, scanned in order.
    /// </summary>
    private bool ContainItemSlotITInTab(ItemType type, List<InventorySlot> slots)
    {
        bool result = false;
        for (int i = 0; i < slots.Count; i++)
        {
            if (type == slots[i].Type)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Copies the occupied list in order into the front of the row, so row slot i takes occupied
    /// entry i. When the row is shorter, CreateEmptyItems appends a slot to the same list object
    /// passed in as slots, so slots[i] then refers to the new slot. Row slots beyond the occupied
    /// count keep their current contents.
    /// </summary>
    private void ChangeTabInactiveItemsInTab(List<InventorySlot> slots, int tab, List<InventorySlot> currentSlots)
    {
        for (int i = 0; i < currentSlots.Count; i++)
        {
            if (i < slots.Count)
            {
                slots[i].IsSlotActive = currentSlots[i].IsSlotActive;
                slots[i].Count = currentSlots[i].Count;
                slots[i].Type = currentSlots[i].Type;
                slots[i].CurrentSprite = currentSlots[i].CurrentSprite;
                slots[i].DescImg.SetActive(true);
                slots[i].CountGO.SetActive(true);
                slots[i].MainImg.sprite = slots[i].CurrentSprite;
                slots[i].CountT.text = slots[i].Count.ToString();
            }
            else
            {
                CreateEmptyItems(1, tab);
                // Numbered after the row's last slot.
                slots[i].SlotNo = i;

                slots[i].IsSlotActive = currentSlots[i].IsSlotActive;
                slots[i].Count = currentSlots[i].Count;
                slots[i].Type = currentSlots[i].Type;
                slots[i].CurrentSprite = currentSlots[i].CurrentSprite;
                slots[i].DescImg.SetActive(true);
                slots[i].CountGO.SetActive(true);
                slots[i].MainImg.sprite = slots[i].CurrentSprite;
                slots[i].CountT.text = slots[i].Count.ToString();
            }
        }
    }

    /// <summary>
    /// Rewrites the count labels of the current tab's equip slots. Slots with a count below 1 keep
    /// their label unchanged.
    /// </summary>
    private void UpdateActiveSlots()
    {
        switch (TabType)
        {
            case ShopTabType.BOOSTERS:
            {
                for (int i = 0; i < ActiveBoostersSlots.Length; i++)
                {
                    if (ActiveBoostersSlots[i].Count >= 1)
                    {
                        ActiveBoostersSlots[i].CountT.text = ActiveBoostersSlots[i].Count.ToString();
                    }
                }
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                for (int i = 0; i < ActiveRunesSlots.Length; i++)
                {
                    if (ActiveRunesSlots[i].Count >= 1)
                    {
                        ActiveRunesSlots[i].CountT.text = ActiveRunesSlots[i].Count.ToString();
                    }
                }
                break;
            }
            case ShopTabType.ITEMS:
            {
                if (ActiveItemSlot.Count >= 1)
                {
                    ActiveItemSlot.CountT.text = ActiveItemSlot.Count.ToString();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Drops free slots from an occupied list. It walks backwards so that a removal does not skip
    /// the entry after it.
    /// </summary>
    private void AutoClearEmptySlots(List<InventorySlot> slots)
    {
        for (int i = slots.Count - 1; i >= 0; i--)
        {
            if (!slots[i].IsSlotActive)
            {
                slots.Remove(slots[i]);
            }
        }
    }

    /// <summary>
    /// True when an occupied storage stack of type in the current tab already holds at least the
    /// type's MaxStackCount. Only the existing count is compared, so with MaxStackCount 10 a stack
    /// of 9 still accepts a purchase of 5 and reaches 14. Equip slots are not checked.
    /// </summary>
    private bool IsItemHaveMaxStackCount(ItemType type)
    {
        bool ret = false;
        MysteryItemType item = GetItemTypeByType(type);
        switch (TabType)
        {
            case ShopTabType.SHARE:
            {
                for (int i = 0; i < itemSlotsShare.Count; i++)
                {
                    if (type == itemSlotsShare[i].Type && itemSlotsShare[i].Count >= item.MaxStackCount)
                    {
                        ret = true;
                        break;
                    }
                }
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                for (int i = 0; i < itemSlotsBoosters.Count; i++)
                {
                    if (type == itemSlotsBoosters[i].Type && itemSlotsBoosters[i].Count >= item.MaxStackCount)
                    {
                        ret = true;
                        break;
                    }
                }
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                for (int i = 0; i < itemSlotsCrystals.Count; i++)
                {
                    if (type == itemSlotsCrystals[i].Type && itemSlotsCrystals[i].Count >= item.MaxStackCount)
                    {
                        ret = true;
                        break;
                    }
                }
                break;
            }
            case ShopTabType.FOLIANT:
            {
                for (int i = 0; i < itemSlotsFoliant.Count; i++)
                {
                    if (type == itemSlotsFoliant[i].Type && itemSlotsFoliant[i].Count >= item.MaxStackCount)
                    {
                        ret = true;
                        break;
                    }
                }
                break;
            }
            case ShopTabType.ITEMS:
            {
                for (int i = 0; i < itemSlotsItems.Count; i++)
                {
                    if (type == itemSlotsItems[i].Type && itemSlotsItems[i].Count >= item.MaxStackCount)
                    {
                        ret = true;
                        break;
                    }
                }
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                for (int i = 0; i < itemSlotsBonusRunes.Count; i++)
                {
                    if (type == itemSlotsBonusRunes[i].Type && itemSlotsBonusRunes[i].Count >= item.MaxStackCount)
                    {
                        ret = true;
                        break;
                    }
                }
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Restores a storage stack into row position slotNo of tab. TabType is switched for the call
    /// because ChangeItemSlot picks its occupied list and sprite by TabType, and is set back
    /// afterwards. The row slot must already exist, as created by Init.
    /// </summary>
    private void OnChangeItemSlotInRestore(ShopTabType tab, int slotNo, ItemType itemType, int stackCount)
    {
        ShopTabType prevTab = TabType;
        TabType = tab;
        switch (tab)
        {
            case ShopTabType.SHARE:
            {
                ChangeItemSlot(itemSlotsEmptyShare[slotNo], stackCount, itemType);
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                ChangeItemSlot(itemSlotsEmptyBoosters[slotNo], stackCount, itemType);
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                ChangeItemSlot(itemSlotsEmptyCrystals[slotNo], stackCount, itemType);
                break;
            }
            case ShopTabType.FOLIANT:
            {
                ChangeItemSlot(itemSlotsEmptyFoliant[slotNo], stackCount, itemType);
                break;
            }
            case ShopTabType.ITEMS:
            {
                ChangeItemSlot(itemSlotsEmptyItems[slotNo], stackCount, itemType);
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                ChangeItemSlot(itemSlotsEmptyBonusRunes[slotNo], stackCount, itemType);
                break;
            }
        }

        TabType = prevTab;
    }

    /// <summary>
    /// Restores an equip stack into slot slotNo of tab, switching TabType temporarily in the same
    /// way. The count is added to the slot's existing count, so restoring the same slot twice sums
    /// both counts. SHARE, CRYSTALS and FOLIANT have no equip slots and do nothing.
    /// </summary>
    private void OnChangeItemActiveSlotInRestore(ShopTabType tab, int slotNo, ItemType itemType, int stackCount)
    {
        ShopTabType prevTab = TabType;
        TabType = tab;
        switch (tab)
        {
            case ShopTabType.SHARE:
            {
                break;
            }
            case ShopTabType.BOOSTERS:
            {
                ActiveBoostersSlots[slotNo].IsSlotActive = true;
                ActiveBoostersSlots[slotNo].DescImg.SetActive(true);
                ActiveBoostersSlots[slotNo].CountGO.SetActive(true);
                ActiveBoostersSlots[slotNo].MainImg.sprite = GetSpriteFromType(itemType);
                ActiveBoostersSlots[slotNo].CurrentSprite = ActiveBoostersSlots[slotNo].MainImg.sprite;
                ActiveBoostersSlots[slotNo].Count += stackCount;
                ActiveBoostersSlots[slotNo].Type = itemType;
                ActiveBoostersSlots[slotNo].CountT.text = ActiveBoostersSlots[slotNo].Count.ToString();
                break;
            }
            case ShopTabType.CRYSTALS:
            {
                break;
            }
            case ShopTabType.FOLIANT:
            {
                break;
            }
            case ShopTabType.BONUS_RUNES:
            {
                ActiveRunesSlots[slotNo].IsSlotActive = true;
                ActiveRunesSlots[slotNo].DescImg.SetActive(true);
                ActiveRunesSlots[slotNo].CountGO.SetActive(true);
                ActiveRunesSlots[slotNo].MainImg.sprite = GetSpriteFromType(itemType);
                ActiveRunesSlots[slotNo].CurrentSprite = ActiveRunesSlots[slotNo].MainImg.sprite;
                ActiveRunesSlots[slotNo].Count += stackCount;
                ActiveRunesSlots[slotNo].Type = itemType;
                ActiveRunesSlots[slotNo].CountT.text = ActiveRunesSlots[slotNo].Count.ToString();
                break;
            }
            case ShopTabType.ITEMS:
            {
                ActiveItemSlot.IsSlotActive = true;
                ActiveItemSlot.DescImg.SetActive(true);
                ActiveItemSlot.CountGO.SetActive(true);
                ActiveItemSlot.MainImg.sprite = GetSpriteFromType(itemType);
                ActiveItemSlot.CurrentSprite = ActiveItemSlot.MainImg.sprite;
                ActiveItemSlot.Count += stackCount;
                ActiveItemSlot.Type = itemType;
                ActiveItemSlot.CountT.text = ActiveItemSlot.Count.ToString();
                break;
            }
        }

        TabType = prevTab;
    }

    /// <summary>
    /// Ticks the cooldowns of occupied storage slots on all tabs. Free storage slots and equip
    /// slots are not ticked.
    /// </summary>
    private void UpdateTimers()
    {
        for (int i = 0; i < itemSlotsShare.Count; i++)
        {
            itemSlotsShare[i].UpdateTimer();
        }
        
        for (int i = 0; i < itemSlotsFoliant.Count; i++)
        {
            itemSlotsFoliant[i].UpdateTimer();
        }
        
        for (int i = 0; i < itemSlotsItems.Count; i++)
        {
            itemSlotsItems[i].UpdateTimer();
        }
        
        for (int i = 0; i < itemSlotsBonusRunes.Count; i++)
        {
            itemSlotsBonusRunes[i].UpdateTimer();
        }
        
        for (int i = 0; i < itemSlotsBoosters.Count; i++)
        {
            itemSlotsBoosters[i].UpdateTimer();
        }
        
        for (int i = 0; i < itemSlotsCrystals.Count; i++)
        {
            itemSlotsCrystals[i].UpdateTimer();
        }
    }

    /// <summary>
    /// Copies count, type, sprite and occupancy of slot into the current tab's equip array at index
    /// i, leaving images and labels alone. On tabs other than BOOSTERS and BONUS_RUNES it does
    /// nothing.
    /// </summary>
    private void WorkWithActiveSlots(InventorySlot slot, int i)
    {
        if (TabType == ShopTabType.BOOSTERS)
        {
            ActiveBoostersSlots[i].IsSlotActive = slot.IsSlotActive;
            ActiveBoostersSlots[i].Count = slot.Count;
            ActiveBoostersSlots[i].Type = slot.Type;
            ActiveBoostersSlots[i].CurrentSprite = slot.CurrentSprite;
        }

        if (TabType == ShopTabType.BONUS_RUNES)
        {
            ActiveRunesSlots[i].IsSlotActive = slot.IsSlotActive;
            ActiveRunesSlots[i].Count = slot.Count;
            ActiveRunesSlots[i].Type = slot.Type;
            ActiveRunesSlots[i].CurrentSprite = slot.CurrentSprite;
        }
    }
}
