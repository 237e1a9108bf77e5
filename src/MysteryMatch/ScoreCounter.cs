/*
 * WinConditionDesc holds one level goal: its type, target and progress. It maps a goal type to a
 * piece color by subtracting a fixed offset from the WinConditionType value. ScoreCounter is a UI
 * widget that Init binds to one desc. It shows "current/target", colors the text by progress,
 * spawns the icon prefab indexed by the type, and reports completion. BUTTONS_REMOVE_PENALTY
 * counts down instead: Init fills it to the target, AddValue subtracts from it, and it stays
 * completed while above zero.
 */
using UnityEngine;
using UnityEngine.UI;
using ToolBox;
using System;

namespace MysteryMatch
{
    public class WinConditionDesc
    {
        public MysteryGeneral.WinConditionType WinType;
        public int ConditionCount;
        public int CurrentCount;

        public WinConditionDesc(MysteryGeneral.WinConditionType winType, int conditionCount)
        {
            WinType = winType;
            ConditionCount = conditionCount;
            CurrentCount = 0;
        }

        /// <summary>
        /// Offset 2. Example: a WinType whose value is 5 matches the color whose value is 3.
        /// </summary>
        public bool IsEqualToMatchValue(GamePiece.MatchValueType valueType)
        {
            int intVal = (int) valueType;
            int winVal =
                (int) WinType - 2; //нормализуем WinType к MatchValueType
            return (winVal == intVal);
        }

        /// <summary>
        /// Fireflies use offset 9 and lizards use offset 16; any other mark type never matches.
        /// Example: WinType 12 with MARK_FIREFLY matches color 3.
        /// </summary>
        public bool IsEqualToMarkType(TileMarkType markType, GamePiece.MatchValueType valueType)
        {
            int intVal = (int) valueType;
            int winVal;
            if (markType == TileMarkType.MARK_FIREFLY)
            {
                winVal =
                   (int)WinType - 9; //нормализуем WinType к MatchValueType
            }
            else if (markType == TileMarkType.MARK_LIZARD)
            {
                winVal =
                   (int)WinType - 16; //нормализуем WinType к MatchValueType
            }
            else
            {
                return false;
            }
            return (winVal == intVal);
        }

        /// <summary>
        /// Offset 29 maps button-clear goals to colors.
        /// </summary>
        public bool IsEqualToButtonClearType(GamePiece.MatchValueType valueType)
        {
            int intVal = (int)valueType;
            int winVal =
                (int)WinType - 29; //нормализуем WinType к MatchValueType
            return (winVal == intVal);
        }
        
    }

    public class ScoreCounter : MonoBehaviour
    {
        public GameObject ScoreImageParent;
        public Text CounterText;
        public Text DebugConditionTypeText;

        public WinConditionDesc WinDesc;
        
        public GameObject[] ConditionTypePrefabs;

        public void Init(WinConditionDesc desc)
        {
            WinDesc = desc;
            DebugConditionTypeText.text = WinDesc.WinType.ToString();

            if (IsPenaltyCounter())
            {
                // A penalty counter starts full and counts down.
                WinDesc.CurrentCount = WinDesc.ConditionCount; //set full count
            }

            Refresh();

            // A DISABLED counter is hidden, but its icon is still instantiated below.
            gameObject.SetActive(WinDesc.WinType != MysteryGeneral.WinConditionType.DISABLED);

            CommonUtils.DeleteAllChildren(ScoreImageParent);
            // The array is indexed by the WinType integer, so it needs an entry for every type
            // passed to Init, including DISABLED.
            GameObject scoreObj = Instantiate(ConditionTypePrefabs[(int)WinDesc.WinType]);
            scoreObj.transform.SetParent(ScoreImageParent.transform);
            scoreObj.transform.localPosition = Vector3.zero;
            scoreObj.transform.localScale = Vector3.one;
        }

        public bool IsPenaltyCounter()
        {
            return WinDesc.WinType == MysteryGeneral.WinConditionType.BUTTONS_REMOVE_PENALTY;
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void Refresh()
        {
            CounterText.text = WinDesc.CurrentCount.ToString() + "/" + WinDesc.ConditionCount.ToString();

            // Green at or above the target. A penalty counter then turns red at zero and yellow
            // anywhere between zero and full, so only a full penalty stays green.
            if (WinDesc.CurrentCount >= WinDesc.ConditionCount)
            {
                CounterText.color = Color.green;
            }
            else
            {
                CounterText.color = Color.white;
            }

            if (IsPenaltyCounter())
            {
                if (IsPenaltyFailed())
                {
                    CounterText.color = Color.red;
                }
                else if (WinDesc.CurrentCount < WinDesc.ConditionCount)
                {
                    CounterText.color = Color.yellow;
                }
            }
        }

        /// <summary>
        /// Tests only for zero; it does not check whether this is a penalty counter.
        /// </summary>
        public bool IsPenaltyFailed()
        {
            if (WinDesc.WinType == MysteryGeneral.WinConditionType.NONE)
            {
                return false;
            }
            return WinDesc.CurrentCount == 0;
        }

        public void AddValue(int value)
        {
            if (IsPenaltyCounter())
            {
                // Subtracts and clamps to 0..target. Example: target 5, current 2, value 3 gives
                // 0, a failed penalty. With current 4 and value -3, the 7 is capped to 5.
                WinDesc.CurrentCount = Math.Min(Math.Max(0, WinDesc.CurrentCount - value), WinDesc.ConditionCount);
            }
            else
            {
                // Normal goals are not capped and can exceed the target.
                WinDesc.CurrentCount = WinDesc.CurrentCount + value;
            }
            Refresh();
        }

        /// <summary>
        /// NONE is always complete; a penalty counter is complete while it is above zero; any other
        /// goal is complete once it reaches the target.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                if (WinDesc.WinType == MysteryGeneral.WinConditionType.NONE)
                {
                    return true;
                }

                if (IsPenaltyCounter())
                {
                    return WinDesc.CurrentCount > 0;
                }

                return WinDesc.CurrentCount >= WinDesc.ConditionCount;
            }
        }
    }
}
