/*
 * Masks the board and UI around one tutorial step. Start builds an 11×11 grid of TrafaretFieldCell
 * objects: IsHide true marks a cell as an opening, and IsTileBlocked reports a tile as blocked
 * only while its cell is not one. ShowTrafaret reads CurrentType, the two cell type lists,
 * IsTrafaretOnField and MessageCount. It then shows the TrafaretUI for CurrentType, sets which
 * cells are open and tweens the shadow sprites with DOTween. OnTutorialActionComplete undoes this
 * through HideTrafaret once the step's action arrives. IsBoosterBlocked and IsMedalionBlocked let
 * other input through only for that action.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MysteryMatch;

public class TutorialTrafaret : MonoBehaviour {

    public MysteryTutorial MainTutorial;

    /// <summary>
    /// Indexed by the integer value of TrafaretType, so the array order must follow that enum; NONE
    /// selects no entry.
    /// </summary>
    public TrafaretUI[] Trafarets;
    /// <summary>
    /// SetBlockerState uses entries 0 to 3 for MEDALION, BUSTER_UP, BUSTER_MIDDLE and BUSTER_DOWN.
    /// </summary>
    public Image[] Blockers;
    /// <summary>
    /// Prefab cloned 121 times by CreateCells; each clone must carry a TrafaretFieldCell.
    /// </summary>
    public GameObject FieldCell;
    public Transform RootToFieldTraf;
    public LevelBoard LevelB;

    [Space(10)]
    public Color NormalTrafaretColor;
    public Color UnvisibleTrafaretColor;

    /// <summary>
    /// When true, ShowTrafaret blocks the whole grid and then opens only CurrentCellTypes;
    /// HideTrafaret sets it back to false.
    /// </summary>
    [HideInInspector]
    public bool IsTrafaretOnField;
    [HideInInspector]
    public TutorialActionType CurrentActionType;
    /// <summary>
    /// Cells of these types become openings, and their own sprite is set to UnvisibleTrafaretColor.
    /// </summary>
    [HideInInspector]
    public List<CellType> CurrentCellTypes = new List<CellType>();
    /// <summary>
    /// Cells of these types are made blocked after the shadows are drawn, so they stop input
    /// without changing what is shown.
    /// </summary>
    [HideInInspector]
    public List<CellType> UnvisibleCellTypes = new List<CellType>();
    /// <summary>
    /// Fade durations in seconds for every tween here; TimeToHide also delays switching off the UI
    /// piece.
    /// </summary>
    [HideInInspector]
    public float TimeToHide, TimeToShow;
    [HideInInspector]
    public TrafaretType CurrentType;
    [HideInInspector]
    public bool ShowAnimInTrafaret;
    /// <summary>
    /// Light animations start only when this is exactly 1.
    /// </summary>
    [HideInInspector]
    public int MessageCount;

    /// <summary>
    /// Grid side length: 11 gives 121 cells, and both the cell type index and the neighbour offsets
    /// in ActivateCellShadows are derived from it.
    /// </summary>
    private int cellMatrixSize = 11;
    private List<TrafaretFieldCell> currentCells = new List<TrafaretFieldCell>();
    private TrafaretUI currentTrafaret;
    /// <summary>
    /// Scratch flags for ActivateCellShadows, reset after each opening.
    /// </summary>
    private bool left, right, up, down, free;

    /// <summary>
    /// Sets both fade times to 1 second, overwriting any value stored earlier. It leaves
    /// CurrentType at NONE, so no UI piece is picked until it is set.
    /// </summary>
    private void Start () {
        CreateCells();
        TimeToShow = 1f;
        TimeToHide = 1f;
        CurrentType = TrafaretType.NONE;
        InitTrafaretUIColors();
    }

    /// <summary>
    /// Toggles raycastTarget on the blocker that belongs to CurrentType; NONE and any other type
    /// change nothing.
    /// </summary>
    public void SetBlockerState(bool setValue) {
        switch(CurrentType) {
            case TrafaretType.MEDALION:
            Blockers[0].raycastTarget = setValue;
            break;
            case TrafaretType.BUSTER_UP:
            Blockers[1].raycastTarget = setValue;
            break;
            case TrafaretType.BUSTER_MIDDLE:
            Blockers[2].raycastTarget = setValue;
            break;
            case TrafaretType.BUSTER_DOWN:
            Blockers[3].raycastTarget = setValue;
            break;
        }
    }

    /// <summary>
    /// Does nothing until the tutorial text has been read to the end and the action matches
    /// CurrentActionType. Then it hides the mask, closes an open tooltip or dialog with the JSON
    /// that IsTutorialFromFolder selects, and saves the step as ended.
    /// </summary>
    public void OnTutorialActionComplete(TutorialActionType actionType) {
        if(!MainTutorial.IsTextReadToEnd) {
            return;
        }
        if(actionType != CurrentActionType) {
            return;
        }
        HideTrafaret();
        if(MainTutorial.Tooltip.gameObject.activeSelf) {
            if(MainTutorial.IsTutorialFromFolder) {
                MainTutorial.Tooltip.OffTooltip(MainTutorial.TutorialsJsonFromFolder);
            }
            else {
                MainTutorial.Tooltip.OffTooltip(MainTutorial.TutorialsJsonFromRes);
            }
        }
        if(MainTutorial.Dialog.gameObject.activeSelf) {
            if(MainTutorial.IsTutorialFromFolder) {
                MainTutorial.Dialog.OffDialog(MainTutorial.TutorialsJsonFromFolder);
            }
            else {
                MainTutorial.Dialog.OffDialog(MainTutorial.TutorialsJsonFromRes);
            }
        }
        MainTutorial.SaveTutorialEnd();
    }

    public void ShowTrafaret() {
        currentTrafaret = GetTrafaretByType();
        // With no cell types listed, only the UI piece is shown: every cell sprite fades out and
        // the cells' IsHide flags are left as they were.
        if(CurrentCellTypes.Count == 0 && UnvisibleCellTypes.Count == 0) {
            DiactivateField();
            if(currentTrafaret != null) {
                currentTrafaret.gameObject.SetActive(true);
                currentTrafaret.ShowImages(TimeToHide, TimeToShow);
                if (MessageCount == 1) {
                    ShowTrafaretAnim();
                }
            }
            return;
        }
        if (currentTrafaret != null) {
            // On-field steps start from a fully blocked grid that ActivateCells then opens;
            // otherwise every cell is marked open and all tiles are free.
            if (IsTrafaretOnField) {
                OffCells();
            }
            else {
                OnCells();
            }
            currentTrafaret.gameObject.SetActive(true);
            currentTrafaret.ShowImages(TimeToHide, TimeToShow);
            if (MessageCount == 1) {
                ShowTrafaretAnim();
            }
        }
        // With CurrentType NONE the block above is skipped, so ActivateCells opens the listed
        // cells on top of whatever flags the cells already had.
        if(IsTrafaretOnField) {
            ActivateCells();
        }
    }

    public void HideTrafaret() {
        // Light animations are stopped on every active static UI piece, not just the current one.
        for(int i = 0; i < Trafarets.Length; i++) {
            if(Trafarets[i].isActiveAndEnabled && Trafarets[i].IsAnimStatic) {
                Trafarets[i].OffLightAnim();
            }
        }
        if (currentTrafaret != null) {
            currentTrafaret.HideImages(TimeToHide, TimeToShow);
            if(ShowAnimInTrafaret) {
                currentTrafaret.OffLightAnim();
            }
            // The coroutine switches the UI piece off only after its TimeToHide fade has had time
            // to run.
            StartCoroutine(OffTrafaretCoroutine());
        }
        if(IsTrafaretOnField) {
            DiactivateCells();
            IsTrafaretOnField = false;
        }
    }

    /// <summary>
    /// Linear scan of the 121 cells; coordinates outside 0 to 10 match no cell and are reported
    /// free.
    /// </summary>
    public bool IsTileBlocked(int i, int j) {
        bool _result = false;
        for(int c = 0; c < currentCells.Count; c++) {
            if(currentCells[c].X == i && currentCells[c].Y == j && !currentCells[c].IsHide) {
                _result = true;
                break;
            }
        }
        return _result;
    }

    /// <summary>
    /// Blocked by default, and free for every slot while the tutorial is inactive. Otherwise a slot
    /// is free only when CurrentType shows it (BUSTER_UP 0, BUSTER_MIDDLE 1, BUSTER_DOWN 2) and the
    /// step waits for one of the five BOOSTER_SELECT actions. For example, BUSTER_MIDDLE with
    /// BOOSTER_SELECT_CLAW frees slot 1 while 0 and 2 stay blocked.
    /// </summary>
    public bool IsBoosterBlocked(int blockNumber) {
        bool _result = true;
        if(!MainTutorial.IsActive) {
            _result = false;
        }
        if(CurrentType == TrafaretType.BUSTER_UP && blockNumber == 0) {
            if(CurrentActionType == TutorialActionType.BOOSTER_SELECT_CLAW ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_LIGHTNING ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_LIGHTNING_HORZ ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_LIGHTNING_VERT ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_TORNADO) {

                _result = false;
            }
        }
        if(CurrentType == TrafaretType.BUSTER_MIDDLE && blockNumber == 1) {
            if(CurrentActionType == TutorialActionType.BOOSTER_SELECT_CLAW ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_LIGHTNING ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_LIGHTNING_HORZ ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_LIGHTNING_VERT ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_TORNADO) {

                _result = false;
            }
        }
        if(CurrentType == TrafaretType.BUSTER_DOWN && blockNumber == 2) {
            if (CurrentActionType == TutorialActionType.BOOSTER_SELECT_CLAW ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_LIGHTNING ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_LIGHTNING_HORZ ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_LIGHTNING_VERT ||
                CurrentActionType == TutorialActionType.BOOSTER_SELECT_TORNADO) {

                _result = false;
            }
        }
        return _result;
    }

    /// <summary>
    /// Free while the tutorial is inactive, or when the MEDALION mask is up and the step waits for
    /// MEDALLION_ACTIVATION; blocked otherwise.
    /// </summary>
    public bool IsMedalionBlocked() {
        bool _result = true;
        if(!MainTutorial.IsActive) {
            _result = false;
        }
        if(CurrentType == TrafaretType.MEDALION && CurrentActionType == TutorialActionType.MEDALLION_ACTIVATION) {
            _result = false;
        }
        return _result;
    }

    public bool IsTrafaretHasAction() {
        return CurrentActionType != TutorialActionType.NONE;
    }

    /// <summary>
    /// Fades every cell sprite and shadow piece out, stops running lights and marks every cell
    /// open, so IsTileBlocked then reports all tiles free.
    /// </summary>
    public void DiactivateCells() {
        for(int i = 0; i < currentCells.Count; i++) {
            if(currentCells[i].IsLightOn) {
                currentCells[i].OffAnimLight();
            }

            OnOffShadow(currentCells[i].MySpriteRend, true);
            OffAllShadowPieces(currentCells[i]);

            if(!currentCells[i].IsHide) {
                currentCells[i].IsHide = true;
            }
        }
    }

    public void ActivateLightAnimation() {
        for(int i = 0; i < currentCells.Count; i++) {
            if(currentCells[i].IsHide) {
                currentCells[i].OpenLightGo.SetActive(true);
                currentCells[i].AnimateLight();
            }
        }
    }

    public void ShowTrafaretAnim() {
        if(ShowAnimInTrafaret) {
            currentTrafaret.AnimateLight();
        }
    }

    /// <summary>
    /// Returns null for NONE, which ShowTrafaret and HideTrafaret check before using the piece.
    /// </summary>
    private TrafaretUI GetTrafaretByType() {
        if(CurrentType != TrafaretType.NONE) {
            return Trafarets[(int)CurrentType];
        }
        return null;
    }

    /// <summary>
    /// Cells are created column by column, so cell (i, j) sits at list index i * 11 + j, which the
    /// neighbour lookups in ActivateCellShadows rely on.
    /// </summary>
    private void CreateCells() {
        for(int i = 0; i < cellMatrixSize; i++) {
            for(int j = 0; j < cellMatrixSize; j++) {
                GameObject _cell = Instantiate(FieldCell);
                _cell.transform.parent = RootToFieldTraf;
                _cell.transform.localPosition = new Vector2(i, j);
                _cell.name = "TF_" + i + ":" + j;
                
                TrafaretFieldCell fieldCell = _cell.GetComponent<TrafaretFieldCell>();
                fieldCell.X = i;
                fieldCell.Y = j;
                fieldCell.MyCellType = GetCellType(i, j);
                // Open, as DiactivateCells leaves them: a level that starts no tutorial (a misty
                // one) finds every tile free.
                fieldCell.IsHide = true;

                currentCells.Add(fieldCell);
            }
        }
    }

    private void OffCells() {
        for (int i = 0; i < currentCells.Count; i++) {
            currentCells[i].IsHide = false;
        }
    }

    private void OnCells() {
        for (int i = 0; i < currentCells.Count; i++) {
            currentCells[i].IsHide = true;
        }
    }

    /// <summary>
    /// Openings get their colour set at once, not tweened. After the loop, shadows are chosen from
    /// the openings, blocked cells inside the board are faded in, and only then UnvisibleCellTypes
    /// are blocked, so that last step changes input only, not the shadows and sprites already
    /// chosen.
    /// </summary>
    private void ActivateCells() {   
        for(int i = 0; i < CurrentCellTypes.Count; i++) {
            for(int cell = 0; cell < currentCells.Count; cell++) {
                if(currentCells[cell].MyCellType == CurrentCellTypes[i]) {
                    currentCells[cell].MySpriteRend.color = UnvisibleTrafaretColor;
                    currentCells[cell].IsHide = true;
                }
            }
        }
        ActivateCellShadows();
        ActivateShowCells();
        ActivateUnvisibleTrafaret();
        if (MessageCount == 1) {
            ActivateLightAnimation();
        }
    }

    /// <summary>
    /// The type is the enum value at index character * 11 + number; for example (2, 3) gives 25.
    /// The A1 start value is always overwritten.
    /// </summary>
    private CellType GetCellType(int character, int number) {
        CellType type = CellType.A1;
        int index = character * cellMatrixSize + number;
        type = (CellType)index;
        return type;
    }

    /// <summary>
    /// Chooses border, corner or open shadow pieces for each opening from the four side flags: a
    /// side is open where the neighbouring cell is an opening too. Each branch matches one flag
    /// combination, and the flags are reset after every opening.
    /// </summary>
    private void ActivateCellShadows() {
        for(int i = 0; i < currentCells.Count; i++) {
            // Only openings get pieces. For example, cell (3, 5) is at index 38, its left and
            // right neighbours at 27 and 49, and its down and up neighbours at 37 and 39; the
            // bounds checks stop the lookups at the grid edge.
            if(currentCells[i].IsHide) {
                // Cells are listed by x, then y (see CreateCells); up is y + 1.
                left = currentCells[i].X > 0 && currentCells[i - cellMatrixSize].IsHide;
                right = currentCells[i].X < cellMatrixSize - 1 && currentCells[i + cellMatrixSize].IsHide;
                down = currentCells[i].Y > 0 && currentCells[i - 1].IsHide;
                up = currentCells[i].Y < cellMatrixSize - 1 && currentCells[i + 1].IsHide;
                // When all four neighbours are openings, no branch below matches, so the cell
                // shows no piece.
                if(left && right && up && down && free) {
                    //none shadows
                }
                // One closed side lights its border: Borders[1] for left, [0] for right, [2] for
                // up, [3] for down; two opposite closed sides light both.
                if(!left && right && up && down) {
                    currentCells[i].BordersGo[1].SetActive(true);
                    OnOffShadow(currentCells[i].Borders[1], false);
                }
                if(left && !right && up && down) {
                    currentCells[i].BordersGo[0].SetActive(true);
                    OnOffShadow(currentCells[i].Borders[0], false);
                }
                if(left && right && !up && down) {
                    currentCells[i].BordersGo[2].SetActive(true);
                    OnOffShadow(currentCells[i].Borders[2], false);
                }
                if(left && right && up && !down) {
                    currentCells[i].BordersGo[3].SetActive(true);
                    OnOffShadow(currentCells[i].Borders[3], false);
                }
                if(!left && !right && up && down) {
                    currentCells[i].BordersGo[1].SetActive(true);
                    currentCells[i].BordersGo[0].SetActive(true);
                    OnOffShadow(currentCells[i].Borders[1], false);
                    OnOffShadow(currentCells[i].Borders[0], false);
                }
                if(left && right && !up && !down) {
                    currentCells[i].BordersGo[2].SetActive(true);
                    currentCells[i].BordersGo[3].SetActive(true);
                    OnOffShadow(currentCells[i].Borders[2], false);
                    OnOffShadow(currentCells[i].Borders[3], false);
                }
                // Two adjacent closed sides use a corner: Corners[0] for left and up, [2] for left
                // and down, [1] for right and up, [3] for right and down.
                if(!left && right && !up && down) {
                    currentCells[i].CornersGo[0].SetActive(true);
                    OnOffShadow(currentCells[i].Corners[0], false);
                }
                if(!left && right && up && !down) {
                    currentCells[i].CornersGo[2].SetActive(true);
                    OnOffShadow(currentCells[i].Corners[2], false);
                }
                if(left && !right && !up && down) {
                    currentCells[i].CornersGo[1].SetActive(true);
                    OnOffShadow(currentCells[i].Corners[1], false);
                }
                if(left && !right && up && !down) {
                    currentCells[i].CornersGo[3].SetActive(true);
                    OnOffShadow(currentCells[i].Corners[3], false);
                }
                // With three closed sides, the Opens list keyed by the one open side (1 left, 0
                // right, 2 up, 3 down) fades in, matching that OpensGo index.
                if(left && !right && !up && !down) {
                    currentCells[i].OpensGo[1].SetActive(true);
                    foreach(KeyValuePair<int, List<SpriteRenderer>> pair in currentCells[i].Opens) {
                        if(pair.Key == 1) {
                            for(int index = 0; index < pair.Value.Count; index++) {
                                OnOffShadow(pair.Value[index], false);
                            }
                        }
                    }
                }
                if(!left && right && !up && !down) {
                    currentCells[i].OpensGo[0].SetActive(true);
                    foreach (KeyValuePair<int, List<SpriteRenderer>> pair in currentCells[i].Opens) {
                        if (pair.Key == 0) {
                            for (int index = 0; index < pair.Value.Count; index++) {
                                OnOffShadow(pair.Value[index], false);
                            }
                        }
                    }
                }
                if(!left && !right && up && !down) {
                    currentCells[i].OpensGo[2].SetActive(true);
                    foreach (KeyValuePair<int, List<SpriteRenderer>> pair in currentCells[i].Opens) {
                        if (pair.Key == 2) {
                            for (int index = 0; index < pair.Value.Count; index++) {
                                OnOffShadow(pair.Value[index], false);
                            }
                        }
                    }
                }
                if(!left && !right && !up && down) {
                    currentCells[i].OpensGo[3].SetActive(true);
                    foreach (KeyValuePair<int, List<SpriteRenderer>> pair in currentCells[i].Opens) {
                        if (pair.Key == 3) {
                            for (int index = 0; index < pair.Value.Count; index++) {
                                OnOffShadow(pair.Value[index], false);
                            }
                        }
                    }
                }
                // An opening with no open neighbour uses the separate Open piece set.
                if(!left && !right && !up && !down) {
                    currentCells[i].OpenGo.SetActive(true);
                    for(int index = 0; index < currentCells[i].Open.Count; index++) {
                        OnOffShadow(currentCells[i].Open[index], false);
                    }
                }
                left = false;
                right = false;
                up = false;
                down = false;
                free = false;
            }
        }
    }

    /// <summary>
    /// Fades in only blocked cells inside LevelB's Width and Height; for a board 8 wide, columns 8
    /// to 10 stay faded out.
    /// </summary>
    private void ActivateShowCells() {
        for(int i = 0; i < currentCells.Count; i++) {
            if (!currentCells[i].IsHide && currentCells[i].X < LevelB.Width && currentCells[i].Y < LevelB.Height) {
                OnOffShadow(currentCells[i].MySpriteRend, false);
            }
        }
    }

    /// <summary>
    /// Corners.Length also bounds Borders, InnerInCorners and InnerOutCorners, so those arrays need
    /// at least as many entries.
    /// </summary>
    private void OffAllShadowPieces(TrafaretFieldCell cell) {
        for(int i = 0; i < cell.Corners.Length; i++) {
            OnOffShadow(cell.Corners[i], true);
            OnOffShadow(cell.Borders[i], true);
            OnOffShadow(cell.InnerInCorners[i], true);
            OnOffShadow(cell.InnerOutCorners[i], true);
        }
        for(int i = 0; i < cell.Open.Count; i++) {
            OnOffShadow(cell.Open[i], true);
        }
        foreach (KeyValuePair<int, List<SpriteRenderer>> pair in cell.Opens) {
            for (int index = 0; index < pair.Value.Count; index++) {
                OnOffShadow(pair.Value[index], true);
            }
        }
    }

    /// <summary>
    /// Linear DOTween colour fade: true fades to UnvisibleTrafaretColor over TimeToHide, false
    /// fades to NormalTrafaretColor over TimeToShow.
    /// </summary>
    private void OnOffShadow(SpriteRenderer sprite, bool isHide) {
        if (isHide) {
            sprite.DOColor(UnvisibleTrafaretColor, TimeToHide).SetEase(Ease.Linear);
        }
        else {
            sprite.DOColor(NormalTrafaretColor, TimeToShow).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// A type listed in both lists ends up blocked, since this runs after the openings are set.
    /// </summary>
    private void ActivateUnvisibleTrafaret() {
        for(int i = 0; i < UnvisibleCellTypes.Count; i++) {
            for(int cell = 0; cell < currentCells.Count; cell++) {
                if(currentCells[cell].MyCellType == UnvisibleCellTypes[i]) {
                    currentCells[cell].IsHide = false;
                }
            }
        }
    }

    /// <summary>
    /// Fades only the cell sprites; shadow pieces and IsHide flags are untouched.
    /// </summary>
    private void DiactivateField() {
        for(int i  = 0; i < currentCells.Count; i++) {
            OnOffShadow(currentCells[i].MySpriteRend, true);
        }
    }

    /// <summary>
    /// Gives every UI piece the same two colours that the cell sprites fade between.
    /// </summary>
    private void InitTrafaretUIColors() {
        for(int i = 0; i < Trafarets.Length; i++) {
            Trafarets[i].SetColors(NormalTrafaretColor, UnvisibleTrafaretColor);
        }
    }

    private IEnumerator OffTrafaretCoroutine() {
        // Taken before the wait, so the object switched off is the one being hidden even if
        // currentTrafaret changes during the delay.
        GameObject offGo = currentTrafaret.gameObject;
        yield return new WaitForSeconds(TimeToHide);
        offGo.SetActive(false);
        yield break;
    }

}
