/*
 * Runs an animated ring of level slots over the map. It dims a background, fades in the ring and
 * grows the slots one after another. Each slot is marked locked or playable, a chosen slot is
 * highlighted, and the level popup (InFightW) opens for it. Level data arrives through SetLevelId,
 * SetLevelStatus and LoadLevelStatus, which map a location's levels to slots by their position in
 * the location's list. Opening and closing are DOTween tweens started from coroutines;
 * isRoundMenuHide holds the shown state, and isRoundMenuStartAnim blocks the toggle until
 * OnRoundAnimComplete clears it. Init must run before any open or close, because both kill tweens
 * held in arrays that Init allocates.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;


public class RoundMenu : MonoBehaviour
{
    /// <summary>
    /// Scale of a highlighted slot. A NEW slot also settles at this size after its click bounce.
    /// </summary>
    private const float ELEMENT_BIG_SCALE = 1.3f;
    private const float ELEMENT_NORMAL_SCALE = 1f;
    private const float ELEMENT_ZERO_SCALE = 0f;

    public RoundElement[] Elements;
    public SpriteRenderer RoundS;
    public SpriteRenderer[] BackGroundsS;
	public Image[] BackGroundBlockers;
	public PopUpInFight InFightW;
    public Button CloseB;
    public GameObject RoundGO;

    public float BackDuration = 1f;
    public float ElementDuration = 0.3f;
    public float DurationBetweenElements = 0.1f;
    public float SelectElemDuration = 0.5f;
    public float CloseElementDuration = 0.1f;
    public float CloseBackDuration = 0.3f;
    public float DurationCloseBetweenElements = 0.2f;

    /// <summary>
    /// Material tint that open slots flash toward before OnMatColorSet fades them back to
    /// normalColor.
    /// </summary>
    private Color elementShinyColor = new Color(3f, 3f, 3f, 10f);
    private Color shinyColor = new Color(2f, 2f, 2f, 2f);
    private Color normalColor = new Color(1f, 1f, 1f, 1f);
    private Color roundColor = new Color(1f, 1f, 1f, 0.5f);
    private Color unvisibleColor = new Color(1f, 1f, 1f, 0f);
    /// <summary>
    /// Tint of the dimming backgrounds while the menu is shown.
    /// </summary>
    private Color visibleBackGroundColor = new Color(0f, 0f, 0f, 0.4313726f);
    private Color unvisibleBackGroundColor = new Color(0f, 0f, 0f, 0f);

    /// <summary>
    /// Starts true, so the OpenRoundMenu call in Start passes its guard and shows the menu on load.
    /// </summary>
    private bool isRoundMenuHide = true;
	/// <summary>
	/// Tween handles are kept so that KillAllTweens can stop them before a new open or close
	/// starts.
	/// </summary>
	private DG.Tweening.Tween roundSTween;
    private DG.Tweening.Tween[] backGroundsSTweens;
    private DG.Tweening.Tween[] elementsScale;
    private DG.Tweening.Tween[] elementsColor;
    private DG.Tweening.Tween[] elementsMatColor;
    /// <summary>
    /// The running open and close coroutines are kept so that a later open or close can stop them
    /// first.
    /// </summary>
    private IEnumerator elementsCoroutine;
    private IEnumerator backgroundsCoroutine;

    /// <summary>
    /// Index of the last slot. The close animation walks down from it, so slot 0 finishes last.
    /// </summary>
    private int lastElementIndex = 0;
    /// <summary>
    /// Set when an open or close starts, and cleared only in OnRoundAnimComplete. While it is set,
    /// OpenClosedRoundMenu ignores clicks.
    /// </summary>
    private bool isRoundMenuStartAnim = false;

    [HideInInspector]
    public int selectedMedalionId = 0;

    private MysteryMapPanel mysteryMap;

    /// <summary>
    /// Index of the slot that currently carries the highlight (big scale, visible overlay). It
    /// starts at slot 0.
    /// </summary>
    private int cacheLastEffectElem;

	private void OnEnable()
	{
		// Turns the popup object on every time this component is enabled.
		InFightW.gameObject.SetActive(true);
    }

    private void Start()
    {
        // Init has to come first, because OpenRoundMenu ends in KillAllTweens, which reads the
        // tween arrays Init creates.
        Init();
        OpenRoundMenu();
    }

    /// <summary>
    /// Toggles the menu with an animation. Calls that arrive while an animation runs are dropped.
    /// </summary>
    public void OpenClosedRoundMenu()
    {        
        if (!isRoundMenuStartAnim)
        {
            isRoundMenuStartAnim = true;
            isRoundMenuHide = !isRoundMenuHide;
            // When the state flips to hidden, this assignment sets the button to true. When the
            // state flips to shown, the button keeps its current value.
            if (isRoundMenuHide)            
                CloseB.interactable = isRoundMenuHide;
            if (isRoundMenuHide)
            {
                StartAnimToClosedRoundMenu(false);
            }
            else
            {
                // The ring object has to be active before its coroutines can run on it.
                RoundGO.SetActive(true);
                BlockMap();
                StartAnimToOpenRoundMenu();
            }
        }
    }

    /// <summary>
    /// Shows the menu only if it is hidden. OffElements first sets every slot to zero scale and
    /// full transparency. The open coroutine then sees each scale differ from one and grows every
    /// slot from nothing.
    /// </summary>
    public void OpenRoundMenu()
    {
        if (isRoundMenuHide)
        {
            RoundGO.SetActive(true);
            OffElements();
            isRoundMenuStartAnim = true;
            isRoundMenuHide = false;            
            CloseB.interactable = true;
            BlockMap();
            StartAnimToOpenRoundMenu();                       
        }
    }

    /// <summary>
    /// Hides the menu with the fast fixed fade instead of the staggered close. It does nothing if
    /// the menu is already hidden.
    /// </summary>
    public void ClosedRoundMenu()
    {        
        if (!isRoundMenuHide)
        {
            isRoundMenuStartAnim = true;
            isRoundMenuHide = true;
            FadeOnClose();            
        }
    }

    /// <summary>
    /// elementN is the slot in Elements, not the level id.
    /// </summary>
    public void SetLevelId(int elementN, int levelId, int[] allowedMedallions)
    {
        Elements[elementN].AllowedMedallions = allowedMedallions;
        Elements[elementN].LevelId = levelId;
    }

    /// <summary>
    /// Looks up levelId in each location's list. Index i of mapLocations is location i + 1. The
    /// level is applied only when that location is the one the map shows now, and the level's
    /// position in the list picks the slot. Example: if the level is third in location 2 and the
    /// map shows location 2, slot 2 is updated. The level's stored LevelState becomes the star
    /// count cast to the enum.
    /// </summary>
    public void SetLevelStatus(int levelId, int starsCount, LevelStateType newStatus, MapLocationInfo[] mapLocations)
    {
        for (int mapLocationCounter = 0; mapLocationCounter < mapLocations.Length; mapLocationCounter++)
        {
            int mapLocationId = mapLocationCounter + 1;

            if (mysteryMap == null)
            {
                // The map is looked up by tag on first use, in case Init has not run yet.
                mysteryMap = GameObject.FindWithTag("Map").GetComponent<MysteryMapPanel>();
            }

            if (mapLocations[mapLocationCounter] != null)
            {
                for (int levelCounter = 0; levelCounter < mapLocations[mapLocationCounter].LocationLevels.Count; levelCounter++)
                {
                    if (mapLocations[mapLocationCounter].LocationLevels[levelCounter].LevelId == levelId && mysteryMap.CurrentLocationId == mapLocationId)
                    {
                        Elements[levelCounter].StarsCount = starsCount;
                        Elements[levelCounter].LevelId = mapLocations[mapLocationCounter].LocationLevels[levelCounter].LevelId;
                        Elements[levelCounter].AllowedMedallions = mapLocations[mapLocationCounter].LocationLevels[levelCounter].AllowedMedallions;
                        mapLocations[mapLocationCounter].LocationLevels[levelCounter].LevelState = (MapLevelInfo.ProgressState)starsCount;
                        mapLocations[mapLocationCounter].LocationLevels[levelCounter].StateType = newStatus;
                        Elements[levelCounter].LevelType = newStatus;
                        switch (newStatus)
                        {
                            case LevelStateType.OPEN:                                
                                SetElementActive(levelCounter, true);
                                if (Elements[levelCounter].ElementB != null)
                                {
                                    Elements[levelCounter].ElementB.onClick.RemoveAllListeners();
                                    // The lambda captures levelCounter. The break below ends the
                                    // inner loop at once, so the captured value stays this slot's
                                    // index.
                                    Elements[levelCounter].ElementB.onClick.AddListener(delegate { OnEnterLevel(levelCounter, levelId, starsCount, true); });
                                }
                                break;
                            case LevelStateType.NEW:                                
                                SetElementActive(levelCounter, true);
								if (Elements[levelCounter].ElementB != null)
                                {
									Elements[levelCounter].ElementB.onClick.RemoveAllListeners();
									Elements[levelCounter].ElementB.onClick.AddListener(delegate { OnEnterLevel(levelCounter, levelId, starsCount, true); });
                                    // For a NEW level the popup opens at once, because LevelType
                                    // was set to NEW just above.
                                    OpenLastNotCompleteLevel(levelCounter, levelId, starsCount);
                                }
                                break;
                            case LevelStateType.LOCK:
                                SetElementActive(levelCounter, false);
                                if (Elements[levelCounter].ElementB != null)
                                {
                                    // Locked and completed slots keep no click listener, so
                                    // clicking them does nothing.
                                    Elements[levelCounter].ElementB.onClick.RemoveAllListeners();
                                }
                                break;
                            case LevelStateType.COMPLETE:                                
                                SetElementActive(levelCounter, true);
                                if (Elements[levelCounter].ElementB != null)
                                {
                                    Elements[levelCounter].ElementB.onClick.RemoveAllListeners();
                                }
                                break;
                        }
                        // Refreshes the star icons of every matched slot, whatever its new state.
                        OpenFullStars(starsCount, levelCounter);
                        break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// currentLocation is one-based and is read at index currentLocation - 1. The slots are
    /// refilled from that location's levels only while the menu is shown. The map is also scrolled
    /// to that location.
    /// </summary>
    public void LoadLevelStatus(int currentLocation, MapLocationInfo[] mapLocations)
    {
        if(!isRoundMenuHide)
        {
            mysteryMap.StartChangeScrollPos(currentLocation);
            if (mapLocations[currentLocation - 1] != null)
            {
                for (int levelCounter = 0; levelCounter < mapLocations[currentLocation - 1].LocationLevels.Count; levelCounter++)
                {
                    Elements[levelCounter].LevelId = mapLocations[currentLocation - 1].LocationLevels[levelCounter].LevelId;
                    switch (mapLocations[currentLocation - 1].LocationLevels[levelCounter].StateType)
                    {
                        case LevelStateType.OPEN:
                            SetElementActive(levelCounter, true);
                            break;
                        case LevelStateType.NEW:
                            // OnLevelChangeStatus highlights the slot here. Its popup check reads
                            // the slot's LevelType, which is assigned only below, so the popup
                            // opens here only if the slot already held NEW.
                            OnLevelChangeStatus(levelCounter);
                            SetElementActive(levelCounter, true);
                            break;
                        case LevelStateType.LOCK:
                            SetElementActive(levelCounter, false);
                            break;
                        case LevelStateType.COMPLETE:
                            SetElementActive(levelCounter, true);
                            break;
                    }
                    Elements[levelCounter].LevelType = mapLocations[currentLocation - 1].LocationLevels[levelCounter].StateType;
                    // Hides all three star icons, then shows as many as the level's LevelState
                    // value when cast to int. A FullStars array that is not empty must therefore
                    // hold at least three entries.
                    for (int j = 0; j < 3; j++)
                    {
                        if (Elements[levelCounter].FullStars.Length > 0)
                        {
                            Elements[levelCounter].FullStars[j].SetActive(false);
                        }
                    }
                    for (int j = 0; j < (int)mapLocations[currentLocation - 1].LocationLevels[levelCounter].LevelState; j++)
                    {
                        if (Elements[levelCounter].FullStars.Length > 0)
                        {
                            Elements[levelCounter].FullStars[j].SetActive(true);
                        }
                    }
                }
            }
        }

        // Slots past the location's levels show no level, also while the menu is closed.
        if (mapLocations[currentLocation - 1] != null)
        {
            for (int levelCounter = mapLocations[currentLocation - 1].LocationLevels.Count; levelCounter < Elements.Length; levelCounter++)
            {
                Elements[levelCounter].LevelId = 0;
                Elements[levelCounter].StarsCount = 0;
                Elements[levelCounter].LevelType = LevelStateType.LOCK;
                SetElementActive(levelCounter, false);
            }
        }
    }

    /// <summary>
    /// Replaces the sprite of the slot at index elementN. elementN is the slot index, not a level
    /// id.
    /// </summary>
    public void ChangeLevelSprite(int elementN, Sprite sprite)
    {
        Elements[elementN].MySR.sprite = sprite;
    }

    /// <summary>
    /// Turns every slot button on or off. Slots without a button are skipped.
    /// </summary>
    public void ChangeButtonElements(bool isOn)
    {
        for (int i = 0; i < Elements.Length; i++)
        {
            if(Elements[i].ElementB != null)
            {
                Elements[i].ElementB.interactable = isOn;
            }
        }
    }

    private void Init()
    {        
        mysteryMap = GameObject.FindWithTag("Map").GetComponent<MysteryMapPanel>();
        // The tween arrays get one entry per slot or background, so KillAllTweens and the
        // animations can index them by the same i.
        lastElementIndex = Elements.Length - 1;
        backGroundsSTweens = new DG.Tweening.Tween[BackGroundsS.Length];
        elementsScale = new DG.Tweening.Tween[Elements.Length];
        elementsColor = new DG.Tweening.Tween[Elements.Length];
        elementsMatColor = new DG.Tweening.Tween[Elements.Length];
    }

    private void StartAnimToOpenRoundMenu()
    {
        KillAllTweens();
        ActivateRoundAndBackGround();        
    }

    /// <summary>
    /// Closes the popup, then fades the ring and backgrounds and starts the staggered slot close.
    /// isNeedCloseStars is passed through, so the star groups are hidden when the close ends.
    /// </summary>
    private void StartAnimToClosedRoundMenu(bool isNeedCloseStars)
    {
		InFightW.OnWindowClose();
        KillAllTweens();
        // The fade time is CloseBackDuration × CloseElementDuration × (lastElementIndex - 2). With
        // the defaults and nine slots this is 0.3 × 0.1 × 6 = 0.18 s.
        roundSTween = RoundS.DOColor(unvisibleColor, CloseBackDuration * (CloseElementDuration * (lastElementIndex - 2)));
        roundSTween.SetEase(DG.Tweening.Ease.Linear);
        DiactivateRoundAndBackGround(isNeedCloseStars);
    }

    /// <summary>
    /// Fades everything at once over a fixed 0.3 s, instead of slot by slot.
    /// </summary>
    private void FadeOnClose()
    {
        float time = 0.3f;
		InFightW.OnWindowClose();
        KillAllTweens();
        // An open still under way stops, so it adds no elements after the fade.
        if (elementsCoroutine != null)
        {
            StopCoroutine(elementsCoroutine);
        }
        if (backgroundsCoroutine != null)
        {
            StopCoroutine(backgroundsCoroutine);
        }
        roundSTween = RoundS.DOColor(unvisibleColor, time);
        roundSTween.SetEase(DG.Tweening.Ease.Linear);
        for (int i = 0; i < BackGroundsS.Length; i++)
        {
            if(i < BackGroundBlockers.Length)
            {
                // Stops the backgrounds from catching clicks, so the map can be used again as the
                // fade starts.
                BackGroundBlockers[i].raycastTarget = false;
            }
            backGroundsSTweens[i] = BackGroundsS[i].DOColor(unvisibleBackGroundColor, time);
            backGroundsSTweens[i].SetEase(DG.Tweening.Ease.Linear);
        }

        for (int i = 0; i < Elements.Length; i++)
        {
            if(Elements[i].ElementB != null)
            {
                Elements[i].ElementB.interactable = false;
            }
		}
		for (int i = lastElementIndex; i >= 0; i--)
        {
            if (i != 8)
            {
                // Only a fully opaque overlay is faded, which is the highlighted slot. Slot 8 is
                // left out of the overlay fade.
                if(Elements[i].OverlaySR.color.a == 1f)
                Elements[i].OverlaySR.DOColor(unvisibleColor, time);
            }
            elementsScale[i] = Elements[i].MyRectTr.DOScale(ELEMENT_ZERO_SCALE, time);
            elementsScale[i].SetEase(DG.Tweening.Ease.Linear);
            elementsColor[i] = Elements[i].MySR.DOColor(unvisibleColor, time);
            elementsColor[i].SetEase(DG.Tweening.Ease.Linear);
            if (i == 0)
            {
                // Slot 0's scale tween signals the end, which hides RoundGO and clears the
                // animation flag.
                elementsScale[i].OnComplete(() => OnRoundAnimComplete(true, false));
            }
        }
    }

    /// <summary>
    /// Any earlier run of a coroutine is stopped before it restarts, so two runs never animate the
    /// same slots.
    /// </summary>
    private void ActivateRoundAndBackGround()
    {
        if (backgroundsCoroutine != null)
        {
            StopCoroutine(backgroundsCoroutine);
        }
        backgroundsCoroutine = OpenBackGroundsCoroutine();
        StartCoroutine(backgroundsCoroutine);
        if (elementsCoroutine != null)
        {
            StopCoroutine(elementsCoroutine);
        }
        elementsCoroutine = OpenElementsCoroutine();
        StartCoroutine(elementsCoroutine);
    }

    private void DiactivateRoundAndBackGround(bool isNeedCloseStars)
    {
        for (int i = 0; i < BackGroundsS.Length; i++)
        {
            if (i < BackGroundBlockers.Length)
            {
                BackGroundBlockers[i].raycastTarget = false;
            }
            backGroundsSTweens[i] = BackGroundsS[i].DOColor(unvisibleBackGroundColor, CloseBackDuration * (CloseElementDuration * (lastElementIndex - 2)));
            backGroundsSTweens[i].SetEase(DG.Tweening.Ease.Linear);
        }

        for (int i = 0; i < Elements.Length; i++)
        {
            if (Elements[i].ElementB != null)
            {
                Elements[i].ElementB.interactable = false;
            }
        }

        if(elementsCoroutine != null)
        {
            StopCoroutine(elementsCoroutine);
        }
        // The close coroutine replaces any open coroutine still running, so slots do not grow and
        // shrink at once.
        elementsCoroutine = CloseElementsCoroutine(isNeedCloseStars);
        StartCoroutine(elementsCoroutine);
    }

    /// <summary>
    /// Fades the slot material back to normalColor over half of time. Indices past the end are
    /// ignored.
    /// </summary>
    private void OnMatColorSet(int i, float time)
    {
        if (i < Elements.Length)
        {
            Elements[i].MySR.material.DOColor(normalColor, time / 2f).SetEase(DG.Tweening.Ease.Linear);
        }
    }

    /// <summary>
    /// Marks a slot as playable or locked. A playable slot shows its star group and gets 0 in the
    /// material's _EffectAmount; a locked slot hides its stars and gets 1.
    /// </summary>
    private void SetElementActive(int elementN, bool isActive)
    {        
        Elements[elementN].IsElementActive = isActive;
        if (isActive)
        {
            AnimOpenStars(elementN);
            Elements[elementN].MySR.material.SetFloat("_EffectAmount", 0f);

        }
        else
        {
            CloseOpenStars(elementN);
            Elements[elementN].MySR.material.SetFloat("_EffectAmount", 1f);
        }
    }

    private void AnimOpenStars(int elementN)
    {
        if (Elements[elementN].StarsGO != null)
        {
            Elements[elementN].StarsGO.SetActive(true);
        }
    }

    /// <summary>
    /// countStars must not exceed the FullStars length. Values 0–3 are expected, and all three
    /// icons are hidden before the first countStars are shown.
    /// </summary>
    private void OpenFullStars(int countStars, int number)
    {
        for (int j = 0; j < 3; j++)
        {
            if (Elements[number].FullStars.Length > 0)
            {
                Elements[number].FullStars[j].SetActive(false);
            }
        }
        for (int j = 0; j < countStars; j++)
        {
            if (Elements[number].FullStars.Length > 0)
            {
                Elements[number].FullStars[j].SetActive(true);
            }
        }
    }

    private void CloseOpenStars(int elementN)
    {
        if (Elements[elementN].StarsGO != null)
		{
            Elements[elementN].StarsGO.SetActive(false);
        }
    }

    /// <summary>
    /// Only OPEN and NEW slots react. Both bounce their scale and open the popup. OPEN squeezes to
    /// 0.9 and returns to 1; NEW goes to 1.2 and returns to 1.3. Both then get the highlight. LOCK
    /// and COMPLETE do nothing.
    /// </summary>
    private void OnEnterLevel(int elementN, int levelNo, int starsCount, bool isClick)
    {
		
        switch (Elements[elementN].LevelType)
        {
            case LevelStateType.OPEN:
				OnClickAnim(elementN, 0.9f, ELEMENT_NORMAL_SCALE, isClick);
				InFightW.OnWindowOpen(levelNo, starsCount);
				break;
			case LevelStateType.NEW:
				OnClickAnim(elementN, 1.2f, ELEMENT_BIG_SCALE, isClick);
				InFightW.OnWindowOpen(levelNo, starsCount);
				break;
            case LevelStateType.LOCK:                
                break;
            case LevelStateType.COMPLETE:                
                break;
        }
    }

    /// <summary>
    /// Opens the popup for the slot only if its current LevelType is NEW.
    /// </summary>
    private void OpenLastNotCompleteLevel(int elementN, int levelNo, int starsCount)
    {
        if (Elements[elementN].LevelType == LevelStateType.NEW)
        {
            InFightW.OnWindowOpen(levelNo, starsCount);
        }
    }

   
	/// <summary>
	/// A click squeezes the slot to smallSize over 0.1 s, and OnClickCompleteAnim then returns it
	/// to normalSize. Without a click, the squeeze is skipped and the highlight moves at once.
	/// </summary>
	private void OnClickAnim(int elementN, float smallSize, float normalSize, bool isClick)
	{
		if (isClick)
		{
			var tween = Elements[elementN].MyRectTr.DOScale(smallSize, 0.1f);
			tween.SetEase(DG.Tweening.Ease.Linear);
			tween.OnComplete(() => OnClickCompleteAnim(elementN, normalSize, isClick));
		}
		else
		{
			OnClickCompleteAnim(elementN, normalSize, isClick);
		}

	}

	/// <summary>
	/// On a click, the highlight starts after a second 0.1 s scale step. Without a click,
	/// SetCacheElement shrinks the old highlight and SetElementEffect sets cacheLastEffectElem to
	/// this slot right away, so the block below is then skipped.
	/// </summary>
	private void OnClickCompleteAnim(int elementN, float normalSize, bool isClick)
	{
		if (isClick)
		{
			var tween = Elements[elementN].MyRectTr.DOScale(normalSize, 0.1f);
			tween.SetEase(DG.Tweening.Ease.Linear);
            tween.OnComplete(() => SetElementEffect(elementN));
		}
		else
		{
			SetCacheElement(elementN);
			SetElementEffect(elementN);
		}
		// On the click path the cached slot is still the old one, so it is shrunk to normal and
		// its overlay hidden here before the cache moves.
		if (elementN != cacheLastEffectElem)
		{
			if (elementsScale != null)
			{
				   elementsScale[cacheLastEffectElem] = Elements[cacheLastEffectElem].MyRectTr.DOScale(ELEMENT_NORMAL_SCALE, SelectElemDuration);
				   elementsScale[cacheLastEffectElem].SetEase(DG.Tweening.Ease.OutQuad);
			}
			Elements[cacheLastEffectElem].OverlaySR.DOColor(unvisibleColor, SelectElemDuration);
			cacheLastEffectElem = elementN;
		}
	}

    /// <summary>
    /// Runs when the last open or close tween ends. (false, false) marks the end of an open and
    /// lets a level popup open. (true, true) marks a close that also hides every star group. Every
    /// call clears the animation flag, and a close also turns RoundGO off.
    /// </summary>
    private void OnRoundAnimComplete(bool isAnimClose, bool isNeedCloseStars)
    {
        if (!isAnimClose && !isNeedCloseStars)
        {
            OpenLevelPopUpAfterLoad();
            
        }
        if (isAnimClose && isNeedCloseStars)
        {
            for (int i = 0; i < Elements.Length; i++)
            {
                CloseOpenStars(i);
            }
        }
        isRoundMenuStartAnim = false;
        if (isAnimClose)
        {
            RoundGO.SetActive(false);
        }
    }

    /// <summary>
    /// Fades the ring in to its half-transparent roundColor. With the defaults this takes
    /// BackDuration - ElementDuration = 1 - 0.3 = 0.7 s.
    /// </summary>
    private void OnElementAnimComplete()
    {
        roundSTween = RoundS.DOColor(roundColor, BackDuration - ElementDuration);
        roundSTween.SetEase(DG.Tweening.Ease.Linear);
    }

    /// <summary>
    /// Makes the background images catch clicks, so the map underneath cannot be used while the
    /// menu is open.
    /// </summary>
    private void BlockMap()
    {
        for (int i = 0; i < BackGroundBlockers.Length; i++)
        {
            BackGroundBlockers[i].raycastTarget = true;
        }
    }

    /// <summary>
    /// Requires Init, since the loops read the lengths of the arrays it creates. Tweens that run
    /// outside these handles, such as overlay fades, are not stopped.
    /// </summary>
    private void KillAllTweens()
    {
        roundSTween.Kill();
        for (int i = 0; i < backGroundsSTweens.Length; i++)
        {
            backGroundsSTweens[i].Kill();
        }

        for (int i = 0; i < elementsScale.Length; i++)
        {
            elementsScale[i].Kill();
        }

        for (int i = 0; i < elementsColor.Length; i++)
        {
            elementsColor[i].Kill();
        }

        for (int i = 0; i < elementsMatColor.Length; i++)
        {
            elementsMatColor[i].Kill();
        }
    }

    /// <summary>
    /// Gives slot i the highlight: it grows to ELEMENT_BIG_SCALE and shows its overlay over
    /// SelectElemDuration. For slot 0, the end of the grow also fades the ring in.
    /// </summary>
    private void SetElementEffect(int i)
    {
        if (elementsScale != null)
        {
            elementsScale[i] = Elements[i].MyRectTr.DOScale(ELEMENT_BIG_SCALE, SelectElemDuration);
            elementsScale[i].SetEase(DG.Tweening.Ease.OutQuad);
            if (i == 0)
            {
                elementsScale[i].OnComplete(OnElementAnimComplete);
            }
        }
        Elements[i].OverlaySR.DOColor(normalColor, SelectElemDuration);
        if (cacheLastEffectElem != i)
        {
            cacheLastEffectElem = i;
        }

    }

    /// <summary>
    /// Shrinks the previously highlighted slot and hides its overlay. This happens only if that
    /// slot is still scaled above 1 and is not slot i.
    /// </summary>
    private void SetCacheElement(int i)
    {
        if (Elements[cacheLastEffectElem].MyRectTr.localScale.x > Vector3.one.x)
        {
            if (i != cacheLastEffectElem)
            {
                if (elementsScale != null)
                {
                    elementsScale[cacheLastEffectElem] = Elements[cacheLastEffectElem].MyRectTr.DOScale(ELEMENT_NORMAL_SCALE, SelectElemDuration);
                    elementsScale[cacheLastEffectElem].SetEase(DG.Tweening.Ease.OutQuad);
                }                
                Elements[cacheLastEffectElem].OverlaySR.DOColor(unvisibleColor, SelectElemDuration);
            }
        }
    }
    /// <summary>
    /// Highlights a NEW slot in place of the plain grow. It opens the popup if the slot is NEW,
    /// moves the highlight, fades the sprite in, and flashes the material to shinyColor before
    /// OnMatColorSet returns it to normal.
    /// </summary>
    private void OnLevelChangeStatus(int elementN)
    {
        OpenLastNotCompleteLevel(elementN, Elements[elementN].LevelId, Elements[elementN].StarsCount);
        SetCacheElement(elementN);
        SetElementEffect(elementN);

        if (elementsColor != null)
        {
            elementsColor[elementN] = Elements[elementN].MySR.DOColor(normalColor, SelectElemDuration / 2f);
            elementsColor[elementN].SetEase(DG.Tweening.Ease.Linear);
        }

        if (elementsMatColor != null)
        {
            // The index is copied into a local so the completion lambda keeps this slot's index.
            int cache = elementN;

            elementsMatColor[elementN] = Elements[elementN].MySR.material.DOColor(shinyColor, ElementDuration / 2f);
            elementsMatColor[elementN].SetEase(DG.Tweening.Ease.Linear);
            elementsMatColor[elementN].OnComplete(() => OnMatColorSet(cache, SelectElemDuration));
        }
    }

    private void OffElements()
    {
        for (int i = 0; i < Elements.Length; i++)
        {
            // Slot 8's overlay is left as it is, as in the close paths.
            if (i != 8)
            {
                Elements[i].OverlaySR.color = unvisibleColor;
            }
            Elements[i].MyRectTr.localScale = new Vector3(ELEMENT_ZERO_SCALE, ELEMENT_ZERO_SCALE, ELEMENT_ZERO_SCALE);
            Elements[i].MySR.color = unvisibleColor;
            Elements[i].MySR.material.color = unvisibleColor;
        }
    }

    /// <summary>
    /// Picks a level popup once an open finishes. If any slot other than 8 is NEW, that slot's
    /// highlight already handled the popup, so nothing happens here. Otherwise the first OPEN or
    /// COMPLETE slot with fewer than 3 stars is chosen. Example: slots 0 and 1 have 3 stars and
    /// slot 2 is OPEN with 1 star, so slot 2 is chosen.
    /// </summary>
    private void OpenLevelPopUpAfterLoad()
    {
        bool isEnterLevel = false;
        for (int i = 0; i < Elements.Length; i++)
        {
            if (Elements[i].LevelType == LevelStateType.NEW && i != 8)
            {
                isEnterLevel = true;
                break;
            }
        }

        if (!isEnterLevel)
        {
            for (int i = 0; i < Elements.Length; i++)
            {
                if (i != 8)
                {
                    if (Elements[i].LevelType == LevelStateType.NEW && Elements[i].StarsCount < 3)
                    {
                        InFightW.OnWindowOpen(Elements[i].LevelId, Elements[i].StarsCount);
                        OnEnterLevel(i, Elements[i].LevelId, Elements[i].StarsCount, false);
                        break;
                    }

                    if((Elements[i].LevelType == LevelStateType.OPEN || Elements[i].LevelType == LevelStateType.COMPLETE) && Elements[i].StarsCount < 3)
                    {
                        InFightW.OnWindowOpen(Elements[i].LevelId, Elements[i].StarsCount);
                        OnEnterLevel(i, Elements[i].LevelId, Elements[i].StarsCount, false);
                        break;
                    }
                }
                // If the search reaches slot 8 without a match, slot 0 is used instead. With fewer
                // than nine slots and no match, no popup opens.
                if(i == 8)
                {
                    InFightW.OnWindowOpen(Elements[0].LevelId, Elements[0].StarsCount);
                    OnEnterLevel(0, Elements[0].LevelId, Elements[0].StarsCount, false);
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Opens the slots from first to last. A slot not yet at scale one grows over ElementDuration,
    /// and the next one starts DurationBetweenElements later; with the defaults and nine slots, the
    /// last starts 0.8 s after the first. A slot already at scale one only refreshes the ring fade
    /// and waits one frame.
    /// </summary>
    private IEnumerator OpenElementsCoroutine()
    {
        for (int i = 0; i < Elements.Length; i++)
        {
            int cache = i;
            if (Elements[i].ElementB != null)
            {
                Elements[i].ElementB.interactable = true;
            }
            // LOCK, OPEN and COMPLETE slots, and slot 8 whatever its type, get the plain grow and
            // the tint flash.
            if (Elements[i].LevelType == LevelStateType.LOCK 
                || Elements[i].LevelType == LevelStateType.COMPLETE 
                || Elements[i].LevelType == LevelStateType.OPEN
                || i == 8)
            {
                if (Elements[i].MyRectTr.localScale != Vector3.one)
                {
                    elementsScale[i] = Elements[i].MyRectTr.DOScale(ELEMENT_NORMAL_SCALE, ElementDuration);
                    elementsScale[i].SetEase(DG.Tweening.Ease.OutQuad);
                    if (i == 0)
                    {
                        elementsScale[i].OnComplete(OnElementAnimComplete);
                    }
                    elementsColor[i] = Elements[i].MySR.DOColor(normalColor, ElementDuration / 2f);
                    elementsColor[i].SetEase(DG.Tweening.Ease.Linear);
                    elementsMatColor[i] = Elements[i].MySR.material.DOColor(elementShinyColor, ElementDuration);
                    elementsMatColor[i].SetEase(DG.Tweening.Ease.Linear);
                    elementsMatColor[i].OnComplete(() => OnMatColorSet(cache, ElementDuration));
                }
            }
            // A NEW slot that still needs to grow takes the highlight path instead, so it ends at
            // the big scale.
            if (Elements[i].LevelType == LevelStateType.NEW && i != 8 && Elements[i].MyRectTr.localScale != Vector3.one)
            {
                
                OnLevelChangeStatus(i);
            }
            if (i == 8)
            {
                // The end of slot 8's scale tween marks the end of the open and leads to the popup
                // choice in OnRoundAnimComplete.
                elementsScale[i].OnComplete(() => OnRoundAnimComplete(false, false));
            }
            if (Elements[i].MyRectTr.localScale == Vector3.one)
            {
                OnElementAnimComplete();
            }
            if (Elements[i].MyRectTr.localScale != Vector3.one)
            {
                yield return new WaitForSeconds(DurationBetweenElements);
            }
            else
            {
                yield return null;
            }
        }
        
    }

    /// <summary>
    /// Shrinks and fades the slots from last to first, each over CloseElementDuration and
    /// DurationCloseBetweenElements apart. With the defaults and nine slots, slot 0 starts at 1.6 s
    /// and its completion at 1.7 s ends the close.
    /// </summary>
    private IEnumerator CloseElementsCoroutine(bool isNeedCloseStars)
    {
        for (int i = lastElementIndex; i >= 0; i--)
        {
            if (i != 8)
            {
                if(Elements[i].OverlaySR.color.a == 1f)
                Elements[i].OverlaySR.DOColor(unvisibleColor, SelectElemDuration);
            }
            elementsScale[i] = Elements[i].MyRectTr.DOScale(ELEMENT_ZERO_SCALE, CloseElementDuration);
            elementsScale[i].SetEase(DG.Tweening.Ease.Linear);
            elementsColor[i] = Elements[i].MySR.DOColor(unvisibleColor, CloseElementDuration);
            elementsColor[i].SetEase(DG.Tweening.Ease.Linear);
            if (i == 0)
            {
                elementsScale[i].OnComplete(() => OnRoundAnimComplete(true, isNeedCloseStars));
            }
            yield return new WaitForSeconds(DurationCloseBetweenElements);
        }
    }

    /// <summary>
    /// Waits half of BackDuration and then dims the backgrounds over the other half. With the
    /// default of 1 s this is 0.5 s of waiting and 0.5 s of fading.
    /// </summary>
    private IEnumerator OpenBackGroundsCoroutine()
    {
        yield return new WaitForSeconds(BackDuration / 2);
        for (int i = 0; i < BackGroundsS.Length; i++)
        {
            backGroundsSTweens[i] = BackGroundsS[i].DOColor(visibleBackGroundColor, BackDuration / 2);
            backGroundsSTweens[i].SetEase(DG.Tweening.Ease.Linear);
        }
    }
}
