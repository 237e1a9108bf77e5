/*
 * Holds UI references for an item's image, name, description, cost and buy button.
 */
using UnityEngine.UI;
using UnityEngine;

public class BuySellInventoryWindow : MonoBehaviour
{
    public Image DescImg;
    public Text Name;
    public Text Desc;
    public Text Cost;
    public Button BuyB;
}
