/*
 * Debug panel that records which piece match type was clicked, shows its name in a text field, and
 * can show or hide a clock object.
 */
using UnityEngine;
using UnityEngine.UI;

using ToolBox;
using Utils.SafeCurrency;
using MysteryMatch;

namespace Gui
{
    public class DebugCheatPanel : MonoBehaviour
    {
        public Text SelectedPieceText;

        [Header("Debug Controls")]
        public GameObject ClockRef;

        protected GamePiece.MatchValueType mSelectedType = GamePiece.MatchValueType.Unknown;

        public GamePiece.MatchValueType SelectedType { get { return mSelectedType; } }

        /// <summary>
        /// The UI passes a raw int that is cast straight to the enum. A number with no named member
        /// is still stored and displays as digits.
        /// </summary>
        public void OnSelectPieceClick(int valueType)
        {
            GamePiece.MatchValueType pieceType = (GamePiece.MatchValueType)valueType;
            mSelectedType = pieceType;
            SelectedPieceText.text = pieceType.ToString();
        }

        public void SetControlsVisibility(bool enabled)
        {
            // ClockRef is optional; without one, the visibility call does nothing.
            if (ClockRef != null)
            {
                ClockRef.SetActive(enabled);
            }
        }
    }
}
