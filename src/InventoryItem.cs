/*
 * Displays one shop or inventory entry. SetItemType stores the entry's type, stack count, price
 * and name, then shows its sprite, count and cost in the assigned UI fields. The sprite comes from
 * a lookup on MInventory.
 */
using UnityEngine.UI;
using UnityEngine;

public class InventoryItem : MonoBehaviour
{
    public GameObject DescImg;
    public Image MainImg;
    public Text CountT;
    public Text CostT;
    public Button BuyB;

    [HideInInspector]
    public int Count;
    [HideInInspector]
    public MysteryInventory MInventory;

    public string ItemDescName = string.Empty;
    private ItemType _type = ItemType.NONE;
    private int _stackCount;
    /// <summary>
    /// LotPrice reports this default until SetItemType replaces it.
    /// </summary>
    private int cost=100;
    private int _slotNo;

    public ItemType Type
    {
        get { return _type; }
    }

    public int StackCount
    {
        get { return _stackCount; }
    }

    public int SlotNo
    {
        get { return _slotNo; }
    }

    public int LotPrice
    {
        get { return cost; }
    }

    public void SetItemType(ItemType itemTypeId, int stackCount, int price, string itemName)
    {
        _type = itemTypeId;
        _stackCount = stackCount;

        DescImg.SetActive(true);
        // MInventory must be assigned before this call, because the sprite comes from its lookup
        // for the given type.
        MainImg.sprite = MInventory.GetItemTypeByType(itemTypeId).InventorySprite;
        // Count and StackCount both take the same stack value here.
        Count = stackCount;

        CountT.text = stackCount.ToString();

        cost = price;

        CostT.text = cost.ToString();

        ItemDescName = itemName;
    }
}
