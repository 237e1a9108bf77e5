using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One goal panel of the end-of-level and settings windows.
/// </summary>
[Serializable]
public class TaskAndAwardPanel
{
    public GameObject Panel;
    public GameObject[] Stars;
    public Text Desc;
    public Image RuneI;
    public int CurrentCount;
    public int NeedCount;
}
