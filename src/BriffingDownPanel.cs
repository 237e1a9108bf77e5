/*
 * Drives the bottom strip of the briefing window: a row of booster cells, each a bundle of scene
 * references, plus the exit and play button animators. ChangeBusterStatus switches a cell between
 * a locked look and an unlocked, clickable look, and ChangeBusterInCell then puts an icon and a
 * count into the cell. Every method indexes Busters directly, so the cell number must lie within
 * the array.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class BriffingBusterCell
{
	public GameObject MyGO;
	public GameObject PlusGO;
	public GameObject RombGO;
	public GameObject DescIGO;
	public GameObject CountTGO;
	public Image BusterBackGroundI;
	public Image DescI;
	public Text CountT;
	public Animator PlusAnim;
	public Button MyB;
}

public class BriffingDownPanel : MonoBehaviour
{
	/// <summary>
	/// Divisor applied to the icon's native size, so the icon is shown at one third of it.
	/// </summary>
	private const float DIV_TO_SPRITE = 3f;
	public BriffingBusterCell[] Busters;
	public Animator ExitAnim;
	public Animator PlayAnim;
	public Sprite LockSprite;
	public Sprite UnlockSprite;
	
	public void ChangeBusterStatus(int busterNumber, bool isLock)
	{
		// Locked cells show only the lock background; the plus, romb, icon and count objects are
		// hidden and the button stops taking clicks.
		if (isLock)
		{
			Busters[busterNumber].PlusGO.SetActive(false);
			Busters[busterNumber].RombGO.SetActive(false);
			Busters[busterNumber].DescIGO.SetActive(false);
			Busters[busterNumber].CountTGO.SetActive(false);
			Busters[busterNumber].BusterBackGroundI.sprite = LockSprite;
			Busters[busterNumber].MyB.interactable = false;
			Busters[busterNumber].DescIGO.SetActive(false);
			Busters[busterNumber].CountTGO.SetActive(false);
		}
		else
		{
			Busters[busterNumber].PlusGO.SetActive(true);
			Busters[busterNumber].RombGO.SetActive(true);
			Busters[busterNumber].DescIGO.SetActive(true);
			Busters[busterNumber].CountTGO.SetActive(true);
			Busters[busterNumber].BusterBackGroundI.sprite = UnlockSprite;
			Busters[busterNumber].MyB.interactable = true;
		}
	}

	public void ChangeBusterInCell(int busterNumber, Sprite currentSprite, int count)
	{
		Busters[busterNumber].DescIGO.SetActive(true);
		Busters[busterNumber].DescI.sprite = currentSprite;
		Busters[busterNumber].DescI.SetNativeSize();
		// SetNativeSize first sizes the rect to the sprite, and the rect is then shrunk from that
		// size: a 120 by 90 native icon ends up 40 by 30.
		Busters[busterNumber].DescI.rectTransform.sizeDelta = new Vector2(Busters[busterNumber].DescI.rectTransform.rect.width / DIV_TO_SPRITE,
			Busters[busterNumber].DescI.rectTransform.rect.height / DIV_TO_SPRITE);
		Busters[busterNumber].CountTGO.SetActive(true);
		// Concatenating with an empty string turns the count into its text, so 5 shows as "5".
		Busters[busterNumber].CountT.text = string.Empty + count;
	}

	public void PlusAnimPlay(int numberBuster)
	{
		Busters[numberBuster].PlusAnim.SetTrigger("IsBPress");
	}
}
