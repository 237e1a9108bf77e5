/*
 * On Start, gets SettingsInGame from the first child and fills it with fixed values: captions,
 * task counts and then condition types. Counts go first because the condition step reads them.
 */
using UnityEngine;

public class OuterToSettingsInGame : MonoBehaviour
{
    private SettingsInGame settings;

    private void Start()
    {
        settings = transform.GetChild(0).GetComponent<SettingsInGame>();

        settings.ChangeBlockDesc(4);
        settings.ChangeLevelDesc(23);

        settings.SetTaskCurrentAndNeedCount(10, 10, 20, 20, 20, 30);

        settings.SetTasksCondition(MysteryGeneral.WinConditionType.FIREFLY_CYAN, MysteryGeneral.WinConditionType.SCORE_YELLOW, MysteryGeneral.WinConditionType.SCORE_CYAN);
    }
}
