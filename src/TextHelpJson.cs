/*
 * Holds plain public data for one tutorial hint and has no behavior of its own. It records the
 * cell types the hint covers and hides, its message, tooltip and dialog text, avatar types,
 * trafaret and arrow flags, and medallion values.
 */
using System.Collections.Generic;
using UnityEngine;
using static MysteryMatch.GamePiece;

public class TextHelpJson
{
    /// <summary>
    /// Both lists start empty, so a new instance can be iterated without a null check.
    /// </summary>
    public List<CellType> CellTypes = new List<CellType>();
    public List<CellType> UnvisibleCellTypes = new List<CellType>();
    public int PriorityId;
    public bool IsNotDescription;
    public bool HideArrow;
    public bool ShowTrafaret;
    public bool ShowAnimInTrafaret;
    public TutorialActionType TrafaretActionType;
    public TrafaretType TypeTrafaret;
    public bool IsTrafaretOnField;
    public TextPositionType TextPosType;
    public string MessageText;
    public TypeTooltipPosition TypePosition;
    public TutorialAvatarType AvatarType;
    public string TooltipDescText;
    public TutorialAvatarType FirstAvatarType;
    public TutorialAvatarType SecondAvatarType;
    public string[] DialogDescText;
    public int DialogWindowNumber;
    public DialogToTrafaretType TypeDialogToTrafaret;
    public int MedallionCharge;
    public MatchValueType MedallionColor;
}
