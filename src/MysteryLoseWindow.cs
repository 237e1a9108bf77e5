/*
 * Draws one task panel of a lose window. It shows the panel and its first star, colours the
 * "current/need" text by whether the current count has reached the need, and places a new rune
 * from the shared prefab list onto the panel's rune image. Unlike the base version, it leaves
 * Stars[1] as it was, has no penalty colour and does not resize the rune image.
 */
using UnityEngine;
using UnityEngine.UI;
using MysteryGeneral;

public class MysteryLoseWindow : WinLoseWindow {

    protected override void ChangeTaskPanel(WinConditionType type, int panelType) {
        if (!Panels[panelType].Panel.activeSelf) {
            Panels[panelType].Panel.SetActive(true);
        }

        // Stars[0] is turned on whether or not the goal is met, so every shown panel carries it.
        Panels[panelType].Stars[0].SetActive(true);
        
        if (Panels[panelType].CurrentCount >= Panels[panelType].NeedCount) {
            Panels[panelType].Desc.color = NormalColorT;
            Panels[panelType].Desc.GetComponent<CustomOutline>().effectColor = NormalOutlineColorT;
        }
        else {
            Panels[panelType].Desc.color = NotNormalColorT;
            Panels[panelType].Desc.GetComponent<CustomOutline>().effectColor = NotNormalOutlineColorT;
        }
        
        GameObject _descSpriteRune = GetSpriteRuneByType(type);
        runes.Add(_descSpriteRune);
        _descSpriteRune.transform.SetParent(Panels[panelType].RuneI.transform);
        if (_descSpriteRune.HasComponent<RectTransform>()) {
            _descSpriteRune.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        }
        _descSpriteRune.transform.localScale = RUNE_SIZE;
        ChangeRune(_descSpriteRune);
        _descSpriteRune.transform.position = Panels[panelType].RuneI.transform.position;

        // The rune is full colour once the goal is met or exceeded.
        if(Panels[panelType].CurrentCount >= Panels[panelType].NeedCount) {
            ChangeColorInRunes(panelType, NormalColorToSpr);
        }
        else {
            ChangeColorInRunes(panelType, TranspColorToSpr);
        }
    }

}
