/*
 * Makes one inventory cell a drag source, a drop target and a double-press target, and runs its
 * cooldown overlay. A press on a filled slot copies its sprite, size and position onto the shared
 * drag ghost held by the tagged inventory, and records this slot as the origin. Dragging moves the
 * ghost and releasing hides it. A drop takes value snapshots of both slots, hands them to the
 * inventory, redraws both cells and asks the inventory to repack its slots. Any drop that gets
 * past the guard clears the origin link.
 */
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

public class InventorySlot : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler, IDropHandler
{
    public GameObject DescImg;
    public GameObject CountGO;
    public Image MainImg;
    public Text CountT;
    public Image CoolDownI;
    public Text TimeT;

    /// <summary>
    /// True when the slot holds an item. Only such slots start a drag, and a drop chooses between a
    /// swap and a move by this flag on both slots.
    /// </summary>
    public bool IsSlotActive;
    /// <summary>
    /// When true, presses still start a drag but skip the select and double-press handling.
    /// </summary>
    public bool ActiveSlot;

    [HideInInspector]
    public int Count;
    [HideInInspector]
    public Sprite CurrentSprite;
    [HideInInspector]
    public MysteryInventory Inventory;
    [HideInInspector]
    public int SlotNo;
    [HideInInspector]
    public bool IsStartRespaunTime;
    [HideInInspector]
    public GameTime CoolDownTime = new GameTime();
    [HideInInspector]
    public ItemType Type = ItemType.NONE;

    /// <summary>
    /// Set by a first press and cleared by a second press or by a drag. Two presses with no drag
    /// between them therefore count as a double press.
    /// </summary>
    private bool isSlotActivated;
    /// <summary>
    /// Fill drained per second, the reciprocal of the cooldown length, computed once when a
    /// countdown starts.
    /// </summary>
    private float partFillTimeI;

    private void OnEnable()
    {
        // The inventory is looked up by tag each time the slot is enabled. An object tagged
        // Inventory that carries a MysteryInventory must exist by then.
        Inventory = GameObject.FindWithTag("Inventory").GetComponent<MysteryInventory>();
    }

