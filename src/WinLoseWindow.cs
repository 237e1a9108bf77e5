/*
 * Shows up to three task panels for an end-of-level window: left, centre and right at indices 0 to
 * 2. SetTaskCurrentAndNeedCount stores the counts and writes the "current/need" text.
 * SetTasksCondition then hides DISABLED panels and passes the rest to ChangeTaskPanel. That order
 * matters because ChangeTaskPanel picks stars and colours from the stored counts. Each drawn panel
 * instantiates a rune, kept in runes until RestartLevel, Exit or Next destroys them and raises its
 * delegate.
 */
using UnityEngine;
using UnityEngine.UI;
using MysteryGeneral;
using MysteryMatch;
using System.Collections.Generic;

public class WinLoseWindow : MonoBehaviour {

    /// <summary>
    /// Parameterless callback type shared by the three button events below.
    /// </summary>
    public delegate void OnLevelRestartHandle();
    /// <summary>
    /// Indexed 0 left, 1 centre, 2 right; the setters read exactly indices 0 to 2, so at least
    /// three entries are needed.
    /// </summary>
    public TaskAndAwardPanel[] Panels;
    public ScoreCounter ScoreCounterGO;

    [Space(10)]
    public Color NormalColorT;
    public Color NormalOutlineColorT;
    public Color ButRemColorT;
    public Color ButRemOutlineColorT;
    public Color NotNormalColorT;
    public Color NotNormalOutlineColorT;
    public Color NormalColorToSpr;
    public Color TranspColorToSpr;

    public OnLevelRestartHandle OnLevelRestart;
    public OnLevelRestartHandle OnExitClick;
    public OnLevelRestartHandle OnNextLevelClick;

    protected Vector3 RUNE_SIZE = new Vector3(35, 35, 35);
    /// <summary>
    /// Every rune made by ChangeTaskPanel; repeated SetTasksCondition calls keep adding to it until
    /// DestroyRunes runs.
    /// </summary>
    protected List<GameObject> runes = new List<GameObject>();

    /// <summary>
    /// Example: (10, 10, 15, 20, 20, 30) gives the texts "10/10", "15/20" and "20/30", and only the
    /// left goal counts as met.
    /// </summary>
    public void SetTaskCurrentAndNeedCount(int CurrentLeftCount, int NeedLeftCount, int CurrentCenterCount, int NeedCenterCount, int CurrentRightCount, int NeedRightCount) {
        Panels[0].CurrentCount = CurrentLeftCount;
        Panels[0].NeedCount = NeedLeftCount;
        Panels[1].CurrentCount = CurrentCenterCount;
        Panels[1].NeedCount = NeedCenterCount;
        Panels[2].CurrentCount = CurrentRightCount;
        Panels[2].NeedCount = NeedRightCount;
        Panels[0].Desc.text = Panels[0].CurrentCount + "/" + Panels[0].NeedCount;
        Panels[1].Desc.text = Panels[1].CurrentCount + "/" + Panels[1].NeedCount;
        Panels[2].Desc.text = Panels[2].CurrentCount + "/" + Panels[2].NeedCount;
    }

    /// <summary>
    /// Must follow SetTaskCurrentAndNeedCount, since ChangeTaskPanel compares the stored counts.
    /// </summary>
    public void SetTasksCondition(WinConditionType LeftType, WinConditionType CenterType, WinConditionType RightType) {
        if(LeftType != WinConditionType.DISABLED) {
            ChangeTaskPanel(LeftType, 0);
        }
        else {
            Panels[0].Panel.SetActive(false);
        }
        if (CenterType != WinConditionType.DISABLED) {
            ChangeTaskPanel(CenterType, 1);
        }
        else {
            Panels[1].Panel.SetActive(false);
        }
        if (RightType != WinConditionType.DISABLED) {
            ChangeTaskPanel(RightType, 2);
        }
        else {
            Panels[2].Panel.SetActive(false);
        }
    }

    /// <summary>
    /// Runes are destroyed first, and a delegate with no handlers is skipped; Exit and Next work
    /// the same way.
    /// </summary>
    public void RestartLevel() {
        DestroyRunes();
        if(OnLevelRestart != null) {
            OnLevelRestart();
        }
    }

    public void Exit() {
        DestroyRunes();
        if (OnExitClick != null) {
            OnExitClick();
        }
    }

    public void Next() {
        DestroyRunes();
        if (OnNextLevelClick != null) {
            OnNextLevelClick();
        }
    }

