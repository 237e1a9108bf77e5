/*
 * Runs the level briefing window and passes work on to its top, middle and bottom panels.
 * OnWindowOpen, also reached through OpenLevelBriefing, clears the runes from the last opening,
 * shows the window, stores the level number and fills the panels. Conditions come from the
 * SetCondition delegate and diary text from OnGetLevelDiaryText; with SetCondition unset the star
 * panels keep their previous contents. Exit, Close and Play each destroy the runes first, and Play
 * hands the stored level number to the map panel found in OnEnable.
 */
using UnityEngine;
using MysteryGeneral;
using MysteryMatch;

public class BriffingWindow : MonoBehaviour
{
	#region EXTERNAL TYPES
	public delegate void OnPlusEnterHendler(MysteryInventory.ShopTabType Type);
	/// <summary>
	/// The returned array is in star order: condition i fills star panel i.
	/// </summary>
	public delegate WinConditionDesc[] OnSetConditionHandler(int LevelID);
	public delegate string GetLevelDiaryText(int levelId);
	#endregion
	#region PUBLIC FIELDS
	[Header("Ссылки на объекты")]
	public BriffingUpPanel UpPanel;
	public BriffingMiddlePanel MiddlePanel;
	public BriffingDownPanel DownPanel;
	public Sprite Test;
	public ScoreCounter ScoreCounterGO;
	public OnPlusEnterHendler OnPlusEnter;
	public OnSetConditionHandler SetCondition;
	public GetLevelDiaryText OnGetLevelDiaryText;
	#endregion

	#region PRIVATE FIELDS
	private GameObject myGO;
	private MysteryMapPanel mysteryMap;
	/// <summary>
	/// Level of the latest OnWindowOpen, which Play later enters.
	/// </summary>
	private int currentLevelNo = 0;
	private bool isWindowOpen = false;	
	#endregion

	#region METHODS
	//Находит "свои" компоненты при OnEnable - если быстрее, то пусть будет тут.
	private void OnEnable()
	{
		if(myGO == null)
		{
			myGO = gameObject;
		}
		if(mysteryMap == null)
		{
			// The map is found once by the "Map" tag and cached, so an object with that tag and a
			// MysteryMapPanel must exist when the window is first enabled.
			mysteryMap = GameObject.FindWithTag("Map").GetComponent<MysteryMapPanel>();
		}
	}

	public void ChangeBlockDesc(string blockName)
	{
		UpPanel.ChangeBlockDesc(blockName);
	}

	public void ChangeDiary(string diaryRecord)
	{
		UpPanel.ChangeDiary(diaryRecord);
	}

	public void ChangeRuneImage(Sprite newRune)
	{
		UpPanel.ChangeRuneImage(newRune);
	}

	public void ChangeDescBlockImage(Sprite newDBSprite)
	{
		MiddlePanel.ChangeDescBlockImage(newDBSprite);
	}

	public void ChangePrizeInStarPanels(int numberStarPanel, bool IsComplete, int countPrize, ItemType type, int numberPrize)
	{
		MiddlePanel.ChangePrizeInStarPanels(numberStarPanel, IsComplete, countPrize, type, numberPrize);
	}

	public void ChangeBusterStatus(int busterNumber, bool isLock)
	{
		DownPanel.ChangeBusterStatus(busterNumber, isLock);
	}

	public void ChangeBusterInCell(int busterNumber, Sprite currentSprite, int count)
	{
		DownPanel.ChangeBusterInCell(busterNumber, currentSprite, count);
	}

	#region BUTTONS
	public void Exit()
	{
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
		DestroyRunes();
		DownPanel.ExitAnim.SetTrigger("IsBPress");
		myGO.SetActive(false);
	}

	public void Close()
	{
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
		DestroyRunes();
		UpPanel.CloseAnim.SetTrigger("IsBPress");
		myGO.SetActive(false);
	}

