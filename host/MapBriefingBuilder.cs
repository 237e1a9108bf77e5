using DG.Tweening;
using MysteryMatch;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The older level list and its briefing: LevelUI, a panel that slides in from the right with
    /// the current location's levels in blocks (by their blockNo) that fold and unfold, and
    /// BriffingWindow, which shows a level's goals and diary text (asked of MapController) and
    /// starts it. The map panel fills LevelUI when the avatar arrives at a location.
    /// Names: LevelListButton, Block1Header..Block4Header, Block1Level1..Block1Level16 (per
    /// block), BriffingPlayButton, BriffingExitButton, BriffingCloseButton.
    /// </summary>
    public static partial class MapSceneBuilder
    {
        /// <summary>
        /// LevelUI keeps fold flags for four blocks and walks 16 level buttons in each.
        /// </summary>
        private const int LevelBlockCount = 4;
        private const int BlockLevelCount = 16;
        private const float BlockHeaderHeight = 80f;
        private const float LevelButtonHeight = 60f;

        private static BriffingWindow BuildLevelList(Transform content, MysteryMapPanel panel)
        {
            var list = UI("LevelList", content).AddComponent<LevelUI>();
            panel.MyLevelUI = list;
            Transform t = list.transform;
            list.BehaviourUI = Ease.OutQuad;
            list.NormalTextLevelColor = Color.white;
            list.OnTargetTextLevelColor = Color.yellow;
            list.LockTextLevelColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            list.LevelNormalConroller = new RuntimeAnimatorController(new AnimationClip { name = "LevelOpen" }) { name = "open" };
            list.LevelNewController = new RuntimeAnimatorController(new AnimationClip { name = "LevelNew" }) { name = "new" };
            list.LevelLockController = new RuntimeAnimatorController(new AnimationClip { name = "LevelLocked" }) { name = "locked" };

            Button toggle = Btn("LevelListButton", t);
            Label("LevelListButtonText", toggle.transform, "<");
            list.HideUnhideB = toggle.GetComponent<RectTransform>();

            // At rest the panel lies off the screen's right edge (LevelUI's start state).
            list.MainPanel = UI("LevelListPanel", t).GetComponent<RectTransform>();
            list.MainPanel.anchoredPosition = new Vector2(110f, 0f);
            GameObject view = UI("LevelListView", list.MainPanel);
            GameObject listContent = UI("LevelListContent", view.transform);
            listContent.AddComponent<VerticalLayoutGroup>();
            list.Resizer = listContent.AddComponent<ResizeContent>();

            list.Blocks = new BlockStruct[LevelBlockCount];
            for (int b = 0; b < LevelBlockCount; b++)
                list.Blocks[b] = BuildLevelBlock(list, listContent.transform, b);

            list.Briffing = BuildBriffing(content);
            toggle.onClick.AddPersistentListener(list, "HideUnhideLevelPanel");
            view.AddComponent<LevelListMask>().List = list;
            return list.Briffing;
        }

        /// <summary>
        /// "BlockN": the header (fold button, needed stars, picture) over the level buttons; the
        /// layout has no padding or spacing, so the block's height is its shown children's.
        /// </summary>
        private static BlockStruct BuildLevelBlock(LevelUI list, Transform parent, int index)
        {
            string name = "Block" + (index + 1);
            GameObject go = UI(name, parent);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, BlockHeaderHeight);
            go.AddComponent<VerticalLayoutGroup>();
            var block = go.AddComponent<BlockStruct>();
            go.AddComponent<LevelBlockLayout>().Block = block;
            block.MyGO = go;
            block.SeparatorGO = UI(name + "Separator", parent);

            Button header = Btn(name + "Header", go.transform);
            header.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, BlockHeaderHeight);
            header.onClick.AddPersistentListener(list, "HideUnhideBlock", index);
            var anim = header.gameObject.AddComponent<Animator>();
            anim.runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip { name = "BlockIdle" }) { name = "LevelBlock" };
            block.Block = new BlockUpStruct
            {
                HideUnhideLevelsB = header,
                BlockAnim = anim,
                NeedStarsT = Label(name + "NeedStars", header.transform),
                DescImgBlock = UI(name + "Picture", header.transform).AddComponent<Image>()
            };
            MapCaption.Attach(UI(name + "Label", header.transform), () => "Block " + (index + 1) + ": " + LevelListMask.FoldState(block));

            GameObject levels = UI(name + "Levels", go.transform);
            levels.AddComponent<VerticalLayoutGroup>();
            block.Resize = levels.AddComponent<ResizeContent>();
            block.Levels = new LevelStructUI[BlockLevelCount];
            for (int k = 0; k < BlockLevelCount; k++)
                block.Levels[k] = BuildListLevel(levels.transform, name + "Level" + (k + 1));
            return block;
        }

        /// <summary>
        /// A level button: child 0 is the number LevelUI writes; the label reads the state (the
        /// animator controller LevelUI gives it) and the stars.
        /// </summary>
        private static LevelStructUI BuildListLevel(Transform parent, string name)
        {
            Button button = Btn(name, parent);
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(60f, LevelButtonHeight);
            Label(name + "Number", button.transform);
            var level = new LevelStructUI
            {
                LevelName = name,
                LevelB = button,
                LevelAnim = button.gameObject.AddComponent<Animator>(),
                Stars = new GameObject[3]
            };
            for (int s = 0; s < 3; s++)
            {
                level.Stars[s] = UI(name + "Star" + (s + 1), button.transform);
                level.Stars[s].SetActive(false);
            }
            MapCaption.Attach(UI(name + "Label", button.transform), () =>
            {
                RuntimeAnimatorController state = level.LevelAnim.runtimeAnimatorController;
                return (state == null ? string.Empty : state.name + " ") + MapCaption.Stars(level.Stars);
            });
            return level;
        }

        /// <summary>
        /// BriffingWindow (closed at first): the upper panel with the titles and the diary, three
        /// goal panels (rune under RuneI, target count, star background) and the buttons, each
        /// with the animator its panel triggers.
        /// </summary>
        private static BriffingWindow BuildBriffing(Transform content)
        {
            GameObject go = UI("Briffing", content);
            var briffing = go.AddComponent<BriffingWindow>();

            var up = UI("BriffingUpPanel", go.transform).AddComponent<BriffingUpPanel>();
            up.BlockDescT = Label("BriffingBlockText", up.transform);
            up.LevelDescT = Label("BriffingLevelTitle", up.transform);
            up.DiaryT = Label("BriffingDiary", up.transform);
            up.RuneDescI = UI("BriffingRune", up.transform).AddComponent<Image>();
            up.CloseAnim = BriffingButton("BriffingCloseButton", up.transform, briffing, "Close");
            briffing.UpPanel = up;

            var middle = UI("BriffingMiddlePanel", go.transform).AddComponent<BriffingMiddlePanel>();
            middle.FirstStarOn = Sprite("FirstStarOn");
            middle.FirstStarOff = Sprite("FirstStarOff");
            middle.StarOn = Sprite("StarOn");
            middle.StarOff = Sprite("StarOff");
            middle.Stars = new BriffingStarPanel[3];
            for (int i = 0; i < 3; i++)
                middle.Stars[i] = BuildGoalPanel(middle.transform, "BriffingGoal" + (i + 1));
            briffing.MiddlePanel = middle;

            var down = UI("BriffingDownPanel", go.transform).AddComponent<BriffingDownPanel>();
            down.Busters = new BriffingBusterCell[0];
            down.ExitAnim = BriffingButton("BriffingExitButton", down.transform, briffing, "Exit");
            down.PlayAnim = BriffingButton("BriffingPlayButton", down.transform, briffing, "Play");
            briffing.DownPanel = down;

            go.SetActive(false);
            return briffing;
        }

        private static Animator BriffingButton(string name, Transform parent, BriffingWindow briffing, string method)
        {
            var anim = Btn(name, parent, briffing, method).gameObject.AddComponent<Animator>();
            anim.runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip { name = name + "Idle" }) { name = name };
            return anim;
        }

        /// <summary>
        /// One goal: the label names the rune BriffingWindow put under RuneI and whether the star
        /// background is lit; TaskCountNeedT shows the target.
        /// </summary>
        private static BriffingStarPanel BuildGoalPanel(Transform parent, string name)
        {
            GameObject go = UI(name, parent);
            var panel = new BriffingStarPanel
            {
                StarPanelGO = go,
                MyRectT = go.GetComponent<RectTransform>(),
                BackGround = go.AddComponent<Image>(),
                RuneI = UI(name + "Rune", go.transform).AddComponent<Image>(),
                TaskCountNeedT = Label(name + "Count", go.transform),
                PrizeBlocksGO = new GameObject[0],
                PrizeBlocksI = new Image[0],
                InPrizeBlocksGO = new GameObject[0],
                InPrizeBlocksI = new Image[0]
            };
            MapCaption.Attach(UI(name + "Label", go.transform), () =>
            {
                Transform runes = panel.RuneI.transform;
                for (int i = runes.childCount - 1; i >= 0; i--)
                {
                    GameObject rune = runes.GetChild(i).gameObject;
                    if (rune != null)
                        return MapCaption.PrefabName(rune).Replace("Goal_", string.Empty) + ", " + MapCaption.SpriteName(panel.BackGround.sprite);
                }
                return string.Empty;
            });
            return panel;
        }
    }

    /// <summary>
    /// Layout stand-in: a block that comes on gets the height of what it shows, unless it is
    /// folded; LevelUI's tweens fold and unfold it from there.
    /// </summary>
    public class LevelBlockLayout : MonoBehaviour
    {
        public BlockStruct Block;
        private bool mPending;

        private void OnEnable()
        {
            mPending = true;
        }

        private void LateUpdate()
        {
            if (!mPending)
                return;
            mPending = false;
            if (Block.IsHide)
                return;
            RectTransform rt = Block.MyGO.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, OpenHeight(Block));
        }

        /// <summary>
        /// The height of the block's shown children, as LevelUI measures it to unfold the block.
        /// </summary>
        public static float OpenHeight(BlockStruct block)
        {
            float height = 0f;
            Transform t = block.MyGO.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                if (t.GetChild(i).gameObject.activeSelf)
                    height += t.GetChild(i).GetComponent<RectTransform>().rect.height;
            }
            return height;
        }
    }

    /// <summary>
    /// Display stand-in for the list's masks: the list shows only while the panel is slid in, and
    /// a block's level buttons only while the block is taller than its header. Nothing of the
    /// game reads the scales it sets.
    /// </summary>
    public class LevelListMask : MonoBehaviour
    {
        public LevelUI List;

        public static string FoldState(BlockStruct block)
        {
            float height = block.MyGO.GetComponent<RectTransform>().sizeDelta.y;
            if (block.IsHide)
                return height > 80.5f ? "folding" : "folded";
            return height < LevelBlockLayout.OpenHeight(block) - 0.5f ? "unfolding" : "open";
        }

        private void LateUpdate()
        {
            bool slidIn = List.MainPanel.anchoredPosition.x < 109.5f;
            transform.localScale = slidIn ? Vector3.one : Vector3.zero;
            foreach (BlockStruct block in List.Blocks)
            {
                bool shown = block.MyGO.GetComponent<RectTransform>().sizeDelta.y > 80.5f;
                block.Resize.transform.localScale = shown ? Vector3.one : Vector3.zero;
            }
        }
    }
}
