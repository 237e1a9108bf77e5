/*
 * At Start, fills the MysteryWinWindow on the first child with fixed task counts and conditions:
 * left panel hidden, centre and right shown.
 */
using UnityEngine;

namespace MysteryGeneral {
    public class OuterToWin : MonoBehaviour {
        private MysteryWinWindow winWindow;

        private void Start() {
            winWindow = gameObject.transform.GetChild(0).GetComponent<MysteryWinWindow>();
            winWindow.SetTaskCurrentAndNeedCount(10, 10, 15, 20, 20, 30);
            winWindow.SetTasksCondition(WinConditionType.DISABLED, WinConditionType.SCORE_YELLOW, WinConditionType.FIREFLY_BLUE);
        }
    }
}