    protected virtual void ChangeTaskPanel(WinConditionType type, int panelType) {
        if(!Panels[panelType].Panel.activeSelf) {
            Panels[panelType].Panel.SetActive(true);
        }

        // A met goal (current >= need, e.g. 10/10) shows Stars[1] and the normal colours; an unmet
        // one (e.g. 15/20) shows Stars[0].
        if (Panels[panelType].CurrentCount >= Panels[panelType].NeedCount) {
            Panels[panelType].Stars[0].SetActive(false);
            Panels[panelType].Stars[1].SetActive(true);
            Panels[panelType].Desc.color = NormalColorT;
            Panels[panelType].Desc.GetComponent<CustomOutline>().effectColor = NormalOutlineColorT;
        }
        else {
            Panels[panelType].Stars[0].SetActive(true);
            Panels[panelType].Stars[1].SetActive(false);
            Panels[panelType].Desc.color = NotNormalColorT;
            Panels[panelType].Desc.GetComponent<CustomOutline>().effectColor = NotNormalOutlineColorT;
            // Unmet penalty goals with some progress get their own colour; at zero they keep the
            // unmet colour.
            if (Panels[panelType].CurrentCount > 0 && type == WinConditionType.BUTTONS_REMOVE_PENALTY) {
                Panels[panelType].Desc.color = ButRemColorT;
                Panels[panelType].Desc.GetComponent<CustomOutline>().effectColor = ButRemOutlineColorT;
            }
        }
        
        GameObject _descSpriteRune = GetSpriteRuneByType(type);
        runes.Add(_descSpriteRune);
        // The rune is parented first, then scaled and moved onto the rune image's world position,
        // so it sits on RuneI whatever its prefab position was.
        _descSpriteRune.transform.SetParent(Panels[panelType].RuneI.transform);
        if (_descSpriteRune.HasComponent<RectTransform>()) {
            _descSpriteRune.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        }
        _descSpriteRune.transform.localScale = RUNE_SIZE;
        ChangeRune(_descSpriteRune);
        _descSpriteRune.transform.position = Panels[panelType].RuneI.transform.position;

        // The image is reset to its sprite's native size and then shrunk to 1/2.9 of it, e.g.
        // 290×145 becomes 100×50.
        Panels[panelType].RuneI.SetNativeSize();
        Panels[panelType].RuneI.rectTransform.sizeDelta = new Vector2(Panels[panelType].RuneI.rectTransform.sizeDelta.x / 2.9f, Panels[panelType].RuneI.rectTransform.sizeDelta.y / 2.9f);

        // Full colour once the goal is met or exceeded.
        if (Panels[panelType].CurrentCount >= Panels[panelType].NeedCount) {
            ChangeColorInRunes(panelType, NormalColorToSpr);
        }
        else {
            ChangeColorInRunes(panelType, TranspColorToSpr);
        }
    }

    protected void ChangeColorInRunes(int panelType, Color color) {
        Panels[panelType].RuneI.color = color;
    }

    protected GameObject GetSpriteRuneByType(WinConditionType type) {
        // The prefab index is the enum's integer value, so ConditionTypePrefabs must be ordered
        // like WinConditionType.
        return Instantiate(ScoreCounterGO.ConditionTypePrefabs[(int)type]);
    }

    protected void DestroyRunes() {
        for (int i = 0; i < runes.Count; i++) {
            Destroy(runes[i]);
        }
        runes.Clear();
    }

    /// <summary>
    /// Moves the rune's sprites to the UICanvas sorting layer, one order higher. If the root has no
    /// SpriteRenderer, it walks the children and recurses into any child without one; a child that
    /// has a renderer is not searched further.
    /// </summary>
    protected void ChangeRune(GameObject runeGo) {
        if (runeGo.HasComponent<SpriteRenderer>()) {
            runeGo.GetComponent<SpriteRenderer>().sortingLayerName = "UICanvas";
            runeGo.GetComponent<SpriteRenderer>().sortingOrder = runeGo.GetComponent<SpriteRenderer>().sortingOrder + 1;
        }
        else {
            for (int y = 0; y < runeGo.transform.childCount; y++) {
                GameObject go = runeGo.transform.GetChild(y).gameObject;
                if (go.HasComponent<SpriteRenderer>()) {
                    go.GetComponent<SpriteRenderer>().sortingLayerName = "UICanvas";
                    go.GetComponent<SpriteRenderer>().sortingOrder = go.GetComponent<SpriteRenderer>().sortingOrder + 1;
                }
                else {
                    ChangeRune(go);
                }
            }
        }
    }

}
