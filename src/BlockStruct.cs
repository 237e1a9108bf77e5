using UnityEngine;

[System.Serializable]
public class BlockUpStruct
{
	public UnityEngine.UI.Text NeedStarsT;
	public UnityEngine.UI.Image DescImgBlock;
	public UnityEngine.UI.Button HideUnhideLevelsB;
	public Animator BlockAnim;
}

/// <summary>
/// One map block: its header, its level buttons and layout helpers.
/// </summary>
public class BlockStruct : MonoBehaviour
{
	public BlockUpStruct Block;
	public LevelStructUI[] Levels;
	public GameObject MyGO;
	public GameObject SeparatorGO;
	public ResizeContent Resize;
	[HideInInspector]
	public bool IsHide;
	//Просто для избежания лишних обновлений сортировок и измерений.
	//При унификации событий - можно переделать. Но оно работает - не ломайте пожалуйста.
}
