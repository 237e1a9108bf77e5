/*
 * Serializable set of one level button's scene references, name, state and hidden id.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LevelStructUI
{
	public string LevelName;
	public GameObject[] Stars;
	public Button LevelB;
	public Animator LevelAnim;
	public LevelStateType LevelType;
	[HideInInspector]
	public int LevelId;
}
