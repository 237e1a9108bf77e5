/*
 * Runs a two-speaker tutorial dialog, with a girl and a doll taking turns, and ties it to the
 * trafaret and blocker state held in MainTutorial. OnNewTurn reads the head of
 * MainTutorial.TutorialQueue and looks ahead one entry. It picks and fills one DialogW window,
 * sets the trafaret and flags, and fades the parts in with DOTween. Each ContinueAction press
 * moves currentNumberMs through messageText, swapping the speaker and the text. Past the last
 * message, OffDialog fades the window out and may start the next entry's trafaret early. OnNewTurn
 * must run first, because every later method indexes DialogW[currentDialog] and reads curTutorJ
 * and messageText.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// messageText, curTutorJ, nextTutorJ, isWindowLoad, isClickOffWindow, currentNumberMs and the
/// timeTo... durations are not declared here, so they are inherited from TutorialHelpText.
/// </summary>
public class TutorialDialog : TutorialHelpText {

	/// <summary>
	/// Indexed by curTutorJ.DialogWindowNumber. Index 0 uses the plain layout constants; any other
	/// index uses the medallion or buster layouts, and TakeCurrentDialog repositions only index 1.
	/// </summary>
	public TutorialDialogWindow[] DialogW;
	/// <summary>
	/// Moved instantly by TakeCurrentDialog to DialogToTrafaretPosInMedalion or
	/// DialogToTrafaretPosInBusters when window 1 is used.
	/// </summary>
	public RectTransform WindowDialogToTrafaretTrans;
	/// <summary>
	/// Copied into MainTutorial.SkipSprites at the start of every OnNewTurn.
	/// </summary>
	[SerializeField] private Sprite[] butAnimSkipSprites;

	/// <summary>
	/// Window 0 text layout by speaker: with the girl speaking, text sits at X -56 with width
	/// 807.5; with the doll speaking, at X 55.1 with width 741.5.
	/// </summary>
	private const float TextPosIfActiveGirl = -56f;
	private const float TextWidthIfActiveGirl = 807.5f;
	private const float TextPosIfActiveDoll = 55.1f;
	private const float TextWidthIfActiveDoll = 741.5f;
	/// <summary>
	/// Character image X positions. OffDollAndGirl slides the girl to -846 and the doll to 809, and
	/// LoadDollAndGirl brings them back to the active values.
	/// </summary>
	private const float GirlIActivePos = -480f;
	private const float GirlIInactivePos = -846f;
	private const float DollIActivePos = 507f;
	private const float DollIInactivePos = 809f;

	/// <summary>
	/// Text and doll layout for window 1 when currentDToTrafType is MEDALLION.
	/// </summary>
	private const float TextPosIfActiveGirlToTrafaretToMedalion = -231f;
	private const float TextWidthIfActiveGirlToTrafaretToMedalion = 462f;
	private const float TextPosIfActiveDollToTrafaretToMedalion = -115.38f;
	private const float TextWidthIfActiveDollToTrafaretToMedalion = 393.7f;
	private const float GirlIActivePosToTrafaretToMedalion = -480f;
	private const float DollIActivePosToTrafaretToMedalion = 154.5f;

	/// <summary>
	/// Layout for window 1 with any DialogToTrafaretType other than MEDALLION in the ChangePosText
	/// methods and LoadDollAndGirl, but only with STAY_IN_BAG in TakeCurrentDialog.
	/// </summary>
	private const float TextPosIfActiveGirlToTrafaretToBuster = 122.85f;
	private const float TextWidthIfActiveGirlToTrafaretToBuster = 464f;
	private const float TextPosIfActiveDollToTrafaretToBuster = 242.96f;
	private const float TextWidthIfActiveDollToTrafaretToBuster = 396.29f;
	private const float GirlIActivePosToTrafaretToBuster = -127f;
	private const float DollIActivePosToTrafaretToBuster = 507f;

	private const float DialogToTrafaretPosInMedalion = -253.6f;
	/// <summary>
	/// Also the divisor in CalculateNewSize, so changing this value changes the speaker scale as
	/// well as the window position.
	/// </summary>
	private const float DialogToTrafaretPosInBusters = 100f;

	/// <summary>
	/// Cached lazily in ChangeDialogPartner before its first use as the doll's parent.
	/// </summary>
	private Transform myT;
	/// <summary>
	/// True while the doll speaks. Each partner change flips it, and OnNewTurn resets it to false
	/// so each entry opens with the girl.
	/// </summary>
	private bool isDialogChange;
	/// <summary>
	/// Makes sure the normal sizes are captured only once, from whichever window is current on the
	/// first OnNewTurn.
	/// </summary>
	private bool isNormalSizeGet;
	/// <summary>
	/// Per-entry durations, read in OnNewTurn from the tutorial list entry at
	/// MainTutorial.CurrentTutorialId.
	/// </summary>
	private float timeToLoadGirl;
	private float timeToOffGirl;
	/// <summary>
	/// The base sizes that the listener returns to. The speaker is scaled from these to 96% by
	/// CalculateNewSize.
	/// </summary>
	private Vector2 normalDollSize;
	private Vector2 normalGirlSize;
	/// <summary>
	/// Guard for ChangeDollAndGirlSize. It is cleared right before each call so that exactly that
	/// call applies its resize.
	/// </summary>
	private bool isDialogFirstInit;

	/// <summary>
	/// Index into DialogW. It is set in OnNewTurn and read by every fade and layout method.
	/// </summary>
	private int currentDialog;
	DialogToTrafaretType currentDToTrafType;
	/// <summary>
	/// Set when the next queued entry has TypePosition NONE. OffTween then leaves the skip button,
	/// panel, arrow and characters visible for that entry.
	/// </summary>
	private bool isNextPriorIsDialog;


	/// <summary>
	/// OnNewTurn is a entry point for processing new dialog.
	/// </summary>
	/// <param name="curTutorial">Cur tutorial.</param>
	public void OnNewTurn(List<TutorialJson> curTutorial)
	{
		// Refreshes the shared skip sprites before anything in this turn can read them.
		SetSkipSprites();
		// The look-ahead flags are cleared each turn so a result from an earlier turn cannot carry
		// over.
		isNextTutorHaveTrafaret = false;
		isNextPriorIsDialog = false;
		// Peek leaves the queue unchanged here; curTutorJ is the head entry for as long as this
		// dialog stays open.
		curTutorJ = MainTutorial.TutorialQueue.Peek();
		MainTutorial.CurrentPriorityID = curTutorJ.PriorityId;

		// ToArray returns queue order, so index 1 is the entry after the head. For example, with
		// queue [A, B], if B has TypePosition NONE then isNextPriorIsDialog becomes true, and if B
		// shows a trafaret then nextTutorJ becomes B.
		TextHelpJson[] allTutorialsArr = MainTutorial.TutorialQueue.ToArray();
		if(allTutorialsArr.Length > 1){
			if(allTutorialsArr[1].TypePosition == TypeTooltipPosition.NONE){
				isNextPriorIsDialog = true;
			}
			if(allTutorialsArr[1].ShowTrafaret){
				nextTutorJ = allTutorialsArr[1];
				isNextTutorHaveTrafaret = true;
			}
		}
		currentDToTrafType = curTutorJ.TypeDialogToTrafaret;
		InitTime(curTutorial);
		// These durations come from the list argument, not from curTutorJ, so CurrentTutorialId
		// must already point at the right list entry.
		timeToLoadGirl = curTutorial[MainTutorial.CurrentTutorialId].TimeToLoadGirl;
		timeToOffGirl = curTutorial[MainTutorial.CurrentTutorialId].TimeToOffGirl;
		
		// isDone is never set, so the break at the end of the body makes it run at most once, with
		// CurrentFillingId 0. If Filling is empty, the body is skipped and nothing is shown.
		for(int i=0; i<curTutorial[MainTutorial.CurrentTutorialId].Filling.Count; i++){
			// currentDialog has to be set before TakeCurrentDialog, which activates and lays out
			// that window.
			currentDialog = curTutorJ.DialogWindowNumber;
			TakeCurrentDialog();
			bool isDone = false;

			/// After main set of dialog's initializing - the game need for some initializers:
			/// 
			/// Initializer 1. Messages.
			/// 

			if(MainTutorial.TutorialMessages.ContainsKey(curTutorJ.MessageText)){
				messageText = MainTutorial.TutorialMessages[curTutorJ.MessageText];	
			}	else {
				messageText = MainTutorial.TutorialMessages["0"];
			}
			/// 
			/// Initializer 2. 
			/// Some object already have pre-set. E.g.: I'm willing set
			/// this behaviour that exactly Main or Full dialog are active
			/// and also a lot of text's fields: Main, Full and Title.
			/// 
			gameObject.SetActive(true);
			Base.SetActive(true);
			MainTutorial.CurrentFillingId = i;
			// Continue stays disabled until the text fade-in finishes and OnLoadTextProcess
			// decides whether to enable it.
			DialogW[currentDialog].ContinueB.interactable = false;
			// The two layouts exclude each other: title plus main text, or full text only. Every
			// later text method checks activeSelf to find out which one is live. DialogDescText[0]
			// is the title used while the girl speaks.
			if(curTutorJ.IsNotDescription == true){
				DialogW[currentDialog].FullMainGO.SetActive(false);
				DialogW[currentDialog].TitleGO.SetActive(true);
				DialogW[currentDialog].MainGO.SetActive(true);
				DialogW[currentDialog].TitleT.text = curTutorJ.DialogDescText[0];
				DialogW[currentDialog].MainT.text = messageText[0];
				MainTutorial.SetAlignmentByType(DialogW[currentDialog].MainT, curTutorJ.TextPosType);
			}	else {
				DialogW[currentDialog].FullMainGO.SetActive(true);
				DialogW[currentDialog].TitleGO.SetActive(false);
				DialogW[currentDialog].MainGO.SetActive(false);
				DialogW[currentDialog].FullMainT.text = messageText[0];
				MainTutorial.SetAlignmentByType(DialogW[currentDialog].FullMainT, curTutorJ.TextPosType);
			}

			/// 
			/// Initializer 3.
			/// Arrow set pre-settings according to JSON
			/// 
			if(curTutorJ.HideArrow){
				DialogW[currentDialog].Arrow.gameObject.SetActive(false);
			} else {
				DialogW[currentDialog].Arrow.gameObject.SetActive(true);
			}

			/// 
			/// Initializer 4.
			/// Pre-setting is reached
			/// Trafaret is a biggest part of tooltip, this is the main part.
			/// For different tooltips we need different trafarets.
			/// 
			MainTutorial.Trafaret.CurrentActionType = curTutorJ.TrafaretActionType;
			MainTutorial.Trafaret.CurrentType = curTutorJ.TypeTrafaret;
			// On turn 1 only, the priority-1 entry applies the booster and medallion preselection
			// at this point.
			if(MainTutorial.CurrentTurn == 1){
				if(curTutorJ.PriorityId == 1){
					ChoosePreSelectBoosters();
					ChoosePreSelectMedallion();
				}
			}
			/// Show light (for one message) on my dialog if there is no trafaret,
			/// because light will be animated on trafaret.
			/// There's another case, when trafaret will show an action by it-self.
			if(messageText.Length == 1 && !MainTutorial.Trafaret.IsTrafaretHasAction()){
				AnimateFrame(DialogW[currentDialog].FrameLight);
			}

			/// we need the total amount of phrases to set no halt in a tutorial
			if(messageText != null)
				MainTutorial.Trafaret.MessageCount = messageText.Length;

			// When OffDialog of the previous entry has already shown this trafaret by the hand-off
			// path, showing it again is skipped.
			if(isNextTrafaretActivate == false){
				WorkWithTrafaret(curTutorJ);
			}
			/// 
			/// Initialization logic. This is a very important part.
			/// 

			MainTutorial.IsTutorialActive = true;
			// Input is blocked by default. The single-message cases below release it when the
			// trafaret needs it.
			MainTutorial.Trafaret.SetBlockerState(true);

			/// When don't have actions set's not blocker
			if(messageText != null){
				// A single message on a FIELD trafaret counts as read right away and marks the
				// tutorial inactive, without waiting for a Continue press.
				if(messageText.Length == 1){
					if(MainTutorial.Trafaret.CurrentType == TrafaretType.FIELD){
						MainTutorial.IsTextReadToEnd = true;
						MainTutorial.IsTutorialActive = false;
					}			
				}
				// A single message on a medallion or any buster trafaret counts as read and lifts
				// the blocker so the player can reach the highlighted item.
				if(messageText.Length == 1){
					if(MainTutorial.Trafaret.CurrentType == TrafaretType.MEDALION ||
						MainTutorial.Trafaret.CurrentType == TrafaretType.BUSTER_DOWN ||
						MainTutorial.Trafaret.CurrentType == TrafaretType.BUSTER_MIDDLE ||
						MainTutorial.Trafaret.CurrentType == TrafaretType.BUSTER_UP){

						MainTutorial.IsTextReadToEnd = true;
						MainTutorial.Trafaret.SetBlockerState(false);
					}
				}
			}
			/// change location for dialogs (for case, when it will a cheat-sheet or bag
			/// or shelf)

			if(isNormalSizeGet == false){
				// Must run before the first resize tween, otherwise an already shrunk size would
				// be stored as the normal one.
				GetNormalSize();
				isNormalSizeGet = true;
			}
			// Puts the doll inside the window at sibling index 5, the girl-speaking order.
			// ChangeDialogPartner reverses this. In Unity UI, later siblings draw on top.
			DialogW[currentDialog].DollT.SetParent(DialogW[currentDialog].transform);
			DialogW[currentDialog].DollT.SetSiblingIndex(5);
			// Each dialog starts with the girl: time 0 snaps her to the speaking size before the
			// window fades in.
			isDialogChange = false;
			isDialogFirstInit = false;
			ChangeDollAndGirlSize(true, 0f);

			/// If it's not a dialog, but trafaret-having tutorial,
			/// a dialog will not switch off. So we need balance

			LoadTween ();
			
			/// Break's need to prove, that we don't need to few initializers - of course.
			if(isDone == false)
				break;
		}
	}

	/// <summary>
	/// Main button's event.
	/// </summary>
	public void ContinueAction()
	{
		if(isWindowLoad == true && isClickOffWindow == false){
			currentNumberMs++;

			if(messageText != null){
				if(messageText.Length == 1){
					MainTutorial.IsTextReadToEnd = true;
					MainTutorial.IsTutorialActive = false;
				}
			}

			if(MainTutorial.IsTutorialFromFolder == true) {
				ContinueActionProcess(MainTutorial.TutorialsJsonFromFolder);
			} else {
				ContinueActionProcess(MainTutorial.TutorialsJsonFromRes);
			}
		}
	}

	/// <summary>
	/// Event when we want to finish tutorial
	/// Finish and goto next tutorial or finish all and clear registered fields
	/// </summary>
	/// <param name="curTutorial">Current dialog sequence set</param>
	public void OffDialog(List<TutorialJson> curTutorial)
	{
		isNextTrafaretActivate = false;

		if(!MainTutorial.Trafaret.IsTrafaretHasAction() && curTutorJ.ShowTrafaret){
			MainTutorial.Trafaret.HideTrafaret();
		}
		/// If trafaret on field - not a bag, start a base anim.
		/// Otherwise it's already OFF.
		if(curTutorJ.ShowTrafaret && !isNextTutorHaveTrafaret){
			Base.SetActive(true);
			LoadBase();
		}
		
		///
		/// Trafaret -> trafaret.
		/// This mode happens when we want to goto from one trafaret to another trafaret
		/// without anim show. They needs start them own animation
		/// but don't need to force off a top dialog.
		/// 
		if(curTutorJ.ShowTrafaret && isNextTutorHaveTrafaret && nextTutorJ.ShowAnimInTrafaret){

			/// Message fill of next trafaret:
			if(MainTutorial.TutorialMessages.ContainsKey(nextTutorJ.MessageText)){
				messageText = MainTutorial.TutorialMessages[nextTutorJ.MessageText];	
			}	else {
				messageText = MainTutorial.TutorialMessages["0"];
			}
			if(messageText != null)
				MainTutorial.Trafaret.MessageCount = messageText.Length;
			
			WorkWithTrafaret(nextTutorJ);
			isNextTrafaretActivate = true;
		}

		OffFrameAnim(DialogW[currentDialog].FrameLight);
		DialogW[currentDialog].ContinueB.interactable = false;
		isClickOffWindow = true;
		currentNumberMs = 0;
		if(MainTutorial.CurrentTutorialType == TutorialType.TUTORIAL_ON_LEVEL && MainTutorial.OnLevelTutorialCompleted != null){
			MainTutorial.CurrentID = curTutorial[MainTutorial.CurrentTutorialId].LevelId;
		}
		if(MainTutorial.CurrentTutorialType == TutorialType.TUTORIAL_IN_MAP || MainTutorial.CurrentTutorialType == TutorialType.TUTORIAL_IN_SHOP){
			if(MainTutorial.OnOuterTutorialCompleted != null){
				MainTutorial.CurrentID = curTutorial[MainTutorial.CurrentTutorialId].TutorialID;
			}
		}
		
		OffTween();
	}

	/// <summary>
	/// When it's set library at first MissionScene open, we need
	/// to skip statically and extra many tutorials.
	/// </summary>
	public void OutOffDialog()
	{
		isNextTrafaretActivate = false;
		OffFrameAnim(DialogW[currentDialog].FrameLight);
		DialogW[currentDialog].ContinueB.interactable = false;
		isClickOffWindow = true;
		currentNumberMs = 0;
		OffSkipButton();
		OffPanel();
		OffArrow();
		OffDollAndGirl();
		OffBase();
		OffText();
	}

	/// <summary>
	/// Swaps the speaker on each message change. For three messages, the first press hands over to
	/// the doll with DialogDescText[1], and the second hands back to the girl with
	/// DialogDescText[0].
	/// </summary>
	private void ChangeDialogPartner()
	{
		if(myT == null)
			myT = transform;
		isDialogChange = !isDialogChange;
		if(isDialogChange == true){
			ChangeTitleText(curTutorJ.DialogDescText[1]);
			// With the doll speaking, she moves out of the window to this component's transform at
			// index 0, and the girl moves to index 2.
			DialogW[currentDialog].GirlT.SetSiblingIndex(2);
			DialogW[currentDialog].DollT.SetParent(myT);
			DialogW[currentDialog].DollT.SetSiblingIndex(0);
			// Cleared so the next ChangeDollAndGirlSize call actually tweens the sizes.
			isDialogFirstInit = false;
			ChangeDollAndGirlSize(false, timeToLoadText);	
			ChangePosTextForDoll();
		} else {
			ChangeTitleText(curTutorJ.DialogDescText[0]);
			DialogW[currentDialog].GirlT.SetSiblingIndex(0);
			DialogW[currentDialog].DollT.SetParent(DialogW[currentDialog].transform);
			DialogW[currentDialog].DollT.SetSiblingIndex(5);
			isDialogFirstInit = false;
			ChangeDollAndGirlSize(true, timeToLoadText);
			ChangePosTextForGirl();
		}
	}

	/// <summary>
	/// Moves each visible text field into the doll-speaking layout. The X position tweens over half
	/// of timeToLoadText, while the width changes at once. Window 0 uses the plain values; other
	/// windows use medallion or buster values by currentDToTrafType.
	/// </summary>
	private void ChangePosTextForDoll()
	{
		// For example, a timeToLoadText of 0.6 moves the text in 0.3 seconds while the text swap
		// uses timeToOffText.
		float timeToAnim = timeToLoadText / 2;
		if(DialogW[currentDialog].TitleGO.activeSelf == true){
			if(currentDialog == 0){
				DialogW[currentDialog].TitleT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveDoll, timeToAnim).SetEase(Ease.Linear);
				DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveDoll, DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta.y);
			} else {
				if(currentDToTrafType == DialogToTrafaretType.MEDALLION){
					DialogW[currentDialog].TitleT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveDollToTrafaretToMedalion, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveDollToTrafaretToMedalion, DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta.y);
				}  else {
					DialogW[currentDialog].TitleT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveDollToTrafaretToBuster, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveDollToTrafaretToBuster, DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta.y);
				}
			}
		}
		if(DialogW[currentDialog].MainGO.activeSelf == true){
			if(currentDialog == 0){
				DialogW[currentDialog].MainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveDoll, timeToAnim).SetEase(Ease.Linear);
				DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveDoll, DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta.y);
			} else {
				if(currentDToTrafType == DialogToTrafaretType.MEDALLION){
					DialogW[currentDialog].MainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveDollToTrafaretToMedalion, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveDollToTrafaretToMedalion, DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta.y);
				} else {
					DialogW[currentDialog].MainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveDollToTrafaretToBuster, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveDollToTrafaretToBuster, DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta.y);
				}
			}
		}
		if(DialogW[currentDialog].FullMainGO.activeSelf == true){
			if(currentDialog == 0){
				DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveDoll, timeToAnim).SetEase(Ease.Linear);
				DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveDoll, DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta.y);
			} else {
				if(currentDToTrafType == DialogToTrafaretType.MEDALLION){
					DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveDollToTrafaretToMedalion, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveDollToTrafaretToMedalion, DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta.y);
				} else {
					DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveDollToTrafaretToBuster, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveDollToTrafaretToBuster, DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta.y);
				}
			}
		}
	}

	/// <summary>
	/// Mirror of ChangePosTextForDoll that returns the visible text fields to the girl-speaking
	/// layout.
	/// </summary>
	private void ChangePosTextForGirl()
	{
		float timeToAnim = timeToLoadText / 2;
		if(DialogW[currentDialog].TitleGO.activeSelf == true){
			if(currentDialog == 0){
				DialogW[currentDialog].TitleT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirl, timeToAnim).SetEase(Ease.Linear);
				DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveGirl, DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta.y);
			} else {
				if(currentDToTrafType == DialogToTrafaretType.MEDALLION){
					DialogW[currentDialog].TitleT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToMedalion, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveGirlToTrafaretToMedalion, DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta.y);
				} else {
					DialogW[currentDialog].TitleT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToBuster, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveGirlToTrafaretToBuster, DialogW[currentDialog].TitleT.GetComponent<RectTransform>().sizeDelta.y);
				}
			}
		}
		if(DialogW[currentDialog].MainGO.activeSelf == true){
			if(currentDialog == 0){
				DialogW[currentDialog].MainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirl, timeToAnim).SetEase(Ease.Linear);
				DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveGirl, DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta.y);
			} else {
				if(currentDToTrafType == DialogToTrafaretType.MEDALLION){
					DialogW[currentDialog].MainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToMedalion, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveGirlToTrafaretToMedalion, DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta.y);
				} else {
					DialogW[currentDialog].MainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToBuster, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveGirlToTrafaretToBuster, DialogW[currentDialog].MainT.GetComponent<RectTransform>().sizeDelta.y);
				}
			}
		}
		if(DialogW[currentDialog].FullMainGO.activeSelf == true){
			if(currentDialog == 0){
				DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirl, timeToAnim).SetEase(Ease.Linear);
				DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveGirl, DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta.y);
			} else {
				if(currentDToTrafType == DialogToTrafaretType.MEDALLION){
					DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToMedalion, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveGirlToTrafaretToMedalion, DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta.y);
				} else {
					DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToBuster, timeToAnim).SetEase(Ease.Linear);
					DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta = new Vector2(TextWidthIfActiveGirlToTrafaretToBuster, DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().sizeDelta.y);
				}
			}
		}
	}

	private void LoadTween()
	{
		// The skip button, panel, arrow and characters fade in only when this flag is set.
		// Clearing it stops the next entry in a dialog run from fading them in again.
		if(MainTutorial.IsPrevioslyPriorIsDialog == true){
			LoadSkipButton();
			LoadPanel();
			LoadArrow();
			LoadDollAndGirl();
			MainTutorial.IsPrevioslyPriorIsDialog = false;
		}
		/// if we have one child, we still need a base
		if(MainTutorial.TutorialQueue.Count == 1){
			if(curTutorJ.ShowTrafaret == false){
				LoadBase();
			}
		}
		// The base fades in for every entry that shows no trafaret; a trafaret entry turns the
		// base off in WorkWithTrafaret.
		if(curTutorJ.ShowTrafaret == false){
			LoadBase();
		}
		// Always last, because the completion of the text fade enables Continue and sets
		// isWindowLoad.
		LoadText();
	}

	private void OffTween()
	{
		// When the next entry is also a dialog, the shared parts stay on screen so that it does
		// not have to fade them in again.
		if(isNextPriorIsDialog == false){
			OffSkipButton();
			OffPanel();
			OffArrow();
			OffDollAndGirl();
		}
		// The base is hidden when this is the only entry queued, or when the tutorial is not an
		// on-level one.
		if(MainTutorial.TutorialQueue.Count == 1){
			OffBase();
		}
		if(MainTutorial.CurrentTutorialType != TutorialType.TUTORIAL_ON_LEVEL)
			OffBase();
		OffText();
	}

	/// <summary>
	/// Fades every panel image to NormalColor over timeToLoadPanel.
	/// </summary>
	private void LoadPanel()
	{
		for(int i=0; i<DialogW[currentDialog].DialogWImgs.Length; i++){
			DialogW[currentDialog].DialogWImgs[i].DOColor(NormalColor, timeToLoadPanel).SetEase(Ease.Linear);
		}
	}

	private void LoadArrow()
	{
		if(DialogW[currentDialog].Arrow.gameObject.activeSelf == true){
			// Kept in a field so OnArrowLoad can kill it once the fade ends and start the idle
			// arrow animations.
			loadArrowTween = DialogW[currentDialog].Arrow.DOColor(NormalColor, timeToLoadPanel);
			loadArrowTween.SetEase(Ease.Linear);
			loadArrowTween.OnComplete(new TweenCallback(OnArrowLoad));
		}
	}

	private void LoadText()
	{
		// The title fade has no callback. Only the main or full text fade calls
		// OnLoadTextComplete, and since OnNewTurn activates only one of them, the callback fires
		// once.
		if(DialogW[currentDialog].TitleGO.activeSelf == true){
			DialogW[currentDialog].TitleT.DOColor(NormalTextColor, timeToLoadText).SetEase(Ease.Linear);
		}
		if(DialogW[currentDialog].MainGO.activeSelf == true) {
			Tween t = DialogW[currentDialog].MainT.DOColor(NormalTextColor, timeToLoadText);
			t.SetEase(Ease.Linear);
			t.OnComplete(new TweenCallback(OnLoadTextComplete));
		}
		if(DialogW[currentDialog].FullMainGO.activeSelf == true) {
			Tween t = DialogW[currentDialog].FullMainT.DOColor(NormalTextColor, timeToLoadText);
			t.SetEase(Ease.Linear);
			t.OnComplete(new TweenCallback(OnLoadTextComplete));
		}
	}

	private void LoadDollAndGirl()
	{
		Tween dollTween, girlTween;
		// For example, window 1 with MEDALLION sends the doll to 154.5 and the girl to -480. Any
		// other type sends the doll to 507 and the girl to -127.
		if(currentDialog == 0){
			dollTween  = DialogW[currentDialog].DollI.GetComponent<RectTransform>().DOAnchorPosX(DollIActivePos, timeToLoadDoll);
			girlTween = DialogW[currentDialog].GirlI.GetComponent<RectTransform>().DOAnchorPosX(GirlIActivePos, timeToLoadGirl);
		} else {
			
			if(currentDToTrafType == DialogToTrafaretType.MEDALLION){
				dollTween  = DialogW[currentDialog].DollI.GetComponent<RectTransform>().DOAnchorPosX(DollIActivePosToTrafaretToMedalion, timeToLoadDoll);
				girlTween = DialogW[currentDialog].GirlI.GetComponent<RectTransform>().DOAnchorPosX(GirlIActivePos, timeToLoadGirl);
			} else {
				dollTween  = DialogW[currentDialog].DollI.GetComponent<RectTransform>().DOAnchorPosX(DollIActivePos, timeToLoadDoll);
				girlTween = DialogW[currentDialog].GirlI.GetComponent<RectTransform>().DOAnchorPosX(GirlIActivePosToTrafaretToBuster, timeToLoadGirl);
			}
		}
		dollTween.SetEase(Ease.InSine);
		girlTween.SetEase(Ease.InSine);
	}

	private void LoadSkipButton()
	{
		// Fades the image and the label together with the panel timing.
		DialogW[currentDialog].SkipBImg.DOColor(NormalColor, timeToLoadPanel).SetEase(Ease.Linear);
		DialogW[currentDialog].SkipBText.DOColor(NormalColor, timeToLoadPanel).SetEase(Ease.Linear);
	}

	private void OffSkipButton()
	{
		DialogW[currentDialog].SkipBImg.DOColor(UnvisibleColor, timeToLoadPanel).SetEase(Ease.Linear);
		DialogW[currentDialog].SkipBText.DOColor(UnvisibleColor, timeToLoadPanel).SetEase(Ease.Linear);
	}

	private void OffArrow()
	{
		// A hidden arrow has no colour to fade.
		if(!DialogW[currentDialog].Arrow.gameObject.activeSelf) return;

		DialogW[currentDialog].Arrow.DOColor(UnvisibleColor, timeToOffPanel).SetEase(Ease.Linear);
	}

	private void OffPanel()
	{
		for(int i=0; i<DialogW[currentDialog].DialogWImgs.Length; i++){
			Tween dialogWImgTween = DialogW[currentDialog].DialogWImgs[i].DOColor(UnvisibleColor, timeToOffPanel);
			dialogWImgTween.SetEase(Ease.Linear);
			// Only the first image's tween gets the completion callback, so OnOffPanelComplete
			// fires once. An empty DialogWImgs array gets no callback.
			if(i == 0)
				dialogWImgTween.OnComplete(new TweenCallback(OnOffPanelComplete));
		}
	}

	private void OffText()
	{
		if(DialogW[currentDialog].TitleGO.activeSelf == true){
			// Kills any running load or text-change tween on the same component first, so it
			// cannot overwrite the fade-out colour.
			DialogW[currentDialog].TitleT.DOKill();
			DialogW[currentDialog].TitleT.DOColor(UnvisibleColor, timeToOffText).SetEase(Ease.Linear);
		}
		if(DialogW[currentDialog].MainGO.activeSelf == true) {
			DialogW[currentDialog].MainT.DOKill();
			Tween t = DialogW[currentDialog].MainT.DOColor(UnvisibleColor, timeToOffText);
			t.SetEase(Ease.Linear);
			t.OnComplete(new TweenCallback(OnOffTextComplete));
		}
		if(DialogW[currentDialog].FullMainGO.activeSelf == true) {
			DialogW[currentDialog].FullMainT.DOKill();
			Tween t = DialogW[currentDialog].FullMainT.DOColor(UnvisibleColor, timeToOffText);
			t.SetEase(Ease.Linear);
			t.OnComplete(new TweenCallback(OnOffTextComplete));
		}
	}

	private void OffDollAndGirl()
	{
		// Slides both characters off-screen, each with its own duration.
		Tween offDollTween = DialogW[currentDialog].DollI.GetComponent<RectTransform>().DOAnchorPosX(DollIInactivePos, timeToOffDoll);
		Tween offGirlTween = DialogW[currentDialog].GirlI.GetComponent<RectTransform>().DOAnchorPosX(GirlIInactivePos, timeToOffGirl);
		offDollTween.SetEase(Ease.InSine);
		offGirlTween.SetEase(Ease.InSine);
	}

	#region Event handlers
	private void OnArrowLoad()
	{
		// Kill(false) ends the tween without firing completion again.
		loadArrowTween.Kill(false);
		// The arrow light runs only when there is more than one message to step through.
		if(messageText.Length > 1) AnimateArrow(DialogW[currentDialog].ArrowLight);
		AnimateMainArrow(DialogW[currentDialog].Arrow);
		// The second argument is true for every window other than 0.
		if(currentDialog == 0)
			AnimateArrowsMovementDialog(DialogW[currentDialog].MovementArrows, false);
		else
			AnimateArrowsMovementDialog(DialogW[currentDialog].MovementArrows, true);
	}

	private void OnLoadTextComplete()
	{
		if(MainTutorial.IsTutorialFromFolder == true) {
			OnLoadTextProcess(MainTutorial.TutorialsJsonFromFolder);
		} else {
			OnLoadTextProcess(MainTutorial.TutorialsJsonFromRes);
		}		
		// Set after Continue's interactability is decided. ContinueAction ignores presses until
		// this is true.
		isWindowLoad = true;
	}

	private void ChangeTextByAction()
	{
		if(curTutorJ.IsNotDescription == true){
			// currentNumberMs is already checked to be within messageText by
			// ContinueActionProcess.
			ChangeTextTween(timeToOffText, DialogW[currentDialog].MainT, false, messageText[currentNumberMs]);
		} else {
			ChangeTextTween(timeToOffText, DialogW[currentDialog].FullMainT, false, messageText[currentNumberMs]);
		}
	}

	private void ChangeTitleText(string text)
	{
		ChangeTextTween(timeToOffText, DialogW[currentDialog].TitleT, false, text);
	}

	/// <summary>
	/// Scales the speaker named by isGirl to 96% and restores the other one to normal size. The
	/// girl's Y goes to -113 when she speaks and to -102 when she listens. Passing a time of 0
	/// (from OnNewTurn) gives instant tweens.
	/// </summary>
	private void ChangeDollAndGirlSize(bool isGirl, float time)
	{
		RectTransform myGirlT = DialogW[currentDialog].GirlT.GetComponent<RectTransform>();
		RectTransform myDollT = DialogW[currentDialog].DollT.GetComponent<RectTransform>();
		// The resize runs only once per flag reset. OnNewTurn and ChangeDialogPartner clear
		// isDialogFirstInit before each call, so a second call without a reset leaves the sizes alone.
		if(isDialogFirstInit == false){
			Tween girlTween, dollTween, girlYTween;
			if(isGirl){
				girlTween = myGirlT.DOSizeDelta(CalculateNewSize(normalGirlSize), time);
				girlYTween = myGirlT.DOAnchorPosY(-113f, time);
				girlYTween.SetEase(Ease.InOutQuad);
				girlTween.SetEase(Ease.InOutQuad);

				dollTween = myDollT.DOSizeDelta(normalDollSize, time);
				dollTween.SetEase(Ease.InOutQuad);
			} else {
				dollTween = myDollT.DOSizeDelta(CalculateNewSize(normalDollSize), time);
				dollTween.SetEase(Ease.InOutQuad);

				girlTween = myGirlT.DOSizeDelta(normalGirlSize, time);
				girlTween.SetEase(Ease.InOutQuad);
				girlYTween = myGirlT.DOAnchorPosY(-102f, time);
				girlYTween.SetEase(Ease.InOutQuad);
			}
			isDialogFirstInit = true;
		}
	}

	private Vector2 CalculateNewSize(Vector2 normalSize)
	{
		// Dividing by 100 and multiplying by 96 gives 96%. For example, a normal size of 400 x 600
		// becomes 384 x 576.
		float newWidth = normalSize.x / DialogToTrafaretPosInBusters * 96f;
		float newHeight = normalSize.y / DialogToTrafaretPosInBusters * 96f;
		return new Vector2(newWidth, newHeight);
	}

	private void GetNormalSize()
	{
		// Reads the current sizeDelta values, so it has to run while the characters are still at
		// their unscaled size.
		RectTransform myGirlT = DialogW[currentDialog].GirlT.GetComponent<RectTransform>();
		RectTransform myDollT = DialogW[currentDialog].DollT.GetComponent<RectTransform>();
		normalGirlSize = new Vector2(myGirlT.sizeDelta.x, myGirlT.sizeDelta.y);
		normalDollSize = new Vector2(myDollT.sizeDelta.x, myDollT.sizeDelta.y);
	}
	#endregion

	private void ContinueActionProcess(List<TutorialJson> curTutorial)
	{
		// After the pre-increment in ContinueAction, currentNumberMs is the index to show now. For
		// three messages, press 1 shows index 1, press 2 shows index 2, the last one, and press 3
		// goes to the else branch.
		if(currentNumberMs < messageText.Length){

			if(currentNumberMs == messageText.Length - 1) {
				// On the last message, the frame lights up when the trafaret has no action.
				// Otherwise the trafaret's own light or animation takes over, chosen by
				// IsTrafaretOnField.
				if(!MainTutorial.Trafaret.IsTrafaretHasAction()) {
					AnimateFrame(DialogW[currentDialog].FrameLight);
						// here we animate light
				} else {
					/// The cases, when trafaret has actions, trafaret has lights and animations.
					/// 
					if(MainTutorial.Trafaret.IsTrafaretOnField == true){
						MainTutorial.Trafaret.ActivateLightAnimation();
					} else {
						MainTutorial.Trafaret.ShowTrafaretAnim();
					}
				}
				// The arrow only means that there is more to read, so the last message hides it
				// and stops all of its animations.
				DialogW[currentDialog].Arrow.gameObject.SetActive(false);
				OffArrowAnim(DialogW[currentDialog].ArrowLight);
				OffMainArrowAnim(DialogW[currentDialog].Arrow);
				OffArrowsMovementAnim(DialogW[currentDialog].MovementArrows);
				// With an action pending, control passes to the trafaret: the blocker lifts and
				// Continue is disabled until the action completes.
				if(MainTutorial.Trafaret.IsTrafaretHasAction()){
					MainTutorial.IsTextReadToEnd = true;
					MainTutorial.IsTutorialActive = false;
					MainTutorial.Trafaret.SetBlockerState(false);
					DialogW[currentDialog].ContinueB.interactable = false;
				}
			}
			ChangeDialogPartner();
			ChangeTextByAction();				
		} else {
			// Past the last message, the dialog closes only when there is no trafaret action. With
			// an action, the press does nothing.
			if(!MainTutorial.Trafaret.IsTrafaretHasAction()) {
				MainTutorial.Trafaret.SetBlockerState(false);
				OffDialog(curTutorial);
			}
		}
	}

	private void OnLoadTextProcess(List<TutorialJson> curTutorial)
	{
		// With a single message and a trafaret action, the player must perform the action instead
		// of pressing Continue. Every other case enables the button.
		if(MainTutorial.Trafaret.IsTrafaretHasAction() && messageText.Length == 1) {
			DialogW[currentDialog].ContinueB.interactable = false;
		} else {
			DialogW[currentDialog].ContinueB.interactable = true;
		}
	}


/// <summary>
/// Starts the continue c. This coroutines used for leave level statistics.
/// </summary>
/// <param name="time">Time.</param>
	private void StartContinueCoroutine(float time)
	{
		// Stopping the previous coroutine keeps only one pending re-enable. After time seconds,
		// ContinueB becomes interactable.
		if(onContinueBCoroutine != null)
			StopCoroutine(onContinueBCoroutine);
		onContinueBCoroutine = OnContinueBCoroutine(time);
		StartCoroutine(onContinueBCoroutine);
	}

	/// <summary>
	/// Need because we have 3 different dialogs
	/// for dialogs choicing.
	/// </summary>
	private void TakeCurrentDialog()
	{
		// Deactivates every window and then activates only the chosen one.
		for(int i=0; i<DialogW.Length; i++){
			DialogW[i].gameObject.SetActive(false);
		}
		DialogW[currentDialog].gameObject.SetActive(true);
		// Window 1 snaps its position and text into the girl-speaking layout with zero-length
		// tweens, since every entry opens with the girl. Types other than MEDALLION and
		// STAY_IN_BAG leave their positions as they were.
		if(currentDialog == 1){
			if(currentDToTrafType == DialogToTrafaretType.MEDALLION){
				WindowDialogToTrafaretTrans.DOAnchorPosX(DialogToTrafaretPosInMedalion, 0f);
				DialogW[currentDialog].TitleT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToMedalion, 0f);
				DialogW[currentDialog].MainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToMedalion, 0f);
				DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToMedalion, 0f);
			}
			if(currentDToTrafType == DialogToTrafaretType.STAY_IN_BAG){
				WindowDialogToTrafaretTrans.DOAnchorPosX(DialogToTrafaretPosInBusters, 0f);
				DialogW[currentDialog].TitleT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToBuster, 0f);
				DialogW[currentDialog].MainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToBuster, 0f);
				DialogW[currentDialog].FullMainT.GetComponent<RectTransform>().DOAnchorPosX(TextPosIfActiveGirlToTrafaretToBuster, 0f);
			}
			return;
		}
	}

	/// <summary>
	/// Comined method of initializing trafaret Then w eneed,
	/// including buttons and buster position setting
	/// </summary>
	private void WorkWithTrafaret(TextHelpJson curTutor)
	{
		// Called from OnNewTurn with curTutorJ, or from OffDialog with nextTutorJ during a
		// hand-off.
		MainTutorial.Trafaret.CurrentActionType = curTutor.TrafaretActionType;
		MainTutorial.Trafaret.CurrentType = curTutor.TypeTrafaret;
		ChoosePreSelectBoosters();
		ChoosePreSelectMedallion();
		if(curTutor.ShowTrafaret == true) {
			// Passes the base's timings and the entry's cell settings to the trafaret before
			// showing it, then hides the base behind it.
			MainTutorial.Trafaret.TimeToHide = timeToOffBase;
			MainTutorial.Trafaret.TimeToShow = timeToLoadBase;
			MainTutorial.Trafaret.IsTrafaretOnField = curTutor.IsTrafaretOnField;
			MainTutorial.Trafaret.CurrentCellTypes = curTutor.CellTypes;
			MainTutorial.Trafaret.UnvisibleCellTypes = curTutor.UnvisibleCellTypes;
			MainTutorial.Trafaret.ShowAnimInTrafaret = curTutor.ShowAnimInTrafaret;
			MainTutorial.Trafaret.ShowTrafaret();
			OffBase();
			if(MainTutorial.Trafaret.IsTrafaretHasAction()){
				// Subscribes only when the delegate is null, so repeated calls do not stack the
				// same handler. If any other handler is already registered, this subscription is
				// skipped.
				if(MainTutorial.OnTutorialActionComplete == null){
					MainTutorial.OnTutorialActionComplete += MainTutorial.Trafaret.OnTutorialActionComplete;
				}
				// A single message paired with an action leaves Continue disabled, because the
				// action ends the step.
				if(messageText.Length == 1){
					DialogW[currentDialog].ContinueB.interactable = false;
				}
			}	
		} else {
			// Without a trafaret, the cells are turned off instead.
			MainTutorial.Trafaret.DiactivateCells();
		}
	}

	private void SetSkipSprites()
	{
		// A new array is allocated each call and filled element by element, so MainTutorial holds
		// a separate array from the serialized one.
		MainTutorial.SkipSprites = new Sprite[butAnimSkipSprites.Length];
		for(int i=0; i<butAnimSkipSprites.Length; i++){
			MainTutorial.SkipSprites[i] = butAnimSkipSprites[i];
		}
	}

	private IEnumerator OnContinueBCoroutine(float time)
	{
		// Unity resumes the coroutine after the scaled-time delay and then enables Continue.
		yield return new WaitForSeconds(time);
		DialogW[currentDialog].ContinueB.interactable = true;
	}
}
