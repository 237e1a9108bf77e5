/*
 * Writes the texts and rune image of the briefing's top panel, as forwarded from BriffingWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using GameGeneral.Managers;

public class BriffingUpPanel : MonoBehaviour
{
	public Text BlockDescT;
	public Text LevelDescT;
	public Text DiaryT;
	public Image RuneDescI;
	public Animator CloseAnim;

	public void ChangeLevelDesc(int levelNo)
	{
		// The heading is the resolved "$Level" text, a space and the number, so level 7 ends in "
		// 7".
		LevelDescT.text = LocaleManager.Instance.Resolve("$Level") + " " + levelNo;
	}

	public void ChangeBlockDesc(string blockName)
	{
		BlockDescT.text = blockName;
	}

	public void ChangeDiary(string diaryRecord)
	{
		DiaryT.text = diaryRecord;
	}

	public void ChangeRuneImage(Sprite newRune)
	{
		RuneDescI.sprite = newRune;
	}
}
