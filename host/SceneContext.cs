using GameStaticData;
using MysteryMatch;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What a scene builder has made so far, for the builders of its other parts to reference.
    /// </summary>
    public class SceneContext
    {
        public GameScreensController Controller;
        /// <summary>The UI canvas the screens live under.</summary>
        public Transform Canvas;
        /// <summary>An inactive holder for prefabs.</summary>
        public Transform Prefabs;
        public ResourceHolder Resources;
        public Camera Camera;

        public MapScreen Map;
        public BoardScreen Board;
        public MysteryTutorial Tutorial;
        public RoundMenu RoundMenu;
        public MysteryInventory Inventory;
        public InventoryPanel InventoryPanel;
    }
}
