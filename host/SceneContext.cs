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

        /// <summary>The board itself (BoardScreen.Board), for the tutorial's stencil.</summary>
        public LevelBoard LevelBoard;
        /// <summary>The board's medallion and booster buttons, for parts that point at them.</summary>
        public BoardMedallion Medallion;
        public BoosterButton[] BoosterButtons;
        /// <summary>The tutorial's stencil (on ctx.Tutorial.Trafaret), for parts that place its blockers.</summary>
        public TutorialTrafaret TutorialTrafaret;
    }
}
