/*
 * Sets up the inventory found on this object's second child when the object starts. It subscribes
 * to the inventory's hide event, calls Init once for each of six shop tabs with a number per tab,
 * then adds seven booster items to the BOOSTERS tab, each with the same two numbers and an empty
 * string. Init is called for every tab before any AddShopItem, and the hide handler does nothing.
 */
using UnityEngine;

public class OuterToInventoryScript : MonoBehaviour
{
	#region Private fields
	private MysteryInventory inventory;
	#endregion
	#region Methods
	// Use this for initialization
	void Start ()
	{
		// Relies on hierarchy order: the child at index 1 must exist and carry the
		// MysteryInventory component.
		inventory =	transform.GetChild (1).GetComponent<MysteryInventory> ();
		// The handler is attached before any Init call and stays attached for this object's
		// lifetime, as nothing here removes it.
		inventory.OnHide += OnInventoryHide;
		inventory.Init (8, MysteryInventory.ShopTabType.SHARE);
		inventory.Init (5, MysteryInventory.ShopTabType.BOOSTERS);
		inventory.Init (8, MysteryInventory.ShopTabType.CRYSTALS);
		inventory.Init (8, MysteryInventory.ShopTabType.FOLIANT);
		inventory.Init (7, MysteryInventory.ShopTabType.ITEMS);
		inventory.Init (5, MysteryInventory.ShopTabType.BONUS_RUNES);

		inventory.AddShopItem (MysteryInventory.ShopTabType.BOOSTERS, ItemType.CLAW, 
			1, 10, string.Empty);
		inventory.AddShopItem (MysteryInventory.ShopTabType.BOOSTERS, ItemType.SILVER_CLAW, 
			1,	10, string.Empty);
		inventory.AddShopItem (MysteryInventory.ShopTabType.BOOSTERS, ItemType.GOLD_CLAW, 
			1,	10, string.Empty);
		inventory.AddShopItem (MysteryInventory.ShopTabType.BOOSTERS, ItemType.TORNADO, 
			1,	10, string.Empty);
		inventory.AddShopItem (MysteryInventory.ShopTabType.BOOSTERS, ItemType.LIGHTNING, 
			1,	10, string.Empty);
		inventory.AddShopItem (MysteryInventory.ShopTabType.BOOSTERS, ItemType.HORIZONTAL_LIGHTNING, 
			1,	10, string.Empty);
		inventory.AddShopItem (MysteryInventory.ShopTabType.BOOSTERS, ItemType.VERTICAL_LIGHTNING, 
			1, 10, string.Empty);
	}

	private void OnInventoryHide ()
	{
	}
	#endregion
}
