using System;
using GameStaticData;
using MysteryGeneral;
using MysteryMatch;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The board's prefabs, as the scene's assets would hold them: the tile, the general game
    /// piece with every prefab array it indexes, the tile mark, the goal icons and the booster
    /// visuals. Art is blank; every effect prefab has an Animator with one short clip, since the
    /// scripts time their tasks by clip lengths.
    /// </summary>
    public static class BoardPrefabs
    {
        /// <summary>Length in seconds of every placeholder effect clip.</summary>
        public const float EffectClipLength = 0.2f;

        /// <summary>Length of the landing wiggle clip on a piece's SpriteParent.</summary>
        public const float WiggleClipLength = 0.15f;

        /// <summary>The gem colours, MatchValueType 0..6.</summary>
        public static readonly string[] Colours = { "Yellow", "Blue", "Violet", "Green", "Red", "Cyan", "Pink" };

        /// <summary>The bonus pieces, MatchValueType 8..14 (index value - 8).</summary>
        public static readonly string[] Bonuses = { "LightningHorz", "LightningVert", "ColorBomb", "Lightning", "Boom", "ColorBombBoom", "MegaColorBombBoom" };

        /// <summary>The boosters, ItemType 0..6.</summary>
        public static readonly string[] Boosters = { "CLAW", "SILVER_CLAW", "GOLD_CLAW", "TORNADO", "LIGHTNING", "HORIZONTAL_LIGHTNING", "VERTICAL_LIGHTNING" };

        /// <summary>Number of WinConditionType values (0..36); ConditionTypePrefabs is indexed by them.</summary>
        public const int WinConditionCount = 37;

        #region blank assets
        /// <summary>
        /// A still sprite prefab.
        /// </summary>
        public static GameObject Still(string name, Transform holder)
        {
            var go = Prefab(name, holder);
            go.AddComponent<SpriteRenderer>().sprite = Sprite(name);
            return go;
        }

        /// <summary>
        /// An animated sprite prefab: an Animator on its root whose controller holds one clip of
        /// the given length.
        /// </summary>
        public static GameObject Animated(string name, Transform holder, float length = EffectClipLength)
        {
            var go = Still(name, holder);
            go.AddComponent<Animator>().runtimeAnimatorController = Controller(name, length);
            return go;
        }

        public static RuntimeAnimatorController Controller(string clipName, float length)
        {
            return new RuntimeAnimatorController(new AnimationClip { name = clipName, length = length }) { name = clipName };
        }

        /// <summary>
        /// One prefab per name: prefix + "_" + name.
        /// </summary>
        private static GameObject[] Set(string prefix, string[] names, Transform holder, Func<string, Transform, GameObject> make)
        {
            var set = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
                set[i] = make(prefix + "_" + names[i], holder);
            return set;
        }

        private static GameObject[] StillSet(string prefix, string[] names, Transform holder)
        {
            return Set(prefix, names, holder, (n, h) => Still(n, h));
        }

        private static GameObject[] AnimatedSet(string prefix, string[] names, Transform holder)
        {
            return Set(prefix, names, holder, (n, h) => Animated(n, h));
        }
        #endregion

        /// <summary>
        /// The board tile: BoardTile with a collider for the mouse messages, its background sprite
        /// and an inactive highlight sprite. LevelBoard names the instances "Tile [x:y]".
        /// </summary>
        public static GameObject Tile(Transform holder)
        {
            var go = Prefab("Tile", holder);
            var tile = go.AddComponent<BoardTile>();
            go.AddComponent<BoxCollider2D>().size = Vector2.one;
            tile.TileSprite = go.AddComponent<SpriteRenderer>();
            tile.TileSprite.sprite = Sprite("TileBack");
            var highlight = Go("Highlight", go.transform);
            tile.HighlightSprite = highlight.AddComponent<SpriteRenderer>();
            tile.HighlightSprite.sprite = Sprite("TileHighlight");
            highlight.SetActive(false);
            return go;
        }

        /// <summary>
        /// The general game piece: GamePiece with its parents (SpriteParent with the animator the
        /// landing wiggle sets "start_wiggle" on, the centre and side disappear parents, the
        /// blocker parent), the prefab arrays sized as the code indexes them, the static data
        /// asset and the fall curve.
        /// </summary>
        public static GameObject Piece(Transform holder)
        {
            var assets = Go("PieceAssets", holder).transform;

            var go = Prefab("GamePiece", holder);
            var gp = go.AddComponent<GamePiece>();

            gp.SpriteParent = Go("SpriteParent", go.transform);
            gp.SpriteParent.AddComponent<Animator>().runtimeAnimatorController = Controller("wiggle", WiggleClipLength);

            gp.CenterPosParent = Go("CenterPos", go.transform);
            gp.CenterPosDisGemParent = Go("DisappearGem", gp.CenterPosParent.transform);
            gp.CenterPosDisDustParent = Go("DisappearDust", gp.CenterPosParent.transform);
            gp.CenterPosParent.SetActive(false);

            gp.SidePosParent = Go("SidePos", go.transform);
            gp.SidePosMoveGemParent = Go("MoveGem", gp.SidePosParent.transform);
            gp.SidePosMoveTrailParent = Go("MoveTrail", gp.SidePosParent.transform);
            gp.SidePosParent.SetActive(false);

            gp.BlockerSpriteParent = Go("BlockerSprites", go.transform);

            // Indexed by MatchValueType 0..14; Unknown (7) gets a blank sprite too.
            var pieceNames = new string[15];
            for (int i = 0; i < 15; i++)
                pieceNames[i] = ((GamePiece.MatchValueType)i).ToString();
            gp.PieceTypePrefabs = StillSet("Piece", pieceNames, assets);
            // Bonus pieces show their selected/activated states over the idle sprite.
            gp.DisappearBasicPrefabs = AnimatedSet("Disappear", Colours, assets);
            gp.BonusSelectedPrefabs = AnimatedSet("BonusSelected", Bonuses, assets);
            gp.BonusActivatedPrefabs = AnimatedSet("BonusActivated", Bonuses, assets);
            gp.BonusColorBombActivatedPrefabs = AnimatedSet("ColorBombActivated", Colours, assets);
            gp.BonusColorBombBoomActivatedPrefabs = AnimatedSet("ColorBombBoomActivated", Colours, assets);
            gp.BonusMegaColorBombBoomActivatedPrefabs = AnimatedSet("MegaColorBombBoomActivated", Colours, assets);

            gp.BlockerTypeOneAppearPrefab = Animated("BlockerOneAppear", assets);
            gp.BlockerTypeTwoAppearPrefab = Animated("BlockerTwoAppear", assets);
            gp.BlockerTypeOnePrefab = Still("BlockerOne", assets);
            gp.BlockerTypeTwoPrefab = Still("BlockerTwo", assets);
            gp.BlockerTypeOneDisappearPrefabs = AnimatedSet("BlockerOneDisappear", Colours, assets);
            gp.BlockerTypeTwoDisappearPrefabs = AnimatedSet("BlockerTwoDisappear", Colours, assets);
            gp.BlockerTypeOneDisappearGemPrefabs = AnimatedSet("BlockerOneDisappearGem", Colours, assets);
            gp.BlockerTypeTwoDisappearGemPrefabs = AnimatedSet("BlockerTwoDisappearGem", Colours, assets);

            gp.FallWiggleAnimator = gp.SpriteParent.GetComponent<Animator>().runtimeAnimatorController;

            var data = ScriptableObject.CreateInstance<GamePieceData>();
            data.name = "GamePieceData";
            data.MotionPiecesPrefabsHorz = AnimatedSet("MotionHorz", Colours, assets);
            data.MotionPiecesPrefabsVert = AnimatedSet("MotionVert", Colours, assets);
            data.MotionPiecesTrailsPrefabs = Set("MotionTrail", Colours, assets, (n, h) =>
            {
                GameObject trail = Animated(n, h);
                trail.AddComponent<AnimTarget>().ActiveSR = trail.GetComponent<SpriteRenderer>();
                return trail;
            });
            data.DisappearDustPrefabs = AnimatedSet("DisappearDust", Colours, assets);
            gp.StaticData = data;

            // A fall eases in to the tile: the curve maps the time fraction to the way fraction.
            gp.CustomMoveCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.6f, 0.45f), new Keyframe(1f, 1f));
            return go;
        }

        /// <summary>
        /// The tile mark (firefly, lizard, button): every colour array has 7 entries, indexed by
        /// the gem colour; appear, disappear and idle prefabs are animated.
        /// </summary>
        public static GameObject TileMarkPrefab(Transform holder)
        {
            var assets = Go("MarkAssets", holder).transform;

            var go = Prefab("TileMark", holder);
            var mark = go.AddComponent<TileMark>();
            mark.FireFliesPrefabs = StillSet("Firefly", Colours, assets);
            mark.FireFliesAppearPrefabs = AnimatedSet("FireflyAppear", Colours, assets);
            mark.FireFliesDisappearPrefabs = AnimatedSet("FireflyDisappear", Colours, assets);
            mark.LizardsPrefabs = StillSet("Lizard", Colours, assets);
            mark.LizardsAppearPrefabs = AnimatedSet("LizardAppear", Colours, assets);
            mark.LizardsDisappearPrefabs = AnimatedSet("LizardDisappear", Colours, assets);

            mark.ButtonStaticPrefab = Still("MarkButton", assets);
            mark.ButtonAppearPrefab = Animated("MarkButtonAppear", assets);
            mark.ButtonDisappear1Prefab = Animated("MarkButtonDisappear1", assets);
            mark.ButtonDisappear2Prefab = Animated("MarkButtonDisappear2", assets);
            mark.ButtonIdlePrefab = Animated("MarkButtonIdle", assets);

            mark.FirefliesIdle1Prefabs = AnimatedSet("FireflyIdle1", Colours, assets);
            mark.FirefliesIdle2Prefabs = AnimatedSet("FireflyIdle2", Colours, assets);
            mark.LizardsIdle1Prefabs = AnimatedSet("LizardIdle1", Colours, assets);
            mark.LizardsIdle2Prefabs = AnimatedSet("LizardIdle2", Colours, assets);
            return go;
        }

        /// <summary>
        /// One goal icon per WinConditionType value 0..36 (the index is the value), each a sprite
        /// so the win/lose windows can move it to the "UICanvas" sorting layer.
        /// </summary>
        public static GameObject[] ConditionTypes(Transform holder)
        {
            var assets = Go("GoalIcons", holder).transform;
            var icons = new GameObject[WinConditionCount];
            for (int i = 0; i < WinConditionCount; i++)
                icons[i] = Still("Goal_" + Enum.GetName(typeof(WinConditionType), (WinConditionType)i), assets);
            return icons;
        }

        /// <summary>
        /// The booster button's idle and active visuals, indexed by ItemType 0..6. Each carries a
        /// caption naming the booster, as its art would show it.
        /// </summary>
        public static void BoosterVisuals(Transform holder, out GameObject[] idle, out GameObject[] active)
        {
            var assets = Go("BoosterAssets", holder).transform;
            idle = new GameObject[Boosters.Length];
            active = new GameObject[Boosters.Length];
            for (int i = 0; i < Boosters.Length; i++)
            {
                idle[i] = Still("BoosterIdle_" + Boosters[i], assets);
                Label("BoosterType", idle[i].transform, Boosters[i]);
                active[i] = Animated("BoosterActive_" + Boosters[i], assets, 1f);
                Label("BoosterType", active[i].transform, Boosters[i] + " (selected)");
            }
        }
    }
}
