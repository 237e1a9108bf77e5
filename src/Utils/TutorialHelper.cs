/*
 * Turns player actions with boosters and bonus pieces into TutorialActionType values, and hands
 * each one with the tutorial to CommonUtils.TriggerTutAction. For boosters, each item type maps to
 * its own action, except that the three claws share one. Item types without a case send nothing.
 * The bonus calls each send one fixed action, for selecting, matching and applying a bonus.
 */
using MysteryMatch;
using ToolBox;

namespace Utils
{
    /// <summary>
    /// Tells the tutorial which action the player has just done with a booster or a bonus piece.
    /// </summary>
    public static class TutorialHelper
    {
        public static void TriggerSelectBoosters(MysteryTutorial tutorial, ItemType itemType)
        {
            switch (itemType)
            {
                // Claw, silver claw and gold claw all send the same claw action.
                case ItemType.CLAW:
                case ItemType.SILVER_CLAW:
                case ItemType.GOLD_CLAW:
                    CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BOOSTER_SELECT_CLAW);
                    break;
                case ItemType.LIGHTNING:
                    CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BOOSTER_SELECT_LIGHTNING);
                    break;
                case ItemType.HORIZONTAL_LIGHTNING:
                    CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BOOSTER_SELECT_LIGHTNING_HORZ);
                    break;
                case ItemType.VERTICAL_LIGHTNING:
                    CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BOOSTER_SELECT_LIGHTNING_VERT);
                    break;
                case ItemType.TORNADO:
                    CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BOOSTER_SELECT_TORNADO);
                    break;
            }
        }

        /// <summary>
        /// Keep these cases in step with TriggerSelectBoosters, or a booster would be reported to
        /// the tutorial when selected but not when applied.
        /// </summary>
        public static void TriggerApplyBoosters(MysteryTutorial tutorial, ItemType itemType)
        {
            switch (itemType)
            {
                case ItemType.CLAW:
                case ItemType.SILVER_CLAW:
                case ItemType.GOLD_CLAW:
                    CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BOOSTER_APPLY_CLAW);
                    break;
                case ItemType.LIGHTNING:
                    CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BOOSTER_APPLY_LIGHTNING);
                    break;
                case ItemType.HORIZONTAL_LIGHTNING:
                    CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BOOSTER_APPLY_LIGHTNING_HORZ);
                    break;
                case ItemType.VERTICAL_LIGHTNING:
                    CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BOOSTER_APPLY_LIGHTNING_VERT);
                    break;
                case ItemType.TORNADO:
                    CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BOOSTER_APPLY_TORNADO);
                    break;
            }
        }

        public static void TriggerSelectBonus(MysteryTutorial tutorial, GamePiece.MatchValueType bonusType)
        {
            CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BONUS_SELECT);
        }

        public static void TriggerMatchBonus(MysteryTutorial tutorial, GamePiece.MatchValueType bonusType)
        {
            CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BONUS_MATCH);
        }

        public static void TriggerApplyBonus(MysteryTutorial tutorial, GamePiece.MatchValueType bonusType)
        {
            CommonUtils.TriggerTutAction(tutorial, TutorialActionType.BONUS_APPLY);
        }
    }
}