	public void Play()
	{
		DestroyRunes();
		DownPanel.PlayAnim.SetTrigger("IsBPress");
		// Unlike Exit and Close, Play plays no click sound and leaves the window active.
		mysteryMap.OnEnterLevel (currentLevelNo, -1);
	}

	public void OnWindowOpen(int levelNo)
	{
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
		DestroyRunes();

		// myGO is still null if OnEnable has never run; activating the object then runs OnEnable,
		// which fills myGO and the map reference.
		if (myGO == null)
		{
			gameObject.SetActive (true);
		}
		else
		{
			myGO.SetActive(true);
		}

		currentLevelNo = levelNo;
		UpPanel.ChangeLevelDesc (levelNo);
		SetBriffingConditions (levelNo);
		if (OnGetLevelDiaryText != null)
		{
			ChangeDiary(OnGetLevelDiaryText(levelNo));
		}
	}

	public void OnPlusAnim(int numberBuster)
	{
		DownPanel.PlusAnimPlay(numberBuster);
	}

	public void OnPlus(int type)
	{
		if (OnPlusEnter != null)
		{
			// The button passes a plain int, which is cast to the tab enum and so must be one of
			// its values.
			OnPlusEnter((MysteryInventory.ShopTabType)type);
		}
	}
	#endregion

	public void OpenLevelBriefing(int LevelId)
	{
		OnWindowOpen(LevelId);
	}

	public void DestroyRunes()
	{
		MiddlePanel.DestroyRunes();
	}

	private void ChangeStarPanel(int numberStarPanel, GameObject runeGo, string count, bool isComplete)
	{
		MiddlePanel.ChangeStarPanel(numberStarPanel, runeGo, count, isComplete);
	}

	//Изменяет условия бриффинга. Вызывается каждый раз при открытии нового бриффинга. Для уровней и тп
	private void SetBriffingConditions(int LevelID)
	{
		if(SetCondition != null)
		{
			WinConditionDesc[] conditions = SetCondition(LevelID);
			// Only panels 1 and 2 are tracked, because only those two can swap places; a hidden
			// panel counts as not filled.
			bool isSecondStarFilled = false;
			bool isThirdStarFilled = false;

			// Example: conditions {collect 10 with 12 done, SCORE_LIMIT, collect 5 with 5 done}
			// light panel 0, hide panel 1 and light panel 2, so third is filled and second is not
			// and the two panels swap slots.
			for(int i = 0; i < conditions.Length; i ++)
			{
				// Score-limit and missing conditions get no rune; their star panel is hidden instead.
				if (conditions[i].WinType != WinConditionType.SCORE_LIMIT && conditions[i].WinType != WinConditionType.DISABLED)
				{
					bool isStarFilled = GetIsStarComplete(conditions[i].ConditionCount, conditions[i].CurrentCount);
					ChangeStarPanel(i, GetRuneByType(conditions[i].WinType), conditions[i].ConditionCount.ToString(), isStarFilled);
					if(i == 1)
					{
						isSecondStarFilled = isStarFilled;
					}
					if(i == 2)
					{
						isThirdStarFilled = isStarFilled;
					}					
				}
				else
				{
					MiddlePanel.DiactivateStar(i);					
				}
			}
			CheckAndChangeStarPanels(isThirdStarFilled, isSecondStarFilled);			
		}
	}

	private void CheckAndChangeStarPanels(bool isThreeComplete, bool isTwoComplete)
	{
		MiddlePanel.CheckAndChangeStarPanels(isThreeComplete, isTwoComplete);
	}

	private GameObject GetRuneByType(WinConditionType type)
	{		
		// Each call makes a new rune from the prefab indexed by (int)WinConditionType, and
		// MiddlePanel.Runes then owns it until DestroyRunes.
		return Instantiate(ScoreCounterGO.ConditionTypePrefabs[(int)type]);
	}

	private bool GetIsStarComplete(int count, int currentCount)
	{
		bool isComplete = false;
		// Reaching the count exactly completes the star: 5 of 5 gives true.
		if (currentCount >= count)
		{
			isComplete = true;
		}
		return isComplete;
	}
	#endregion
}
