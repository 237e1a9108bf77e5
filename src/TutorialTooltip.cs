/*
 * Runs one tutorial tooltip step. OnNewTurn reads the head of MainTutorial.TutorialQueue, looks up
 * its message pages, then places and fills the window, sets up the Trafaret and fades the parts in
 * with DOTween tweens. When the text fade ends, OnLoadTextComplete sets isWindowLoad and enables
 * Continue. Each ContinueAction then moves currentNumberMs through the pages, and OffTooltip or
 * OutOffTooltip fades the window out. ContinueAction acts only while isWindowLoad is set and
 * isClickOffWindow is not, and a coroutine moves the avatar along a BG spline cursor.
 */
using System.Collections;
using BansheeGz.BGSpline.Components;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialTooltip : TutorialHelpText
{
    /// <summary>
    /// Holds the UI elements that this class fills with text and fades in and out.
    /// </summary>
    public TutorialTooltipWindow TooltipW;

    /// <summary>
    /// Nine anchors, indexed in the order of the ChangeTooltipPosition switch: LEFT_UP_CORNER is 0
    /// and RIGHT_DOWN_CORNER is 8.
    /// </summary>
    public RectTransform[] PointsPos;

    public RectTransform TutorialTooltipRect;

    /// <summary>
    /// LoadDoll and OffDoll activate this cursor or dollPath by avatarType, and
    /// ChangeRatioCoroutine drives its DistanceRatio.
    /// </summary>
    public BGCcCursor girlPath;

    public BGCcCursor dollPath;

    [SerializeField]
    private Sprite[] butAnimSkipSprites;

    private TutorialAvatarType avatarType;

    /// <summary>
    /// Handle to the running avatar coroutine, so that starting a new one stops the old one first.
    /// </summary>
    private IEnumerator changeRationCoroutine;

    /// <summary>
    /// Avatar position along its path, from 0 to 1. LoadDoll, OffDoll and ChangeRatioCoroutine all
    /// read and write it.
    /// </summary>
    private float durationRatio;

    /// <summary>
    /// Set when the second queued entry has a TypePosition other than NONE. OffTween then leaves
    /// the skip button, panel, arrow and avatar visible.
    /// </summary>
    private bool isNextPriorIsTutor;

    public void OnNewTurn(System.Collections.Generic.List<TutorialJson> curTutorial)
    {
        SetSkipSprites();
        isNextTutorHaveTrafaret = false;
        isNextPriorIsTutor = false;
        // Peek leaves the entry in the queue. ToArray below keeps dequeue order, so array[1] is
        // the entry that comes next.
        curTutorJ = MainTutorial.TutorialQueue.Peek();
        MainTutorial.CurrentPriorityID = curTutorJ.PriorityId;
        TextHelpJson[] array = MainTutorial.TutorialQueue.ToArray();
        if (array.Length > 1)
        {
            if (array[1].TypePosition != TypeTooltipPosition.NONE)
            {
                isNextPriorIsTutor = true;
            }
            if (array[1].ShowTrafaret)
            {
                // Kept so that OffTooltip can set up the next entry's Trafaret before that entry's
                // own OnNewTurn runs.
                nextTutorJ = array[1];
                isNextTutorHaveTrafaret = true;
            }
        }
        InitTime(curTutorial);
        for (int i = 0; i < curTutorial[MainTutorial.CurrentTutorialId].Filling.Count; i++)
        {
            bool keepFilling = false;
            // A message key that is not found falls back to the entry stored under key "0".
            if (MainTutorial.TutorialMessages.ContainsKey(curTutorJ.MessageText))
            {
                messageText = MainTutorial.TutorialMessages[curTutorJ.MessageText];
            }
            else
            {
                messageText = MainTutorial.TutorialMessages["0"];
            }
            base.gameObject.SetActive(true);
            Base.SetActive(true);
            MainTutorial.CurrentFillingId = i;
            // TypePosition NONE, or any value the switch does not list, leaves the window where it
            // was.
            ChangeTooltipPosition();
            // Continue stays disabled until the text fade-in ends and OnLoadTextProcess decides.
            TooltipW.ContinueB.interactable = false;
            avatarType = curTutorJ.AvatarType;
            SetAvatarImage();
            // IsNotDescription selects the title-plus-main layout; otherwise only the full text
            // block is used. LoadText and OffText tween only the blocks that are active.
            if (curTutorJ.IsNotDescription)
            {
                TooltipW.FullMainGO.SetActive(false);
                TooltipW.TitleGO.SetActive(true);
                TooltipW.MainGO.SetActive(true);
                TooltipW.TitleT.text = curTutorJ.TooltipDescText;
                if (messageText != null)
                {
                    TooltipW.MainT.text = messageText[0];
                }
                MainTutorial.SetAlignmentByType(TooltipW.MainT, curTutorJ.TextPosType);
            }
            else
            {
                TooltipW.FullMainGO.SetActive(true);
                TooltipW.TitleGO.SetActive(false);
                TooltipW.MainGO.SetActive(false);
                if (messageText != null)
                {
                    TooltipW.FullMainT.text = messageText[0];
                }
                MainTutorial.SetAlignmentByType(TooltipW.FullMainT, curTutorJ.TextPosType);
            }
            if (curTutorJ.HideArrow)
            {
                TooltipW.Arrow.gameObject.SetActive(false);
            }
            else
            {
                TooltipW.Arrow.gameObject.SetActive(true);
            }
            MainTutorial.Trafaret.CurrentActionType = curTutorJ.TrafaretActionType;
            MainTutorial.Trafaret.CurrentType = curTutorJ.TypeTrafaret;
            if (MainTutorial.CurrentTurn == 1 && curTutorJ.PriorityId == 1)
            {
                ChoosePreSelectBoosters();
                ChoosePreSelectMedallion();
            }
            // A single page gives no later step where ContinueActionProcess could start the frame
            // animation, so it starts here when the Trafaret needs no action.
            if (messageText != null && messageText.Length == 1 && !MainTutorial.Trafaret.IsTrafaretHasAction())
            {
                AnimateFrame(TooltipW.FrameLight);
            }
            if (messageText != null)
            {
                MainTutorial.Trafaret.MessageCount = messageText.Length;
            }
            // OffTooltip sets isNextTrafaretActivate after it has already shown this entry's
            // Trafaret, which keeps it from being shown twice.
            if (!isNextTrafaretActivate)
            {
                WorkWithTrafaret(curTutorJ);
            }
            MainTutorial.IsTutorialActive = true;
            MainTutorial.Trafaret.SetBlockerState(true);
            if (messageText != null)
            {
                // With one page on a FIELD Trafaret, the text counts as read at once and
                // IsTutorialActive is cleared.
                if (messageText.Length == 1 && MainTutorial.Trafaret.CurrentType == TrafaretType.FIELD)
                {
                    MainTutorial.IsTextReadToEnd = true;
                    MainTutorial.IsTutorialActive = false;
                }
                // With one page and a NONE or BUSTER Trafaret type, the blocker is also released.
                if (messageText.Length == 1 && (MainTutorial.Trafaret.CurrentType == TrafaretType.NONE || MainTutorial.Trafaret.CurrentType == TrafaretType.BUSTER_DOWN || MainTutorial.Trafaret.CurrentType == TrafaretType.BUSTER_MIDDLE || MainTutorial.Trafaret.CurrentType == TrafaretType.BUSTER_UP))
                {
                    MainTutorial.IsTextReadToEnd = true;
                    MainTutorial.Trafaret.SetBlockerState(false);
                }
            }
            LoadTween(curTutorial);
            if (!keepFilling)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Increments the page index before processing. For 3 pages, the clicks make it 1, then 2 (the
    /// last page, which starts the end animations), then 3. The value 3 equals Length, so the
    /// tooltip closes if the Trafaret has no pending action.
    /// </summary>
    public void ContinueAction()
    {
        if (isWindowLoad && !isClickOffWindow)
        {
            currentNumberMs++;
            if (messageText != null && messageText.Length == 1)
            {
                MainTutorial.IsTextReadToEnd = true;
                MainTutorial.IsTutorialActive = false;
            }
            // Selects which tutorial list is passed on; both paths share one process method.
            if (MainTutorial.IsTutorialFromFolder)
            {
                ContinueActionProcess(MainTutorial.TutorialsJsonFromFolder);
            }
            else
            {
                ContinueActionProcess(MainTutorial.TutorialsJsonFromRes);
            }
        }
    }

    /// <summary>
    /// Ends the current entry. It hides or keeps the Trafaret, records the finished id, fades the
    /// tooltip out, and may prepare the Trafaret of the next entry.
    /// </summary>
    public void OffTooltip(System.Collections.Generic.List<TutorialJson> curTutorial)
    {
        isNextTrafaretActivate = false;
        // The Trafaret is hidden only when it has no action left for the player to perform.
        if (!MainTutorial.Trafaret.IsTrafaretHasAction() && curTutorJ.ShowTrafaret)
        {
            MainTutorial.Trafaret.HideTrafaret();
        }
        // The base is shown again when this entry used a Trafaret and the next entry does not.
        if (curTutorJ.ShowTrafaret && !isNextTutorHaveTrafaret)
        {
            Base.SetActive(true);
            LoadBase();
        }
        OffFrameAnim(TooltipW.FrameLight);
        TooltipW.ContinueB.interactable = false;
        // Stops ContinueAction from acting on this tooltip any further.
        isClickOffWindow = true;
        currentNumberMs = 0;
        // CurrentID becomes the level id for in-game tutorials, or the tutorial id for map and
        // shop tutorials. It is set only when the matching completion handler is assigned.
        if (MainTutorial.CurrentTutorialType == TutorialType.TUTORIAL_IN_GAME && MainTutorial.OnLevelTutorialCompleted != null)
        {
            MainTutorial.CurrentID = curTutorial[MainTutorial.CurrentTutorialId].LevelId;
        }
        if (MainTutorial.CurrentTutorialType == TutorialType.TUTORIAL_IN_MAP || MainTutorial.CurrentTutorialType == TutorialType.TUTORIAL_IN_SHOP)
        {
            if (MainTutorial.OnOuterTutorialCompleted != null)
            {
                MainTutorial.CurrentID = curTutorial[MainTutorial.CurrentTutorialId].TutorialID;
            }
        }
        OffTween();
        // If the next entry also shows an animated Trafaret, its messages and Trafaret are set up
        // now. isNextTrafaretActivate then tells OnNewTurn to skip WorkWithTrafaret for it.
        if (curTutorJ.ShowTrafaret && isNextTutorHaveTrafaret && nextTutorJ.ShowAnimInTrafaret)
        {
            if (MainTutorial.TutorialMessages.ContainsKey(nextTutorJ.MessageText))
            {
                messageText = MainTutorial.TutorialMessages[nextTutorJ.MessageText];
            }
            else
            {
                messageText = MainTutorial.TutorialMessages["0"];
            }
            if (messageText != null)
            {
                MainTutorial.Trafaret.MessageCount = messageText.Length;
            }
            WorkWithTrafaret(nextTutorJ);
            isNextTrafaretActivate = true;
        }
    }

    /// <summary>
    /// Fades every part out without conditions, unlike OffTooltip, which keeps parts shared with a
    /// following tooltip.
    /// </summary>
    public void OutOffTooltip()
    {
        isNextTrafaretActivate = false;
        OffFrameAnim(TooltipW.FrameLight);
        TooltipW.ContinueB.interactable = false;
        isClickOffWindow = true;
        currentNumberMs = 0;
        OffPanel();
        OffSkipButton();
        OffArrow();
        OffDoll();
        OffBase();
        OffText();
    }

    private void ChangeTooltipPosition()
    {
        switch (curTutorJ.TypePosition)
        {
            case TypeTooltipPosition.LEFT_UP_CORNER:
                TutorialTooltipRect.position = PointsPos[0].position;
                break;
            case TypeTooltipPosition.MIDDLE_UP:
                TutorialTooltipRect.position = PointsPos[1].position;
                break;
            case TypeTooltipPosition.RIGHT_UP_CORNER:
                TutorialTooltipRect.position = PointsPos[2].position;
                break;
            case TypeTooltipPosition.LEFT_MIDDLE:
                TutorialTooltipRect.position = PointsPos[3].position;
                break;
            case TypeTooltipPosition.CENTER:
                TutorialTooltipRect.position = PointsPos[4].position;
                break;
            case TypeTooltipPosition.RIGHT_MIDDLE:
                TutorialTooltipRect.position = PointsPos[5].position;
                break;
            case TypeTooltipPosition.LEFT_DOWN_CORNER:
                TutorialTooltipRect.position = PointsPos[6].position;
                break;
            case TypeTooltipPosition.MIDDLE_DOWN:
                TutorialTooltipRect.position = PointsPos[7].position;
                break;
            case TypeTooltipPosition.RIGHT_DOWN_CORNER:
                TutorialTooltipRect.position = PointsPos[8].position;
                break;
        }
    }

    /// <summary>
    /// The panel, skip button and avatar fade in only when the previous priority was a tooltip, and
    /// that flag is then cleared. The arrow and the text fade in every time.
    /// </summary>
    private void LoadTween(System.Collections.Generic.List<TutorialJson> curTutorial)
    {
        if (MainTutorial.IsPrevioslyPriorIsTutor)
        {
            LoadPanel();
            LoadSkipButton();
            LoadDoll();
            MainTutorial.IsPrevioslyPriorIsTutor = false;
        }
        LoadArrow();
        if (MainTutorial.TutorialQueue.Count == 1 && !curTutorJ.ShowTrafaret)
        {
            LoadBase();
        }
        if (!curTutorJ.ShowTrafaret)
        {
            LoadBase();
        }
        LoadText();
    }

    /// <summary>
    /// Parts shared with a following tooltip stay visible. The text fades out in every case.
    /// </summary>
    private void OffTween()
    {
        if (!isNextPriorIsTutor)
        {
            OffSkipButton();
            OffPanel();
            OffArrow();
            OffDoll();
        }
        if (MainTutorial.TutorialQueue.Count <= 1)
        {
            OffBase();
        }
        if (MainTutorial.CurrentTutorialType != TutorialType.TUTORIAL_IN_GAME)
        {
            OffBase();
        }
        OffText();
    }

    private void LoadPanel()
    {
        for (int i = 0; i < TooltipW.TooltipWImgs.Length; i++)
        {
            // Each image fades from its current color to NormalColor over timeToLoadPanel.
            TooltipW.TooltipWImgs[i].DOColor(NormalColor, timeToLoadPanel).SetEase(Ease.Linear);
        }
    }

    private void LoadArrow()
    {
        // When the arrow is hidden by HideArrow, no tween is made, so OnArrowLoad does not run.
        if (TooltipW.Arrow.gameObject.activeSelf)
        {
            // Stored in a field so that OnArrowLoad can kill it.
            loadArrowTween = TooltipW.Arrow.DOColor(NormalColor, timeToLoadPanel);
            loadArrowTween.SetEase(Ease.Linear);
            loadArrowTween.OnComplete(OnArrowLoad);
        }
    }

    private void LoadText()
    {
        if (TooltipW.TitleGO.activeSelf)
        {
            TooltipW.TitleT.DOColor(NormalTextColor, timeToLoadText).SetEase(Ease.Linear);
        }
        if (TooltipW.MainGO.activeSelf)
        {
            Tween tween = TooltipW.MainT.DOColor(NormalTextColor, timeToLoadText);
            tween.SetEase(Ease.Linear);
            // OnNewTurn activates either MainGO or FullMainGO, so only one completion callback
            // fires per load.
            tween.OnComplete(OnLoadTextComplete);
        }
        if (TooltipW.FullMainGO.activeSelf)
        {
            Tween tween = TooltipW.FullMainT.DOColor(NormalTextColor, timeToLoadText);
            tween.SetEase(Ease.Linear);
            tween.OnComplete(OnLoadTextComplete);
        }
    }

    /// <summary>
    /// Shows the cursor that matches the avatar. Starting from ratio 0, it moves toward 1 over 5
    /// seconds.
    /// </summary>
    private void LoadDoll()
    {
        if (avatarType == TutorialAvatarType.GIRL)
        {
            dollPath.gameObject.SetActive(false);
            girlPath.gameObject.SetActive(true);
        }
        if (avatarType == TutorialAvatarType.DOLL)
        {
            dollPath.gameObject.SetActive(true);
            girlPath.gameObject.SetActive(false);
        }
        // Resetting to 0 makes the avatar start from the beginning of its path, wherever a stopped
        // coroutine left it.
        durationRatio = 0f;
        if (changeRationCoroutine != null)
        {
            StopCoroutine(changeRationCoroutine);
        }
        changeRationCoroutine = ChangeRatioCoroutine(5f, 1f);
        StartCoroutine(changeRationCoroutine);
    }

    private void LoadSkipButton()
    {
        TooltipW.SkipBImg.DOColor(NormalColor, timeToLoadPanel).SetEase(Ease.Linear);
        TooltipW.SkipBText.DOColor(NormalColor, timeToLoadPanel).SetEase(Ease.Linear);
    }

    private void OffSkipButton()
    {
        TooltipW.SkipBImg.DOColor(UnvisibleColor, timeToLoadPanel).SetEase(Ease.Linear);
        TooltipW.SkipBText.DOColor(UnvisibleColor, timeToLoadPanel).SetEase(Ease.Linear);
    }

    private void OffArrow()
    {
        if (TooltipW.Arrow.gameObject.activeSelf)
        {
            TooltipW.Arrow.DOColor(UnvisibleColor, timeToOffPanel).SetEase(Ease.Linear);
        }
    }

    private void OffPanel()
    {
        for (int i = 0; i < TooltipW.TooltipWImgs.Length; i++)
        {
            Tween tween = TooltipW.TooltipWImgs[i].DOColor(UnvisibleColor, timeToOffPanel);
            tween.SetEase(Ease.Linear);
            if (i == 0)
            {
                // Only the first image gets the completion callback, so OnOffPanelComplete runs
                // once per fade-out.
                tween.OnComplete(OnOffPanelComplete);
            }
        }
    }

    private void OffText()
    {
        if (TooltipW.TitleGO.activeSelf)
        {
            // DOKill stops any fade-in or text tween still running on this text, so two color
            // tweens do not fight.
            TooltipW.TitleT.DOKill();
            TooltipW.TitleT.DOColor(UnvisibleColor, timeToOffText).SetEase(Ease.Linear);
        }
        if (TooltipW.MainGO.activeSelf)
        {
            TooltipW.MainT.DOKill();
            Tween tween = TooltipW.MainT.DOColor(UnvisibleColor, timeToOffText);
            tween.SetEase(Ease.Linear);
            tween.OnComplete(OnOffTextComplete);
        }
        if (TooltipW.FullMainGO.activeSelf)
        {
            TooltipW.FullMainT.DOKill();
            Tween tween = TooltipW.FullMainT.DOColor(UnvisibleColor, timeToOffText);
            tween.SetEase(Ease.Linear);
            tween.OnComplete(OnOffTextComplete);
        }
    }

    /// <summary>
    /// Same as LoadDoll but in reverse: the ratio is forced to 1 and moved toward 0 over 5 seconds.
    /// </summary>
    private void OffDoll()
    {
        if (avatarType == TutorialAvatarType.GIRL)
        {
            dollPath.gameObject.SetActive(false);
            girlPath.gameObject.SetActive(true);
        }
        if (avatarType == TutorialAvatarType.DOLL)
        {
            dollPath.gameObject.SetActive(true);
            girlPath.gameObject.SetActive(false);
        }
        durationRatio = 1f;
        if (changeRationCoroutine != null)
        {
            StopCoroutine(changeRationCoroutine);
        }
        changeRationCoroutine = ChangeRatioCoroutine(5f, 0f);
        StartCoroutine(changeRationCoroutine);
    }

    private void OnArrowLoad()
    {
        // The light arrow is animated only when there is more than one page to read.
        loadArrowTween.Kill();
        if (messageText != null && messageText.Length > 1)
        {
            AnimateArrow(TooltipW.ArrowLight);
        }
        AnimateMainArrow(TooltipW.Arrow);
        AnimateArrowsMovementTooltip(TooltipW.MovementArrows);
    }

    private void OnLoadTextComplete()
    {
        if (MainTutorial.IsTutorialFromFolder)
        {
            OnLoadTextProcess(MainTutorial.TutorialsJsonFromFolder);
        }
        else
        {
            OnLoadTextProcess(MainTutorial.TutorialsJsonFromRes);
        }
        // Set after OnLoadTextProcess. This lets ContinueAction react.
        isWindowLoad = true;
    }

    /// <summary>
    /// messageText is indexed by currentNumberMs. ContinueActionProcess calls this only when that
    /// index is below Length.
    /// </summary>
    private void ChangeTextByAction(System.Collections.Generic.List<TutorialJson> curTutorial)
    {
        if (curTutorJ.IsNotDescription)
        {
            ChangeTextTween(timeToOffText, TooltipW.MainT, false, messageText[currentNumberMs]);
        }
        else
        {
            ChangeTextTween(timeToOffText, TooltipW.FullMainT, false, messageText[currentNumberMs]);
        }
    }

    private void ContinueActionProcess(System.Collections.Generic.List<TutorialJson> curTutorial)
    {
        // Pages remain: the next one is shown. Once past the last page, the tooltip closes, but
        // only when the Trafaret has no pending action.
        if (currentNumberMs < messageText.Length)
        {
            // On the last page, with no action the frame animates, with a Trafaret on the field
            // its lights animate, and otherwise the Trafaret animation plays. In every case the
            // arrow and its animations stop.
            if (currentNumberMs == messageText.Length - 1)
            {
                if (!MainTutorial.Trafaret.IsTrafaretHasAction())
                {
                    AnimateFrame(TooltipW.FrameLight);
                }
                else if (MainTutorial.Trafaret.IsTrafaretOnField)
                {
                    MainTutorial.Trafaret.ActivateLightAnimation();
                }
                else
                {
                    MainTutorial.Trafaret.ShowTrafaretAnim();
                }
                TooltipW.Arrow.gameObject.SetActive(false);
                OffArrowAnim(TooltipW.ArrowLight);
                OffMainArrowAnim(TooltipW.Arrow);
                OffArrowsMovementAnim(TooltipW.MovementArrows);
                // When an action is pending, Continue is disabled and the blocker is released, so
                // the player has to perform the action instead.
                if (MainTutorial.Trafaret.IsTrafaretHasAction())
                {
                    MainTutorial.IsTextReadToEnd = true;
                    MainTutorial.IsTutorialActive = false;
                    MainTutorial.Trafaret.SetBlockerState(false);
                    TooltipW.ContinueB.interactable = false;
                }
            }
            ChangeTextByAction(curTutorial);
        }
        else if (!MainTutorial.Trafaret.IsTrafaretHasAction())
        {
            MainTutorial.Trafaret.SetBlockerState(false);
            OffTooltip(curTutorial);
        }
    }

    private void OnLoadTextProcess(System.Collections.Generic.List<TutorialJson> curTutorial)
    {
        // A single page with a pending Trafaret action keeps Continue disabled, because the action
        // ends the step. Otherwise Continue is enabled.
        if (MainTutorial.Trafaret.IsTrafaretHasAction() && messageText.Length == 1)
        {
            TooltipW.ContinueB.interactable = false;
        }
        else
        {
            TooltipW.ContinueB.interactable = true;
        }
    }

    private void SetAvatarImage()
    {
        // AvatarsSprites is indexed by the enum's integer value.
        TooltipW.AvatarI.sprite = AvatarsSprites[(int)avatarType];
        // The image is set to native size and then halved: 200x300 becomes 100x150.
        TooltipW.AvatarI.SetNativeSize();
        Vector2 sizeDelta = default(Vector2);
        sizeDelta.x = TooltipW.AvatarI.rectTransform.sizeDelta.x / 2f;
        sizeDelta.y = TooltipW.AvatarI.rectTransform.sizeDelta.y / 2f;
        TooltipW.AvatarI.rectTransform.sizeDelta = sizeDelta;
    }

    /// <summary>
    /// Restarts the delayed enabling of Continue, stopping any earlier countdown.
    /// </summary>
    private void StartContinueCoroutine(float time)
    {
        if (onContinueBCoroutine != null)
        {
            StopCoroutine(onContinueBCoroutine);
        }
        onContinueBCoroutine = OnContinueBCoroutine(time);
        StartCoroutine(onContinueBCoroutine);
    }

    /// <summary>
    /// Copies the entry's Trafaret settings onto MainTutorial.Trafaret. It shows the Trafaret when
    /// the entry asks for one; otherwise it deactivates the cells.
    /// </summary>
    private void WorkWithTrafaret(TextHelpJson curTutor)
    {
        MainTutorial.Trafaret.CurrentActionType = curTutor.TrafaretActionType;
        MainTutorial.Trafaret.CurrentType = curTutor.TypeTrafaret;
        ChoosePreSelectBoosters();
        ChoosePreSelectMedallion();
        if (curTutor.ShowTrafaret)
        {
            MainTutorial.Trafaret.TimeToHide = timeToOffBase;
            MainTutorial.Trafaret.TimeToShow = timeToLoadBase;
            MainTutorial.Trafaret.IsTrafaretOnField = curTutor.IsTrafaretOnField;
            MainTutorial.Trafaret.CurrentCellTypes = curTutor.CellTypes;
            MainTutorial.Trafaret.UnvisibleCellTypes = curTutor.UnvisibleCellTypes;
            MainTutorial.Trafaret.ShowAnimInTrafaret = curTutor.ShowAnimInTrafaret;
            MainTutorial.Trafaret.ShowTrafaret();
            // Right after the Trafaret is shown, the base is faded out.
            OffBase();
            // The handler is attached only while OnTutorialActionComplete is null, so repeated
            // calls do not subscribe it twice.
            if (MainTutorial.Trafaret.IsTrafaretHasAction() && MainTutorial.OnTutorialActionComplete == null)
            {
                MainTutorial.OnTutorialActionComplete += new MysteryTutorial.OnTutorialActionCompleteHandler(MainTutorial.Trafaret.OnTutorialActionComplete);
            }
        }
        else
        {
            MainTutorial.Trafaret.DiactivateCells();
        }
    }

    private void SetSkipSprites()
    {
        // A new array is allocated each time and filled element by element from the serialized
        // sprites.
        MainTutorial.SkipSprites = new Sprite[butAnimSkipSprites.Length];
        for (int i = 0; i < butAnimSkipSprites.Length; i++)
        {
            MainTutorial.SkipSprites[i] = butAnimSkipSprites[i];
        }
    }

    private IEnumerator OnContinueBCoroutine(float time)
    {
        yield return new WaitForSeconds(time);
        TooltipW.ContinueB.interactable = true;
    }

    /// <summary>
    /// Each frame, the ratio moves toward targetRatio by the fraction t/time of the gap that
    /// remains. The steps grow as t grows: at t=2.5 with time 5, half of the remaining gap is
    /// covered that frame.
    /// </summary>
    private IEnumerator ChangeRatioCoroutine(float time, float targetRatio)
    {
        for (float t = 0f; t <= 1f * time; t += Time.deltaTime)
        {
            durationRatio = Mathf.Lerp(durationRatio, targetRatio, t / time);
            if (avatarType == TutorialAvatarType.GIRL)
            {
                girlPath.DistanceRatio = durationRatio;
            }
            if (avatarType == TutorialAvatarType.DOLL)
            {
                dollPath.DistanceRatio = durationRatio;
            }
            // Yielding 0 resumes the loop on the next frame, so t advances by Time.deltaTime per
            // frame.
            yield return 0;
        }
    }
}
