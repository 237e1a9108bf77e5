using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// Extends the settings window with up to three task panels (Panels 0, 1, 2 for left, center,
/// right), level and block captions, and restart and exit callbacks. SetTaskCurrentAndNeedCount
/// must run before SetTasksCondition, because the latter compares each panel's CurrentCount with
/// NeedCount to choose which star to show and, for the center panel, which background to show.
/// </summary>
public class SettingsInGame : MysterySettings {
  public TaskAndAwardPanel[] Panels;
  public GameObject[] CenterPanelBGs;

  public Text BlockDescT;
  public Text LevelDescT;

  public delegate void OnLevelRestartHandle();

  public OnLevelRestartHandle OnLevelRestart;
  public OnLevelRestartHandle OnLevelExit;

  public void SetTaskCurrentAndNeedCount(int CurrentLeftCount, int NeedLeftCount, int CurrentCenterCount, int NeedCenterCount, int CurrentRightCount, int NeedRightCount)
  {
    Panels[0].CurrentCount = CurrentLeftCount;
    Panels[0].NeedCount = NeedLeftCount;

    Panels[1].CurrentCount = CurrentCenterCount;
    Panels[1].NeedCount = NeedCenterCount;

    Panels[2].CurrentCount = CurrentRightCount;
    Panels[2].NeedCount = NeedRightCount;
  }

  public void SetTasksCondition(MysteryGeneral.WinConditionType LeftType, MysteryGeneral.WinConditionType CenterType, MysteryGeneral.WinConditionType RightType)
  {
    // A NONE type hides that panel. Any other type only makes it visible, because ChangeTaskPanel
    // does not read the type.
    if (LeftType != MysteryGeneral.WinConditionType.NONE)
      ChangeTaskPanel(LeftType, 0);
    else
      Panels[0].Panel.SetActive(false);

    if (CenterType != MysteryGeneral.WinConditionType.NONE)
    {
      this.ChangeTaskPanel(CenterType, 1);
      // Uses exact equality, so with 20 and 20 the completed background (index 1) shows, while 21
      // and 20 shows index 0.
      if (Panels[1].CurrentCount == Panels[1].NeedCount)
      {
        CenterPanelBGs[0].SetActive(false);
        CenterPanelBGs[1].SetActive(true);
      }
      else
      {
        CenterPanelBGs[0].SetActive(true);
        CenterPanelBGs[1].SetActive(false);
      }
    }
    else
      Panels[1].Panel.SetActive(false);

    if (RightType != MysteryGeneral.WinConditionType.NONE)
      ChangeTaskPanel(RightType, 2);
    else
      Panels[2].Panel.SetActive(false);
  }

  public void ChangeBlockDesc(int blockNumber)
  {
    // Always clears the caption, whatever blockNumber is passed.
    BlockDescT.text = string.Empty;
  }

  public void ChangeLevelDesc(int levelNumber)
  {
   // With levelNumber 23 this sets the resolved "$Level" text, a space and "23".
   LevelDescT.text = GameGeneral.Managers.LocaleManager.Instance.Resolve("$Level") + " " + levelNumber;
  }

  public void RestartLevel()
  {
    // The callback runs before CloseWindow, so the handler sees the window still active.
    if (this.OnLevelRestart != null)
      this.OnLevelRestart();
    this.CloseWindow();
  }

  public void Next()
  {
    if (this.OnLevelExit != null)
      this.OnLevelExit();
    this.CloseWindow();
  }

  private void ChangeTaskPanel(MysteryGeneral.WinConditionType type, int panelType)
  {
    if (!Panels[panelType].Panel.activeSelf)
      Panels[panelType].Panel.SetActive(true);

    // A count that is equal marks the task as done (Stars[1]). A count above or below the need
    // shows Stars[0].
    if (Panels[panelType].CurrentCount == Panels[panelType].NeedCount)
    {
      Panels[panelType].Stars[0].SetActive(false);
      Panels[panelType].Stars[1].SetActive(true);
    }
    else
    {
      Panels[panelType].Stars[0].SetActive(true);
      Panels[panelType].Stars[1].SetActive(false);
    }
  }
}