    /// <summary>
    /// Each call advances the countdown by Time.deltaTime, so calling it once per frame keeps the
    /// overlay in step with real time. Once StopTimer is set, calls do nothing.
    /// </summary>
    public void UpdateTimer()
    {
        if (!CoolDownTime.StopTimer)
        {
            if (!CoolDownI.gameObject.activeSelf)
            {
                CoolDownI.gameObject.SetActive(true);
            }

            // The first call of a countdown fixes the drain rate and fills the overlay. For a 60
            // second cooldown the rate is 1/60, so after 30 seconds of calls the fill has dropped
            // from 1 to 0.5.
            if (!IsStartRespaunTime)
            {
                partFillTimeI = 1f / CoolDownTime.GetTimeInSeconds();
                CoolDownI.fillAmount = 1f;
                IsStartRespaunTime = true;
            }

            // This also runs on the call that started the countdown, because the flag was set just
            // above.
            if (IsStartRespaunTime)
            {
                CoolDownI.fillAmount -= partFillTimeI * Time.deltaTime;
                CoolDownTime.SubstractTime(Time.deltaTime);
                TimeT.text = CoolDownTime.FormattedTime(false);
                // The countdown ends when minutes and seconds both read zero. Clearing the flag
                // lets the next cooldown recompute its rate, and StopTimer makes later calls do
                // nothing.
                if (CoolDownTime.Minute == 0 && CoolDownTime.Second == 0)
                {
                    IsStartRespaunTime = false;
                    CoolDownTime.StopTimer = true;
                    CoolDownI.gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Empty slots ignore presses, so they never start a drag or a selection.
        if(IsSlotActive)
        {
            // The ghost points back at this slot so that OnDrop on the target can find the origin.
            // It takes its size from the slot image's rect so it matches the cell on screen.
            Inventory.DraggedItem.LinkToCurrentSlot = this;
            Inventory.DraggedItem.CacheSlot = null;
            Inventory.DraggedItem.MyImage.sprite = MainImg.sprite;
            Inventory.DraggedItem.MyImage.rectTransform.sizeDelta = new Vector2(MainImg.rectTransform.rect.width, MainImg.rectTransform.rect.height);
            Inventory.DraggedItem.transform.position = MainImg.transform.position;
            Inventory.DraggedItem.MyGo.SetActive(true);

            if (!ActiveSlot)
            {
                if (!isSlotActivated)
                {
                    isSlotActivated = true;
                    DescImg.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                }
                else
                {
                    // A second press restores normal scale and hands a snapshot of this slot to
                    // the inventory, but only if the slot shows a sprite.
                    isSlotActivated = false;
                    DescImg.transform.localScale = new Vector3(1f, 1f, 1f);
                    
                    InventorySlot slot = CreateNewSlot(this);
                    if (slot.CurrentSprite != null)
                    {
                        Inventory.ChangeItemsWithDoubleClick(slot);
                    }
                }
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Inventory.DraggedItem.MyGo.SetActive(false);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Inventory.DraggedItem.transform.position = new Vector3(eventData.position.x, eventData.position.y, 0f);

        // A drag cancels a pending selection, so press, drag and press again is not taken as a
        // double press.
        if (isSlotActivated)
        {
            isSlotActivated = false;
            DescImg.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Both snapshots are taken before anything changes, so the inventory receives the pre-drop
        // values of the target and of the origin.
        InventorySlot dropSlot = CreateNewSlot(this);
        InventorySlot dragSlot = CreateNewSlot(Inventory.DraggedItem.LinkToCurrentSlot);
        // With no recorded origin, the drop did not follow a press on a filled slot, and nothing
        // happens.
        if (dragSlot == null || Inventory.DraggedItem.LinkToCurrentSlot == null) { return; }
        
        // Both slots filled, so the items trade places. The origin gets this slot's sprite before
        // this slot's own sprite is overwritten; in the other order both cells would show the same
        // image.
        if(IsSlotActive && Inventory.DraggedItem.LinkToCurrentSlot.IsSlotActive)
        {
            Inventory.ChangeItemInListItems(dropSlot, dragSlot);
            Inventory.DraggedItem.LinkToCurrentSlot.MainImg.sprite = MainImg.sprite;
            Inventory.DraggedItem.LinkToCurrentSlot.CountT.text = Inventory.DraggedItem.LinkToCurrentSlot.Count.ToString();

            // This slot is redrawn from its CurrentSprite and Count fields as they stand after the
            // inventory call.
            MainImg.sprite = CurrentSprite;
            CountT.text = Count.ToString();

            Inventory.DraggedItem.MyGo.SetActive(false);

            Inventory.AutoMoveItemsSlots();
        }

        // Filled origin dropped on an empty target, so the item moves. This branch and the swap
        // branch never both run, because they test opposite values of this slot's flag before
        // either one changes it.
        if(Inventory.DraggedItem.LinkToCurrentSlot.IsSlotActive && !IsSlotActive)
        {
            Inventory.ChangeItemInListItems(dropSlot, dragSlot);
            // The origin's image and count are hidden, but its IsSlotActive flag is left
            // unchanged.
            Inventory.DraggedItem.LinkToCurrentSlot.DescImg.SetActive(false);
            Inventory.DraggedItem.LinkToCurrentSlot.CountGO.SetActive(false);

            MainImg.sprite = CurrentSprite;
            CountT.text = Count.ToString();

            DescImg.SetActive(true);
            CountGO.SetActive(true);

            IsSlotActive = true;

            Inventory.DraggedItem.MyGo.SetActive(false);

            Inventory.AutoMoveItemsSlots();
        }

        // With the link cleared, a later drop without a fresh press stops at the guard above.
        if (Inventory.DraggedItem.LinkToCurrentSlot != null)
        {
            Inventory.DraggedItem.LinkToCurrentSlot = null;
        }
    }

    /// <summary>
    /// Copies a slot's count, displayed sprite, type, number and both flags into a new object, or
    /// returns null for a null slot. The copy keeps these values when the source slot changes
    /// afterwards.
    /// </summary>
    private InventorySlot CreateNewSlot(InventorySlot slot)
    {
        if (slot != null)
        {
            return new InventorySlot 
            {   Count = slot.Count,
                CurrentSprite = slot.MainImg.sprite,
                Type = slot.Type,
                SlotNo = slot.SlotNo,
                ActiveSlot = slot.ActiveSlot,
                IsSlotActive = slot.IsSlotActive
            };
        }

        return null;
    }
}
