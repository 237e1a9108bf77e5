/*
 * Drives the level-selection panel: it slides the whole panel in and out, folds and unfolds blocks
 * of level buttons, and sets each button's number, look, click handler and stars from the map's
 * location data. All movement is done by DOTween tweens on RectTransforms. Unfolding does not
 * measure the block itself. It reuses the height and Y that ActivateLevelBInBlock last stored, so
 * a block needs at least one activated button before it can unfold to a real size. When a fold or
 * unfold finishes, the outer Resizer recalculates the content. Start looks up the map panel by tag
 * and switches every block and button off.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class LevelUI : MonoBehaviour
{
    [Header("Ссылки на объекты")]
    public RectTransform HideUnhideB;
    public RectTransform MainPanel;
    public ResizeContent Resizer;
    public RuntimeAnimatorController LevelNormalConroller;
    public RuntimeAnimatorController LevelNewController;
    public RuntimeAnimatorController LevelLockController;
    public BlockStruct[] Blocks;
    public BriffingWindow Briffing;    
    public Ease BehaviourUI;
    public Color NormalTextLevelColor;
    public Color OnTargetTextLevelColor;
    public Color LockTextLevelColor;
    private MysteryMapPanel mysteryMap;
    /// <summary>
    /// Unfolded height of each block and the anchored Y that centres it, both filled by
    /// ActivateLevelBInBlock. A block that was never measured unfolds to height 0 at Y 0.
    /// </summary>
    private float[] unhideBlockHeight = new float[4];
    private float[] unhideBlockY = new float[4];
    [Space(10)]
    [Header("Настройки")]
    public float PanelHideDuration = 1.5f;
    public float PanelUnhideDuration = 1f;
    public float BlockHideDuration = 1.3f;

    private bool isLevelPanelHide = true;
    /// <summary>
    /// One flag per block, so HideUnhideBlock will throw for a block index of 4 or more, even when
    /// Blocks is longer. The unfolded sizes are kept per block the same way.
    /// </summary>
    private bool[] isHideInProcess = new bool[4];
    private const int BLOCKS_BUTTON_COUNT = 16;
    /// <summary>
    /// Anchored X positions the panel slides to: -112 on the side shown with the "&gt;" text, and
    /// 110 on the side shown with "&lt;".
    /// </summary>
    private const float BUTTON_HIDE_OFFSET = -112f;
    private const float BUTTON_HIDE_OFFSET_NEGATIVE = 110f;
    /// <summary>
    /// The folded size pairs a height of 80 with a Y of -40, the same rule of Y equal to minus half
    /// the height that ActivateLevelBInBlock uses for unfolded blocks.
    /// </summary>
    private const float HIDE_BLOCK_HEIGHT = 80f;
    private const float HIDE_BLOCK_Y = -40f;
    private const string BUTTON_HIDE_TEXT = ">";
    private const string BUTTON_UNHIDE_TEXT = "<";

    private void Start()
    {
        // Requires an object tagged Map that carries a MysteryMapPanel. FindWithTag returns null
        // when no such object exists, and the chained GetComponent then throws.
        mysteryMap = GameObject.FindWithTag("Map").GetComponent<MysteryMapPanel>();
        OffAllBlocks();
    }

    public void HideUnhideLevelPanel()
    {
        // The flag flips first, so the branch below checks the new state. Repeated presses stop the
        // running tween and start a new one from wherever the panel currently is.
        isLevelPanelHide = !isLevelPanelHide;
        MainPanel.DOKill();
        if (!isLevelPanelHide)
        {
            // On the first press the flag goes from true to false. The panel then slides to X -112
            // over PanelHideDuration, and the button's first child text becomes ">".
            MainPanel.DOAnchorPosX(BUTTON_HIDE_OFFSET, PanelHideDuration).SetEase(BehaviourUI);
            HideUnhideB.transform.GetChild(0).GetComponent<Text>().text = BUTTON_HIDE_TEXT;
        }
        else
        {
            MainPanel.DOAnchorPosX(BUTTON_HIDE_OFFSET_NEGATIVE, PanelUnhideDuration).SetEase(BehaviourUI);
            HideUnhideB.transform.GetChild(0).GetComponent<Text>().text = BUTTON_UNHIDE_TEXT;
        }
    }

    public void HideLevelPanel()
    {
        // Sets the flag explicitly rather than toggling it, so the result does not depend on the
        // current state; a later toggle moves the panel to the other side.
        isLevelPanelHide = false;
        MainPanel.DOKill();
        MainPanel.DOAnchorPosX(BUTTON_HIDE_OFFSET, PanelHideDuration).SetEase(BehaviourUI);
        HideUnhideB.transform.GetChild(0).GetComponent<Text>().text = BUTTON_HIDE_TEXT;
    }

    public void UnhideLevelPanel()
    {
        isLevelPanelHide = true;
        MainPanel.DOKill();
        MainPanel.DOAnchorPosX(BUTTON_HIDE_OFFSET_NEGATIVE, PanelUnhideDuration).SetEase(BehaviourUI);
        HideUnhideB.transform.GetChild(0).GetComponent<Text>().text = BUTTON_UNHIDE_TEXT;
    }

    public void HideUnhideBlock(int blockNo)
    {
        RectTransform blockRect = Blocks[blockNo].MyGO.GetComponent<RectTransform>();
        //Если блок не скрыт, и не находится в процессе скрытия/вскрытия, то при нажатии кнопки скрытия его нужно скрыть
        if (!Blocks[blockNo].IsHide && !isHideInProcess[blockNo])
        {
            isHideInProcess[blockNo] = true;
            Blocks[blockNo].Block.BlockAnim.SetTrigger("IsUpActive");
            Blocks[blockNo].IsHide = true;
            // The size tween carries the completion callback. The position tween runs alongside it
            // with the same duration, so both finish together.
            blockRect.DOSizeDelta(new Vector2(blockRect.sizeDelta.x, HIDE_BLOCK_HEIGHT), BlockHideDuration).OnComplete(() => { OnBlockHide(blockNo); });
            blockRect.DOAnchorPosY(HIDE_BLOCK_Y, BlockHideDuration);
            OnBlockClick(blockNo);
        }

        // This check runs after the first branch in the same call. That branch has already set
        // isHideInProcess, so a block that was just folded is not unfolded again at once. Any
        // press made while either tween is running does nothing.
        if (Blocks[blockNo].IsHide && !isHideInProcess[blockNo])
        {
            isHideInProcess[blockNo] = true;
            Blocks[blockNo].Block.BlockAnim.SetTrigger("IsDownActive");
            Blocks[blockNo].IsHide = false;
            // This restores the size that ActivateLevelBInBlock last measured for this block.
            blockRect.DOSizeDelta(new Vector2(blockRect.sizeDelta.x, unhideBlockHeight[blockNo]), BlockHideDuration).OnComplete(() => { OnBlockUnhide(blockNo); });
            blockRect.DOAnchorPosY(unhideBlockY[blockNo], BlockHideDuration);
        }
    }

    //Действия при закрытии блока
    private void OnBlockHide(int blockNo)
    {
        // The flag is cleared only when the size tween completes, so every HideUnhideBlock call
        // for this block is ignored until then.
        isHideInProcess[blockNo] = false;
        Blocks[blockNo].Block.BlockAnim.SetBool("IsUp", false);
        Blocks[blockNo].Block.BlockAnim.SetBool("IsDown", true);
        Resizer.ResizeVertical();
    }

    //Действия при вскрытии блока
    private void OnBlockUnhide(int blockNo)
    {
        // The unfold path calls OnBlockClick when its tween ends, while the fold path calls it as
        // the tween starts.
        OnBlockClick(blockNo);
        isHideInProcess[blockNo] = false;
        Blocks[blockNo].Block.BlockAnim.SetBool("IsUp", true);
        Blocks[blockNo].Block.BlockAnim.SetBool("IsDown", false);
        Resizer.ResizeVertical();
    }

    //Действия при входе на уровень
    private void OnEnterLevel(int blockNo, int slotNo, int levelNo)
    {
        // The state is read when the button is clicked, not when the listener was added, so later
        // changes from SetLevelStatus or LoadLevelStatus apply to listeners already attached. LOCK
        // and COMPLETE slots ignore the click.
        switch (Blocks[blockNo].Levels[slotNo].LevelType)
        {
            case LevelStateType.OPEN:
                Blocks[blockNo].Levels[slotNo].LevelAnim.SetTrigger("IsBPress");
                Briffing.OnWindowOpen(levelNo);
                break;
            case LevelStateType.NEW:
                Blocks[blockNo].Levels[slotNo].LevelAnim.SetTrigger("IsBPress");
                Briffing.OnWindowOpen(levelNo);
                break;
            case LevelStateType.LOCK:
                break;
            case LevelStateType.COMPLETE:
                break;
        }
    }

    public void ActivateBlock(int blockNo)//Включает блок
    {
        Blocks[blockNo].MyGO.SetActive(true);

        // ActivateBlock hides the separator and ActivateLevelBInBlock shows it again, so the
        // separator appears only once a button has been activated.
        if (Blocks[blockNo].SeparatorGO.activeSelf)
            Blocks[blockNo].SeparatorGO.SetActive(false);
    }

    public void ActivateLevelBInBlock(int blockNo, int slotNo, int levelNo) //Включает кнопку уровня
    {
        //Включаем сепаратор
        if (!Blocks[blockNo].SeparatorGO.activeSelf)
            Blocks[blockNo].SeparatorGO.SetActive(true);

        // A block with an activated button is put into the unfolded animator state, with IsUp true
        // and IsDown false.
        if (!Blocks[blockNo].Block.BlockAnim.GetBool("IsUp"))
            Blocks[blockNo].Block.BlockAnim.SetBool("IsUp", true);

        if (Blocks[blockNo].Block.BlockAnim.GetBool("IsDown"))
            Blocks[blockNo].Block.BlockAnim.SetBool("IsDown", false);

        //Активируем кнопку
        Blocks[blockNo].Levels[slotNo].LevelB.onClick.RemoveAllListeners();
        Blocks[blockNo].Levels[slotNo].LevelB.gameObject.SetActive(true);
        Blocks[blockNo].Levels[slotNo].LevelId = levelNo;
        Blocks[blockNo].Levels[slotNo].LevelB.transform.GetChild(0).GetComponent<Text>().text = levelNo.ToString();
        // The listeners were cleared just above, so repeat calls for the same slot still leave
        // exactly one handler. The lambda captures this call's blockNo, slotNo and levelNo.
        Blocks[blockNo].Levels[slotNo].LevelB.onClick.AddListener(() => { OnEnterLevel(blockNo, slotNo, levelNo); });

        //Перерасчитываем размеры блока
        Blocks[blockNo].Resize.ResizeVertical();

        //Узнаем высоту блока
        unhideBlockHeight[blockNo] = GetBlockHeightY(blockNo);
        // The layout is resized first so the measurement includes the newly shown button. Example:
        // padding 10 top and 10 bottom, spacing 5, and two active children 30 and 40 high give
        // 10+10+30+5+40 = 95, stored with a Y of -47.5.
        unhideBlockY[blockNo] = - GetBlockHeightY(blockNo) / 2;
    }

    public void DiactivateAllBlocks() //Выключить все блоки
    {
        for (int i = 0; i < Blocks.Length; i++)
        {
            Blocks[i].MyGO.SetActive(false);

            // Animators that are still active and enabled are set to the folded state, with IsDown
            // true and IsUp false.
            if (Blocks[i].Block.BlockAnim.isActiveAndEnabled)
            {
                Blocks[i].Block.BlockAnim.SetBool("IsDown", true);
                Blocks[i].Block.BlockAnim.SetBool("IsUp", false);
            }
        }
    }

    public void DiactivateAllLevels() //Выключить все кнопки уровней
    {
        for (int i = 0; i < Blocks.Length; i++)
        {
            // Every block's Levels array is indexed up to BLOCKS_BUTTON_COUNT, 16, so each one
            // needs at least that many entries.
            for (int k = 0; k < BLOCKS_BUTTON_COUNT; k++)
            {
                Blocks[i].Levels[k].LevelB.gameObject.SetActive(false);
            }
        }
    }

    private void OffAllBlocks() //Выключить все блоки
    {
        // Buttons go off first, then blocks, and only then is the outer content resized, so the
        // resize sees everything hidden.
        DiactivateAllLevels();
        DiactivateAllBlocks();
        Resizer.ResizeVertical();
    }
    

    public void SetLevelId(int blockNo, int slotNo, int levelId) //Устанавливает ID уровню
    {
        Blocks[blockNo].Levels[slotNo].LevelId = levelId;
    }

    public void SetNeedStarsToBlock(int AvatarStars, int NeedToBlockStars, int blockNo)
    {
        // Shown as owned over required, for example 7/12.
        Blocks[blockNo].Block.NeedStarsT.text = AvatarStars.ToString() + "/" + NeedToBlockStars.ToString();
    }

    public void SetDescImageToBlock(Sprite DescImage, int blockNo)
    {
        Blocks[blockNo].Block.DescImgBlock.sprite = DescImage;
    }

    public void SetLevelStatus(int levelId, int starsCount, LevelStateType newStatus, MapLocationInfo[] mapLocations) //Устанавливает статус уровню
    {
        // Only the location whose 1-based number equals the map's CurrentLocationId can match. For
        // it, every block j and each level k of that location are scanned, and where level k has
        // levelId, slot k of each block is restyled and the stored state and type are rewritten. A
        // starsCount of 2 becomes ProgressState.TWO_STARS and lights Stars[0] and Stars[1].
        bool IsStarsSet = false;
        for (int i = 0; i < mapLocations.Length; i++)
        {
            int locationNumb = i + 1;
            // The map is fetched here as well, so a call made before Start still has it.
            if (mysteryMap == null)
                mysteryMap = GameObject.FindWithTag("Map").GetComponent<MysteryMapPanel>();
            if (mapLocations[i] != null)
            {
                for (int j = 0; j < Blocks.Length; j++)
                {
                    for (int k = 0; k < mapLocations[i].LocationLevels.Count; k++)
                    {
                        if (mapLocations[i].LocationLevels[k].LevelId == levelId && mysteryMap.CurrentLocationId == locationNumb)
                        {
                            Blocks[j].Levels[k].LevelId = mapLocations[i].LocationLevels[k].LevelId;
                            mapLocations[i].LocationLevels[k].LevelState = (MapLevelInfo.ProgressState)starsCount;
                            mapLocations[i].LocationLevels[k].StateType = newStatus;

                            int blockNumb = j;

                            switch (newStatus) //настраиваем внешний вид на кнопке уровня
                            {
                                case LevelStateType.OPEN:
                                    Blocks[j].Levels[k].LevelAnim.runtimeAnimatorController = LevelNormalConroller;
                                    Blocks[j].Levels[k].LevelB.transform.GetChild(0).GetComponent<Text>().color = NormalTextLevelColor;
                                    Blocks[j].Levels[k].LevelB.onClick.RemoveAllListeners();
                                    // The break after the switch ends the k loop as soon as a
                                    // match is handled, so k still holds the matched slot when
                                    // this captured lambda later runs.
                                    Blocks[j].Levels[k].LevelB.onClick.AddListener(() => { OnEnterLevel(blockNumb, k, levelId); }); //Вешает клик на кнопку уровня
                                    break;
                                case LevelStateType.NEW:
                                    Blocks[j].Levels[k].LevelAnim.runtimeAnimatorController = LevelNewController;
                                    Blocks[j].Levels[k].LevelB.transform.GetChild(0).GetComponent<Text>().color = OnTargetTextLevelColor;
                                    Blocks[j].Levels[k].LevelB.onClick.RemoveAllListeners();
                                    Blocks[j].Levels[k].LevelB.onClick.AddListener(() => { OnEnterLevel(blockNumb, k, levelId); }); //Вешает клик на кнопку уровня
                                    break;
                                case LevelStateType.LOCK:
                                    Blocks[j].Levels[k].LevelAnim.runtimeAnimatorController = LevelLockController;
                                    Blocks[j].Levels[k].LevelB.transform.GetChild(0).GetComponent<Text>().color = LockTextLevelColor;
                                    Blocks[j].Levels[k].LevelB.onClick.RemoveAllListeners();
                                    break;
                                case LevelStateType.COMPLETE:
                                    // COMPLETE reuses the lock animator controller with the normal
                                    // text colour and, like LOCK, leaves the button with no click
                                    // handler.
                                    Blocks[j].Levels[k].LevelAnim.runtimeAnimatorController = LevelLockController;
                                    Blocks[j].Levels[k].LevelB.transform.GetChild(0).GetComponent<Text>().color = NormalTextLevelColor;
                                    Blocks[j].Levels[k].LevelB.onClick.RemoveAllListeners();
                                    break;
                            }

                            Blocks[j].Levels[k].LevelType = newStatus;

                            if (!IsStarsSet)
                            {
                                // Three stars are cleared and then the first starsCount are lit,
                                // so Stars must have at least three entries and at least
                                // starsCount.
                                for (int l = 0; l < 3; l++) //Выключаем все звезды
                                {
                                    Blocks[j].Levels[k].Stars[l].SetActive(false);
                                }

                                for (int l = 0; l < starsCount; l++) //Включаем все звезды
                                {
                                    Blocks[j].Levels[k].Stars[l].SetActive(true);
                                }
                            }
                            break;
                        }
                    }
                }
                // Set once the current location has been scanned, so its blocks get their stars.
                IsStarsSet |= mysteryMap.CurrentLocationId == locationNumb;
            }
        }
    }

    public void LoadLevelStatus(int currentLocation, MapLocationInfo[] mapLocations)
    {
        // currentLocation is 1-based, so location 1 reads mapLocations[0]. Unlike SetLevelStatus,
        // this only restyles slots and stars and leaves click listeners as they are.
        if (mapLocations[currentLocation-1] != null)
        {
            for (int j = 0; j < Blocks.Length; j++)
            {
                for (int k = 0; k < mapLocations[currentLocation - 1].LocationLevels.Count; k++)
                {
                    // Slot k of every block takes level k of the location, so all blocks receive
                    // the same slot-to-level mapping.
                    Blocks[j].Levels[k].LevelId = mapLocations[currentLocation - 1].LocationLevels[k].LevelId;
                    switch (mapLocations[currentLocation - 1].LocationLevels[k].StateType) //настраиваем внешний вид на кнопке уровня
                    {
                        case LevelStateType.OPEN:
                            Blocks[j].Levels[k].LevelAnim.runtimeAnimatorController = LevelNormalConroller;
                            Blocks[j].Levels[k].LevelB.transform.GetChild(0).GetComponent<Text>().color = NormalTextLevelColor;
                            break;
                        case LevelStateType.NEW:
                            Blocks[j].Levels[k].LevelAnim.runtimeAnimatorController = LevelNewController;
                            Blocks[j].Levels[k].LevelB.transform.GetChild(0).GetComponent<Text>().color = OnTargetTextLevelColor;
                            break;
                        case LevelStateType.LOCK:
                            Blocks[j].Levels[k].LevelAnim.runtimeAnimatorController = LevelLockController;
                            Blocks[j].Levels[k].LevelB.transform.GetChild(0).GetComponent<Text>().color = LockTextLevelColor;
                            break;
                        case LevelStateType.COMPLETE:
                            Blocks[j].Levels[k].LevelAnim.runtimeAnimatorController = LevelLockController;
                            Blocks[j].Levels[k].LevelB.transform.GetChild(0).GetComponent<Text>().color = NormalTextLevelColor;
                            break;
                    }

                    Blocks[j].Levels[k].LevelType = mapLocations[currentLocation - 1].LocationLevels[k].StateType;
                    
                    for (int l = 0; l < 3; l++) //Выключаем все звезды
                    {
                        Blocks[j].Levels[k].Stars[l].SetActive(false);
                    }

                    // The ProgressState value is the star count: THREE_STARS is 3 and lights
                    // Stars[0] through Stars[2].
                    for (int l = 0; l < (int)mapLocations[currentLocation - 1].LocationLevels[k].LevelState; l++) //Включаем все звезды
                    {
                        Blocks[j].Levels[k].Stars[l].SetActive(true);
                    }  
                }
            }
        }
    }

    /// <summary>
    /// The padding once and the spacing between the active children, as the layout group lays them
    /// out. The result is the value the block tween aims for.
    /// </summary>
    private float GetBlockHeightY(int blockNo)
    {
        // Uses only the layout group's padding and spacing and the rect heights of active
        // children, never the block's own current size, so a fold in progress does not affect the
        // result.
        VerticalLayoutGroup layoutGroup = Blocks[blockNo].MyGO.GetComponent<VerticalLayoutGroup>();
        float height = layoutGroup.padding.top + layoutGroup.padding.bottom;
        bool isFirstShown = true;
        for(int i = 0; i < Blocks[blockNo].MyGO.transform.childCount; i++)
        {
            if (Blocks[blockNo].MyGO.transform.GetChild(i).gameObject.activeSelf)
            {
                // Spacing is added before every active child except the first, so n shown children
                // get n-1 gaps. Inactive children add nothing.
                if (!isFirstShown)
                    height += layoutGroup.spacing;
                isFirstShown = false;
                height += Blocks[blockNo].MyGO.transform.GetChild(i).GetComponent<RectTransform>().rect.height;
            }
        }
        return height;
    }

    private void OnBlockClick(int blockN)
    {
        
    }
}
