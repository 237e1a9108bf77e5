/*
 * Serializable grouping of one tab's toggle, content panel and lower panel.
 */
using System;
using UnityEngine;

[Serializable]
public class InventoryTab
{
    public GameObject Toggle;
    public GameObject Tab;
    public GameObject DownPanelTab;
}
