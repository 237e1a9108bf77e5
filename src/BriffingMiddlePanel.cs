/*
 * Fills the briefing's star panels, one per win condition, each with a rune object, the needed
 * count, an on or off background and prize blocks. Rune instances made elsewhere are handed to
 * ChangeStarPanel, which parents them under the panel's rune image, moves their sprite renderers
 * into the UI sorting layer and records them in Runes. DestroyRunes must run before the panels are
 * filled again, or the old runes stay on screen. Panel 0 uses its own "first" sprites, and the
 * other panels share one on/off pair. CheckAndChangeStarPanels swaps the vertical slots of panels
 * 1 and 2 when only the third star is met, and puts them back otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[System.Serializable]
public class BriffingStarPanel
{
	public Image BackGround;
	public Image RuneI;
	public Text TaskCountNeedT;
	public GameObject[] PrizeBlocksGO;
	public Image[] PrizeBlocksI;
	public GameObject[] InPrizeBlocksGO;
	public Image[] InPrizeBlocksI;
	public RectTransform MyRectT;
	public GameObject StarPanelGO;
}

public class BriffingMiddlePanel : MonoBehaviour
{
	/// <summary>
	/// Local Y of the second and third panel slots; -40.5 is the higher slot, -99.9 the lower.
	/// </summary>
	private const float STAR_PANEL_TWO_POS_Y = -40.5f;
	private const float STAR_PANEL_THREE_POS_Y = -99.9f;
	public BriffingStarPanel[] Stars;
	public Image DescBlockI;
	[Space(10)]
	[Header("Возможные состояния")]
	public Sprite FirstStarOn;
	public Sprite FirstStarOff;
	public Sprite FirstBlockOn;
	public Sprite FirstBlockOff;
	public Sprite StarOn;
	public Sprite StarOff;
	public Sprite BlockOn;
	public Sprite BlockOff;
	[Space(10)]
	[Header("Временное хранилище спрайтов призов")]
	public Sprite[] PrizeSprites;
	[HideInInspector]
	public List<GameObject> Runes = new List<GameObject>();

	public void ChangeDescBlockImage(Sprite newDBSprite)
	{
		DescBlockI.sprite = newDBSprite;
	}

	//Изменяет призы в звездах, исходя из того, получены ли они. Открыты или закрыты
	public void ChangePrizeInStarPanels(int numberStarPanel, bool IsOn, int countPrize, ItemType type, int numberPrize)
	{
		// A count of zero or less hides the prize slot whatever IsOn says; otherwise IsOn only
		// picks the completed or uncompleted block sprite, and the count itself is never
		// displayed.
		if (IsOn)
		{	if(countPrize > 0)
			{
				ChangePrizeOn(numberStarPanel, countPrize, type, numberPrize);
			}
			else
			{
				DisablePrize(numberStarPanel, numberPrize);
			}	
		}
		else
		{
			if(countPrize > 0)
			{
				ChangePrizeOff(numberStarPanel, countPrize, type, numberPrize);
			}
			else
			{
				DisablePrize(numberStarPanel, numberPrize);
			}
		}
	}

	public void ChangeStarPanel(int numberStarPanel, GameObject runeGo, string Count, bool IsOn)
	{
		// A panel hidden for an earlier level's condition shows again.
		Stars[numberStarPanel].StarPanelGO.SetActive(true);
		Runes.Add(runeGo);
		runeGo.transform.SetParent(Stars[numberStarPanel].RuneI.transform);
		// Only a rune with a RectTransform gets its anchored position zeroed; the world position
		// set below places any rune.
		if(runeGo.HasComponent<RectTransform>())
		{
			runeGo.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		}
		// The scale is overwritten to 35 on every axis, whatever scale the prefab had.
		runeGo.transform.localScale = new Vector3(35, 35, 35);
		ChangeRune(runeGo);

		// Moving the rune onto the rune image's world position centres it there even if it has no
		// RectTransform.
		runeGo.transform.position = Stars[numberStarPanel].RuneI.transform.position;
		Stars[numberStarPanel].TaskCountNeedT.text = Count;
		
		if (IsOn)
		{
			if (numberStarPanel == 0)
			{
				Stars[numberStarPanel].BackGround.sprite = FirstStarOn;
			}
			else
			{
				Stars[numberStarPanel].BackGround.sprite = StarOn;
			}			
		}
		else
		{
			if (numberStarPanel == 0)
			{
				Stars[numberStarPanel].BackGround.sprite = FirstStarOff;
			}
			else
			{
				Stars[numberStarPanel].BackGround.sprite = StarOff;
			}
		}
	}

	//Меняет позиции звезд бриффинга если первая выполнена, но не выполнена вторая
	public void CheckAndChangeStarPanels(bool isThreeComplete, bool isTwoComplete)
	{		
		if(isThreeComplete && !isTwoComplete)
		{
			// Panel 1 takes the third slot, keeping panel 2's X and Z, and panel 2 takes panel 1's
			// old X and Z at the second slot's Y, so a met third star is shown above an unmet
			// second one.
			Vector3 oldPos = Stars[1].MyRectT.localPosition;
			oldPos = new Vector3(oldPos.x, STAR_PANEL_TWO_POS_Y,oldPos.z);
			Stars[1].MyRectT.localPosition = new Vector3(Stars[2].MyRectT.localPosition.x, STAR_PANEL_THREE_POS_Y, Stars[2].MyRectT.localPosition.z);
			Stars[2].MyRectT.localPosition = oldPos;
		}
		else
		{
			// Panels swapped for an earlier level go back to their places.
			Stars[1].MyRectT.localPosition = new Vector3(Stars[1].MyRectT.localPosition.x, STAR_PANEL_TWO_POS_Y, Stars[1].MyRectT.localPosition.z);
			Stars[2].MyRectT.localPosition = new Vector3(Stars[2].MyRectT.localPosition.x, STAR_PANEL_THREE_POS_Y, Stars[2].MyRectT.localPosition.z);
		}
	}

	public void DiactivateStar(int numberStar)
	{
		Stars[numberStar].StarPanelGO.SetActive(false);
	}

	//Уничтожает руны которые были созданы. Если не чистить, то при каждом открытии будет добавлятся копия
	public void DestroyRunes()
	{
		for(int i = 0; i < Runes.Count; i++)
		{
			// Unity's Destroy removes the objects at the end of the frame, and clearing the list
			// keeps them from being destroyed again on the next call.
			Destroy(Runes[i]);
		}
		Runes.Clear();
	}

	private void ChangePrizeOn(int numberStarPanel, int countPrize,  ItemType type, int numberPrize)
	{
		// Only the index equal to numberPrize is changed, so a numberPrize outside the array
		// leaves every block untouched.
		for (int i = 0; i <  Stars[numberStarPanel].PrizeBlocksGO.Length; i++)
		{
			if (i == numberPrize)
			{				
				if(numberStarPanel == 0)
				{
					ChangePrize(numberStarPanel, i, type, FirstBlockOn);
				}
				else
				{
					ChangePrize(numberStarPanel, i, type, BlockOn);
				}
			}
		}
	}

	private void ChangePrizeOff(int numberStarPanel, int countPrize, ItemType type, int numberPrize)
	{
		for (int i = 0; i < Stars[numberStarPanel].PrizeBlocksGO.Length; i++)
		{
			if (i == numberPrize)
			{
				if(numberStarPanel == 0)
				{
					ChangePrize(numberStarPanel, i, type, FirstBlockOff);
				}
				else
				{
					ChangePrize(numberStarPanel, i, type, BlockOff);
				}
			}
		}
	}

	private void ChangePrize(int numberStarPanel, int i, ItemType type, Sprite currentSprite)
	{
		// The four prize arrays are used in parallel by the same index, so they need matching
		// lengths.
		Stars[numberStarPanel].PrizeBlocksGO[i].SetActive(true);
		Stars[numberStarPanel].PrizeBlocksI[i].sprite = currentSprite;
		Stars[numberStarPanel].InPrizeBlocksGO[i].SetActive(true);		
		Stars[numberStarPanel].InPrizeBlocksI[i].sprite = GetSpriteByType(type);
	}

	private void DisablePrize(int numberStarPanel, int numberPrize)
	{
		Stars[numberStarPanel].PrizeBlocksGO[numberPrize].SetActive(false);
		Stars[numberStarPanel].InPrizeBlocksGO[numberPrize].SetActive(false);
	}

	private Sprite GetSpriteByType(ItemType type)
	{
		return PrizeSprites[(int)type];
	}

	//На тот случай если будет вложенность - будет вызван рекурсивно
	private void ChangeRune(GameObject runeGo)
	{
		// An object with its own SpriteRenderer is changed alone and its children are skipped;
		// otherwise each child with a renderer is changed and each child without one is searched
		// the same way, to any depth.
		if(runeGo.HasComponent<SpriteRenderer>())
		{
			runeGo.GetComponent<SpriteRenderer>().sortingLayerName = "UICanvas";
			// The order rises by one on each call, so the same rune passed in twice ends up two
			// above its prefab value.
			runeGo.GetComponent<SpriteRenderer>().sortingOrder = runeGo.GetComponent<SpriteRenderer>().sortingOrder + 1;
		}
		else
		{
			for(int i = 0; i < runeGo.transform.childCount; i++)
			{
				GameObject child = runeGo.transform.GetChild(i).gameObject;
				if(child.HasComponent<SpriteRenderer>())
				{
					child.GetComponent<SpriteRenderer>().sortingLayerName = "UICanvas";
					child.GetComponent<SpriteRenderer>().sortingOrder = child.GetComponent<SpriteRenderer>().sortingOrder + 1;
				}
				else
				{
					ChangeRune(child);
				}
			}
		}
	}
}
