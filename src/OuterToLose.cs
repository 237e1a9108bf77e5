/*
 * At Start, fills the MysteryLoseWindow on the first child with the same fixed counts and
 * conditions that OuterToWin uses.
 */
using UnityEngine;
using MysteryGeneral;

public class OuterToLose : MonoBehaviour {
    private MysteryLoseWindow loseWindow;

    private void Start() {
        loseWindow = gameObject.transform.GetChild(0).GetComponent<MysteryLoseWindow>();
        loseWindow.SetTaskCurrentAndNeedCount(10, 10, 15, 20, 20, 30);
        loseWindow.SetTasksCondition(WinConditionType.DISABLED, WinConditionType.SCORE_YELLOW, WinConditionType.FIREFLY_BLUE);
    }

}
