/*
 * Holds the image shown while dragging and the slot the drag began from.
 */
using UnityEngine.UI;
using UnityEngine;

public class DraggerItem : MonoBehaviour
{
    public Image MyImage;
    public GameObject MyGo;
    [HideInInspector]
    public InventorySlot LinkToCurrentSlot;
    [HideInInspector]
    public InventorySlot CacheSlot;
}
