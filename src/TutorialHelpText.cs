/*
 * Base for tutorial help windows that uses DOTween to fade panels and text and to run looping
 * highlight animations. InitTime copies fade durations from the shown script into fields that
 * LoadBase, OffBase and ChangeTextTween then use. Each Animate method starts infinite yoyo tweens
 * and stores them, so the matching Off method can kill them and set a resting color. Text changes
 * fade out, swap the string on completion, then fade back in. When text finishes fading off,
 * OnOffTextComplete marks the tutorial inactive, dequeues the finished entry and asks MainTutorial
 * to continue the queue.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using IEnumerator = System.Collections.IEnumerator;

#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 414

public class TutorialHelpText : MonoBehaviour
{
	/// <summary>
	/// Durations in seconds of one leg of each yoyo cycle: the arrow and main arrow pulse for 0.5 s
	/// each way, and the frames for 1 s.
	/// </summary>
	private const float TIME_ARROW_ANIM = 0.5f;
	private const float TIME_ARROW_MAIN_ANIM = 0.5f;
	private const float TIME_FRAME_ANIM = 1.0f;
	private const float TIME_TO_MOVE_ANIM = 0.5f;
	/// <summary>
	/// Target anchored Y values, not offsets: DOAnchorPosY moves the arrows to -85.1 in a plain
	/// dialog, -115.5 in a stencil dialog and -20 in a tooltip, then back.
	/// </summary>
	private const float DISTANCE_TO_MOVE_ARROWS = -85.1f;
	private const float DISTANCE_TO_MOVE_ARROWS_TOOLTIP = -20.0f;
	private const float DISTANCE_TO_MOVE_ARROWS_TRAFARET = -115.5f;
	
	public MysteryTutorial MainTutorial;

	[SpaceAttribute(10)] 
	public GameObject Base;
	[SpaceAttribute(10)] 
	public Color NormalColor;
	public Color NormalBaseColor;
	public Color NormalTextColor;
	public Color UnvisibleColor;
	public Color UnvisibleBaseColor;
	public Color MainArrowAlphaColor;
	public Image BaseI;
	
	[SpaceAttribute(10)]
	[Header("Settings")]
	public Sprite[] AvatarsSprites;

	protected IEnumerator onContinueBCoroutine;
	protected int currentNumberMs;
	/// <summary>
	/// Fade durations in seconds, copied from the shown script by InitTime; they must be set before
	/// LoadBase, OffBase or ChangeTextTween run.
	/// </summary>
	protected float timeToLoadPanel;
	protected float timeToLoadBase;
	protected float timeToLoadDoll;
	protected float timeToLoadText;
	protected float timeToOffPanel;
	protected float timeToOffBase;
	protected float timeToOffDoll;
	protected float timeToOffText;
	protected bool isWindowLoad;
	protected bool isClickOffWindow;
	protected string[] messageText;
	protected TextHelpJson curTutorJ;
	protected TextHelpJson nextTutorJ;
	protected Tween loadArrowTween;
	protected bool isNextTrafaretActivate;
	protected bool isNextTutorHaveTrafaret;

	private GameObject myGO;
	private Tween arrowTween;
	/// <summary>
	/// One tween per frame image and per movement arrow. The arrays passed in must hold at least 8
	/// frames and 2 arrows, because the loops run over these lengths.
	/// </summary>
	private Tween[] frameTweens = new Tween[8];
	private Tween[] movementTweens = new Tween[2];
	/// <summary>
	/// Anchored positions of the movement arrows before their tweens start; isPosGeted stops them
	/// from being captured again until OffArrowsMovementAnim clears it.
	/// </summary>
	private Vector2[] normalPosArrows = new Vector2[2];
	/// <summary>
	/// White at half alpha, the resting color frames get when their pulse stops.
	/// </summary>
	private Color offFrameColor = new Color(1,1,1,0.5f);
	private bool isPosGeted;

	public void OffArrowAnim(Image arrow)
	{
		// Stops the infinite pulse first, so it cannot overwrite the resting color set next.
		arrowTween.Kill();
		arrow.color = UnvisibleColor;
	}
	
	public void OffFrameAnim(Image[] frames)
	{
		for (int i = 0; i < frameTweens.Length; i++)
		{
			frameTweens[i].Kill();
			frames[i].color = offFrameColor;
		}
	}
	
	public void OffMainArrowAnim(Image mainArrow)
	{
		loadArrowTween.Kill();
		mainArrow.color = NormalColor;
	}

	public void OffArrowsMovementAnim(RectTransform[] arrowTrans)
	{
		for (int i = 0; i < movementTweens.Length; i++)
		{
			movementTweens[i].Kill();
		}

		// Clearing the flag makes the next movement animation capture the arrows' positions anew.
		isPosGeted = false;
	}
	

	/// <summary>
	/// The timings of the script being shown.
	/// </summary>
	protected void InitTime(List<TutorialJson> curTutorial)
	{
		// CurrentTutorialId must be a valid index into the list.
		TutorialJson shown = curTutorial[MainTutorial.CurrentTutorialId];
		timeToLoadPanel = shown.TimeToLoadPanel;
		timeToLoadBase = shown.TimeToLoadBase;
		timeToLoadDoll = shown.TimeToLoadDoll;
		timeToLoadText = shown.TimeToLoadText;
		timeToOffPanel = shown.TimeToOffPanel;
		timeToOffBase = shown.TimeToOffBase;
		timeToOffDoll = shown.TimeToOffDoll;
		timeToOffText = shown.TimeToOffText;
	}

	protected void OnOffBaseComplete()
	{
		Base.SetActive(false);
	}

	protected void OnOffPanelComplete()
	{
		// Caches gameObject on first use.
		if (myGO == null)
		{
			myGO = gameObject;
		}
		
		myGO.SetActive(false);
	}
	
	protected void OnOffTextComplete()
	{
		// Both flags are cleared before the empty check, so a cancelled tutorial still ends
		// inactive.
		MainTutorial.IsTutorialActive = false;
		isClickOffWindow = false;
		// A cancelled tutorial has emptied the queue: nothing is left to go on with.
		if (MainTutorial.TutorialQueue.Count == 0)
		{
			return;
		}
		// Removes the entry that has just finished. ContinueQueue then goes on from the current
		// turn, and IsQueueNotNull is left false when exactly one entry remains.
		MainTutorial.TutorialQueue.Dequeue();

		if (MainTutorial.TutorialQueue.Count >= 0)
		{
			MainTutorial.ContinueQueue(MainTutorial.CurrentTurn);
			MainTutorial.IsQueueNotNull = true;

			if (MainTutorial.TutorialQueue.Count == 1)
			{
				MainTutorial.IsQueueNotNull = false;
			}
		}
		else
		{
			if (MainTutorial.CurrentTutorialType == TutorialType.TUTORIAL_IN_MAP || MainTutorial.CurrentTutorialType == TutorialType.TUTORIAL_IN_SHOP)
			{
				MainTutorial.ContinueQueue(MainTutorial.CurrentTurn);
			}
			MainTutorial.IsQueueNotNull = true;
		}
	}

	protected void OnChangeOffTextComplete(string text, Text textComponent)
	{
		textComponent.text = text;
		ChangeTextTween(timeToLoadText, textComponent, true, text);
	}

	protected void LoadBase()
	{
		BaseI.DOColor(NormalBaseColor, timeToLoadBase).SetEase(Ease.Linear);
	}

	protected void OffBase()
	{
		var baseTween = BaseI.DOColor(UnvisibleBaseColor, timeToOffBase);
		baseTween.SetEase(Ease.Linear);
		// Base is deactivated only after its fade to UnvisibleBaseColor has finished.
		baseTween.OnComplete(OnOffBaseComplete);
	}

	protected void ChangeTextTween(float time, Text textComponent, bool IsOn, string text)
	{
		// Each direction takes half its given time. With time 1.0 the text fades out in 0.5 s;
		// OnChangeOffTextComplete then swaps the string and fades in over timeToLoadText / 2, for
		// example 0.4 s when it is 0.8. The text argument is used only on the off branch.
		float timeHalf = time / 2;
		Tween alphaTween;

		if (IsOn)
		{
			alphaTween = textComponent.DOColor(NormalTextColor, timeHalf);
			alphaTween.SetEase(Ease.Linear);
		}
		else
		{
			alphaTween = textComponent.DOColor(UnvisibleColor, timeHalf);
			alphaTween.SetEase(Ease.Linear);
			// The lambda captures the new string, so the text is replaced while it is invisible.
			alphaTween.OnComplete(() => OnChangeOffTextComplete(text, textComponent));
		}
	}

	protected void AnimateArrow(Image arrow)
	{
		ChangeArrowColorToVisible(arrow);
	}

	protected void AnimateFrame(Image[] frames)
	{
		ChangeFrameColorToVisible(frames);
	}
	
	protected void AnimateMainArrow(Image mainArrow)
	{
		ChangeMainArrowColorToUnvisible(mainArrow);
	}

	protected void AnimateArrowsMovementTooltip(RectTransform[] arrowTrans)
	{
		MovementArrowsDownTooltip(arrowTrans);
	}
	
	protected void AnimateArrowsMovementDialog(RectTransform[] arrowTrans, bool isTrafaretDialog)
	{
		MovementArrowsDownDialog(arrowTrans, isTrafaretDialog);
	}

	protected void ChoosePreSelectBoosters()
	{
		ItemType itemType = ItemType.NONE;
		int boosterPos = -1;

		// Action types other than the five booster selections leave ItemType.NONE.
		switch (MainTutorial.Trafaret.CurrentActionType)
		{
			case TutorialActionType.BOOSTER_SELECT_CLAW:
				itemType = ItemType.CLAW;
				break;
			case TutorialActionType.BOOSTER_SELECT_LIGHTNING:
				itemType = ItemType.LIGHTNING;
				break;
			case TutorialActionType.BOOSTER_SELECT_LIGHTNING_HORZ:
				itemType = ItemType.HORIZONTAL_LIGHTNING;
				break;
			case TutorialActionType.BOOSTER_SELECT_LIGHTNING_VERT:
				itemType = ItemType.VERTICAL_LIGHTNING;
				break;
			case TutorialActionType.BOOSTER_SELECT_TORNADO:
				itemType = ItemType.TORNADO;
				break;
		}

		// Maps the stencil to a booster slot, from 0 at the top to 2 at the bottom; other stencils
		// give -1. For example, BUSTER_MIDDLE with BOOSTER_SELECT_TORNADO invokes (TORNADO, 1).
		switch (MainTutorial.Trafaret.CurrentType)
		{
			case TrafaretType.BUSTER_DOWN:
				boosterPos = 2;
				break;
			case TrafaretType.BUSTER_MIDDLE:
				boosterPos = 1;
				break;
			case TrafaretType.BUSTER_UP:
				boosterPos = 0;
				break;
		}
		
		// Raised only when a handler is attached.
		MainTutorial.OnPreSelectBooster?.Invoke(itemType, boosterPos);
	}

	protected void ChoosePreSelectMedallion()
	{
		// An Unknown color or a charge of -1 means the script asks for no medallion, so no event
		// is raised.
		if (curTutorJ.MedallionColor != MysteryMatch.GamePiece.MatchValueType.Unknown &&
		    curTutorJ.MedallionCharge != -1)
		{
			MainTutorial.OnPreSelectMedallion?.Invoke(curTutorJ.MedallionColor, curTutorJ.MedallionCharge);
		}
	}

	private void ChangeArrowColorToVisible(Image arrow)
	{
		arrowTween = arrow.DOColor(NormalColor, TIME_ARROW_ANIM);
		arrowTween.SetEase(Ease.Linear);
		// A loop count of -1 repeats forever; Yoyo fades to NormalColor and back, 0.5 s per leg,
		// until OffArrowAnim kills the tween.
		arrowTween.SetLoops(-1, LoopType.Yoyo);
	}
	
	private void ChangeFrameColorToVisible(Image[] frames)
	{
		for (int i = 0; i < frameTweens.Length; i++)
		{
			frameTweens[i] = frames[i].DOColor(NormalColor, TIME_FRAME_ANIM);
			frameTweens[i].SetEase(Ease.Linear);
			frameTweens[i].SetLoops(-1, LoopType.Yoyo);
		}
	}
	
	private void ChangeMainArrowColorToUnvisible(Image mainArrow)
	{
		// Pulses toward MainArrowAlphaColor and back forever; OffMainArrowAnim restores
		// NormalColor.
		loadArrowTween = mainArrow.DOColor(MainArrowAlphaColor, TIME_ARROW_MAIN_ANIM);
		loadArrowTween.SetEase(Ease.Linear);
		loadArrowTween.SetLoops(-1, LoopType.Yoyo);
	}

	private void MovementArrowsDownDialog(RectTransform[] arrowTrans, bool isTrafaretDialog)
	{
		for (int i = 0; i < movementTweens.Length; i++)
		{
			if (!isPosGeted)
			{
				// Positions are recorded only on the first start after a reset, so a restart
				// mid-motion does not store a displaced position.
				normalPosArrows[i] = arrowTrans[i].anchoredPosition;
			}
			
			if (!isTrafaretDialog)
			{
				movementTweens[i] = arrowTrans[i].DOAnchorPosY(DISTANCE_TO_MOVE_ARROWS, TIME_ARROW_MAIN_ANIM);
			}
			else
			{
				movementTweens[i] = arrowTrans[i].DOAnchorPosY(DISTANCE_TO_MOVE_ARROWS_TRAFARET, TIME_ARROW_MAIN_ANIM);
			}
			
			// InCubic starts each leg slowly and speeds up toward its end.
			movementTweens[i].SetEase(Ease.InCubic);
			movementTweens[i].SetLoops(-1, LoopType.Yoyo);
		}
		
		if (!isPosGeted)
		{
			isPosGeted = true;
		}
	}
	
	private void MovementArrowsDownTooltip(RectTransform[] arrowTrans)
	{
		for (int i = 0; i < movementTweens.Length; i++)
		{
			if (!isPosGeted)
			{
				normalPosArrows[i] = arrowTrans[i].anchoredPosition;
			}
			
			movementTweens[i] = arrowTrans[i].DOAnchorPosY(DISTANCE_TO_MOVE_ARROWS_TOOLTIP, TIME_ARROW_MAIN_ANIM);
			movementTweens[i].SetEase(Ease.InCubic);
			movementTweens[i].SetLoops(-1, LoopType.Yoyo);
		}
		
		if (!isPosGeted)
		{
			isPosGeted = true;
		}
	}
}
