/*
 * Runs one match level on screen, from building the board to the win or lose popup and the return
 * to the map. Start wires the popup, settings, tutorial and booster-button callbacks once.
 * SetLevelParams and SetLevelData must supply the level before the screen is shown, because OnShow
 * builds the board, fits the camera and parses the config strings from them. RefreshBoosterSlots
 * copies the inventory's item and booster slots into the player profile, the medallion and the
 * booster buttons. It also fills mBoosterActiveItemTypes, which OnBoosterClick and
 * GetBoosterItemTypeBySlotId read. Leaving, restarting and closing popups all pass through
 * OnExitLevelClick or OnReloadLevelClick, whose board-state guards can block the switch back to
 * the map.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;
using Gui;
using Utils;
using ToolBox;
using MysteryGeneral;

namespace MysteryMatch
{
    // сущность игрового уровня
    public class BoardScreen : BasicGameScreen
    {
        /// <summary>
        /// Built in OnShow and cleared in OnHide; its CurState and PlayerInputEnabled gate exits,
        /// reloads and booster clicks.
        /// </summary>
        public LevelBoard Board;
        public CameraController CamController;

        /// <summary>
        /// Target screen when the level is left or reloaded, and the source of the map structure
        /// and level-progress records used after a win.
        /// </summary>
        public MapScreen GameMapScreen;

        // конфигурационные данные уровня
        protected LevelSettings mSettings;

        // табло и статистика
        public Text TurnsInfoText;
        /// <summary>
        /// Debug readout filled by RefreshAvailableMovesInfo; OnShow hides it unless
        /// ShowDebugControls is on.
        /// </summary>
        public Text AvailableMovesInfoText;
        public Text ScoreInfoText;
        /// <summary>
        /// Receives dust totals from OnDustValueChanged, only while this screen is active.
        /// </summary>
        public Gui.CounterValueChanger ScoreChanger;
        public Text WinConditionsText;
        /// <summary>
        /// This prompt and the next are shown only in their matching mode by SetScreenMode.
        /// </summary>
        public Text ChooseBombColorText;
        public Text ChooseBoosterTargetText;

        // данные уровня от игрока
        protected MysteryGeneral.LevelData mLevelData;

        // режим экрана и кнопка перезагрузки уровня
        protected BoardScreenMode mScreenMode;
        /// <summary>
        /// Shown by OnShow only for levels launched from the level editor.
        /// </summary>
        public Button ReloadLevelButton;

        // визуализатор доп.отладки
        public FloatingTextManager FloatTextManager;

        // инвентарь на уровне
        public InventoryPanel InventoryWrapper;

        // графическоге обозначение имени уровня
        public Text LevelNameText;

        // id текущего уровня
        public int CurrentLevelId;

        // помечает, что текущий уровень был запущен из редактора уровней
        public bool LaunchedFromEditor;

        // помечает, что текущий уровень - туманного пути
        public bool MistyWayLevel;

        // режим хинтов
        [Header("Hint Mode")]
        public GameObject HintModePanel;
        public Text HintTileInfoText;

        // мониторинг очков
        [Header("Score Counters")]
        public ScoreCounter ScoreCounterMain01;
        public ScoreCounter ScoreCounterMain02;
        /// <summary>
        /// Together with ScoreCounterMain01, these counters feed the popups and the star count; a
        /// second counter's figures reach the popup only when its WinType is not
        /// WIN_CONDITION_NONE.
        /// </summary>
        public ScoreCounter ScoreCounterSecond01;
        public ScoreCounter ScoreCounterSecond02;

        // кнопки бустеров
        [Header("Booster Button Slots")]
        public BoosterButton[] BoosterButtons;
        /// <summary>
        /// Shown or hidden in OnShow from the level data's boostersAvailable flag.
        /// </summary>
        public GameObject BoostersPanel;
        /// <summary>
        /// Shown or hidden in OnShow from the level data's inventoryAvailable flag.
        /// </summary>
        public GameObject InventoryObjButton;

        // всплывающие сообщения win/lose
        [Header("Win Lose Popups")]
        public MysteryWinWindow WinPopup;
        /// <summary>
        /// Both popups get the same three handlers in Start; their visibility is read and set
        /// through WinPopupVisible and LosePopupVisible.
        /// </summary>
        public MysteryLoseWindow LosePopup;

        // контроль запуска и состояния обучения на уровне
        [Header("Tutorial")]
        public MysteryTutorial TutorialPanel;

        // панелька настроек
        [Header("Settings Popup")]
        public SettingsInGame InGameSettingsPopup;

        // типы игровых предметов на бустерных слотах
        // Three entries, one per booster button; each stays NONE until RefreshBoosterSlots
        // finds a stack of at least one in that slot. Allocated here, not in Start: the game
        // controller's Start calls RefreshBoosterSlots, and it may run before this Start.
        protected ItemType[] mBoosterActiveItemTypes = new ItemType[] {ItemType.NONE,
                                                                     ItemType.NONE,
                                                                     ItemType.NONE};

        // id выбранного бустера на уровне
        [HideInInspector]
        public int SelectedBoosterId;

        // буфер для строки подсказки по цветам
        protected static StringBuilder mHintStrBuilder = new StringBuilder(1024);

        /// <summary>
        /// Toggled by ActivateHintMode and reset to false in OnShow together with HintModePanel.
        /// </summary>
        protected bool mHintPanelVisible;

        /// <summary>
        /// Write-only switch for the reload button, which is ignored when no button is assigned.
        /// </summary>
        [HideInInspector] public bool ShowReloadButton
        {
            set
            {
                if (ReloadLevelButton != null)
                {
                    ReloadLevelButton.gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// The loop runs to MAX_ACTIVE_SLOTS, so BoosterButtons needs at least that many entries.
        /// Each button gets its own index as BoosterId, so OnBoosterClick receives a slot index.
        /// The board stays hidden until OnShow builds it.
        /// </summary>
        void Start()
        {
            // Win and lose popups share handlers; OnNextLevelClick tells a win apart by checking
            // which popup was visible.
            WinPopup.OnExitClick = OnCloseFinalPopupClick;
            WinPopup.OnLevelRestart = OnRestartLevelClick;
            WinPopup.OnNextLevelClick = OnNextLevelClick;

            LosePopup.OnExitClick = OnCloseFinalPopupClick;
            LosePopup.OnLevelRestart = OnRestartLevelClick;
            LosePopup.OnNextLevelClick = OnNextLevelClick;

            InGameSettingsPopup.OnLevelExit = OnExitLevelClick;
            InGameSettingsPopup.OnLevelRestart = OnRestartLevelClick;
            InGameSettingsPopup.OnChangeMusicStateClick = OnSettingsPopupMusicChanged;
            InGameSettingsPopup.OnChangeSFXStateClick = OnSettingsPopupSFXChanged;

            TutorialPanel.OnPreSelectBooster = OnTutorialPreSelectBooster;
            TutorialPanel.OnPreSelectMedallion = OnPreSelectMedallion;

            for (int i = 0; i < PlayerProfile.MAX_ACTIVE_SLOTS; i++)
            {
                BoosterButtons[i].BoosterId = i;
                BoosterButtons[i].OnClick = OnBoosterClick;
            }

            Board.gameObject.SetActive(false);
        }

        /// <summary>
        /// OnShow returns at once while mSettings is null, so this must be called before the screen
        /// is shown.
        /// </summary>
        public void SetLevelParams(LevelSettings settings)
        {
            mSettings = settings;
        }
        /// <summary>
        /// OnShow reads this object's booster, inventory, name and cheat fields and then drops the
        /// reference, so each show needs a fresh call.
        /// </summary>
        public void SetLevelData(MysteryGeneral.LevelData levelData)
        {
            mLevelData = levelData;
        }

        protected override void OnShow()
        {
            if (mSettings == null)
            {
                return;
            }

            // создание доски/сетки игрового уровня
            Board.gameObject.SetActive(true);
            ChooseBombColorText.gameObject.SetActive(false);
            // Resets the green colour that OnAfterWinLevel applies to the conditions text.
            WinConditionsText.color = Color.white;

            // The board gets the game config before CreateBoard builds it from the settings and
            // level data.
            Board.GameConfigData = mGameController.GameConfigData;
            Board.CreateBoard(mSettings, mLevelData);

            BoostersPanel.SetActive(mLevelData.boostersAvailable);
            InventoryObjButton.SetActive(mLevelData.inventoryAvailable);

            // camScale is 0.5 at 16:9 or wider, 1 just below that, and 2 below 16:10. For example,
            // an aspect of 1.7778 gives 0.5, 1.7 gives 1, and 4:3 (1.333) is under 1.59, so it
            // gives 2. The 0.01 margins keep an exact 16:9 or 16:10 screen from landing in the
            // narrower band.
            const float StandardControlAspect = 16f / 9f;
            const float WideControlAspect = 8f / 5f;
            // масштаб камеры в зависимости от соотношения сторон относительно 16/9
            float camScale = (Camera.main.aspect < (StandardControlAspect - 0.01) ? 1f : 0.5f);

            // соотношение сторон уже 16/10
            if (Camera.main.aspect < (WideControlAspect - 0.01))
			{
                camScale = 2f;
            }

            // выравнивание центра камеры
            CamController.SetupCameraForBoard(mSettings.BoardWidth, mSettings.BoardHeight, camScale);

            if (mLevelData != null)
            {
                // Leading zeros are trimmed from the name, so "007" shows as "Уровень 7", and
                // misty-way levels get a suffix.
                LevelNameText.text = "Уровень " + mLevelData.levelName.TrimStart(new char[]{'0'}) + (MistyWayLevel ? " [туманный путь]" : string.Empty);
                // Cheat refill values are parsed here, while the level data is still held, because
                // the next line drops it.
                ParseAndSetRefillCheatValues(mLevelData.refillCheatValues);
                mLevelData = null;
            }

            // установить время обрушения колонок
            ParseAndSetCollapseValues(mGameController.GameConfigData.collapseTimeValues);

            // индикатор редактора уровней
            ReloadLevelButton.gameObject.SetActive(LaunchedFromEditor);
            // индикатор хинтов
            HintModePanel.SetActive(false);
            // Hint mode and both popups are reset so state left from a previous level does not
            // carry over.
            mHintPanelVisible = false;
            // сброс попапов
            WinPopupVisible = false;
            LosePopupVisible = false;

            AudioManager.Instance().SetMusicTrack(MusicTrack.MUSIC_BOARD);

            // без отладочных элементов скрывает малозначимые для геймплея элементы
            // упрощает вид игрового поля
            if (!GameController.GameConfigData.ShowDebugControls)
            {
                // These checks let layouts without these text objects skip hiding them.
                if (AvailableMovesInfoText != null)
                {
                    AvailableMovesInfoText.gameObject.SetActive(false);
                }

                if (LevelNameText != null)
                {
                    LevelNameText.gameObject.SetActive(false);
                }
            }
            
            // ui настроек в игре
            InGameSettingsPopup.ChangeLevelDesc(CurrentLevelId);
            InGameSettingsPopup.ChangeBlockDesc(0);

            // графическое состояние внутриигровых кнопочек рубильнички
            if (InGameSettingsPopup.MusicMixerActive != AudioManager.Instance().MusicEnabled) {
                // Each toggle is flipped silently only when it disagrees with AudioManager, so the
                // popup's switches match the real mixer state.
                InGameSettingsPopup.ChangeMusicToggleSilent();
            }

            if (InGameSettingsPopup.SFXMixerActive != AudioManager.Instance().SfxEnabled) {
                InGameSettingsPopup.ChangeSoundToggleSilent();
            }

            // Analytics are optional; the event is skipped when no instance exists.
            if (MysteryAnalytics.Instance != null) {
                MysteryAnalytics.Instance.DTDStartLevelEvent(CurrentLevelId);
            }
        }

        /// <summary>
        /// Splits on ';' and parses each piece with a fallback argument of 0. For example,
        /// "0.2;x;0.5" gives three values with the middle one from the fallback. An empty string
        /// still yields one entry, and a trailing ';' adds one. valuesStr must not be null, since
        /// Split is called on it directly.
        /// </summary>
        protected void ParseAndSetCollapseValues(string valuesStr)
        {
            List<float> collapseValues = new List<float>();
            string[] splitValues = valuesStr.Split(new char[]{ ';' });

            foreach (string s in splitValues)
            {
                collapseValues.Add(CommonUtils.ParseFloatSafe(s, 0));
            }

            Board.SetColumnCollapseValues(collapseValues);
        }

        /// <summary>
        /// Same splitting rules as ParseAndSetCollapseValues, but the pieces are parsed as ints,
        /// and the list goes to the board's refill cheat values.
        /// </summary>
        protected void ParseAndSetRefillCheatValues(string valuesStr)
        {
            List<int> cheatValues = new List<int>();
            string[] splittedValues = valuesStr.Split(new char[]{ ';' });

            foreach (string s in splittedValues)
            {
                cheatValues.Add(CommonUtils.ParseIntSafe(s, 0));
            }

            Board.SetRefillCheatValues(cheatValues);
        }

        /// <summary>
        /// Clears the board before deactivating it, and closes any running tutorial so nothing is
        /// left open on the map.
        /// </summary>
        protected override void OnHide()
        {
            // сбросить доску
            Board.ClearBoard();
            Board.gameObject.SetActive(false);
            TutorialPanel.CancelAndClose();
        }

        /// <summary>
        /// Popup handlers also end here, so leaving the level always needs player input to be
        /// enabled and the board to be in its default or closed state.
        /// </summary>
        public void OnExitLevelClick()
        {
            // ввод игрока на доске заблокирован
            if (!Board.PlayerInputEnabled)
                return;
            // доска не в обычном и не в закрытом состоянии
            if ((Board.CurState != BoardState.BoardController_Default) && 
                (Board.CurState != BoardState.Closed))
                return;

            SwitchTo(GameMapScreen);
        }

        public void UpdateTurnsInfo(int turnsLeft)
        {
            // Concatenating with an empty string turns the int into its decimal text, e.g. 12
            // becomes "12".
            TurnsInfoText.text = string.Empty + turnsLeft;
        }

        /// <summary>
        /// Score is added to the profile as dust, and AddDust's result is returned; ScoreInfoText
        /// is not touched here.
        /// </summary>
        public int UpdateScoreInfo(int scoreValue)
        {
            return GameController.CurrentProfile.AddDust(scoreValue);
        }

        public void UpdateWinConditionsInfo(string txt)
        {
            WinConditionsText.text = txt;
        }

        // перезагрузка текущего уровня
        public void OnReloadLevelClick()
        {
            // ввод игрока на доске заблокирован
            if (!Board.PlayerInputEnabled)
                return;
            // доска не в обычном и не в закрытом состоянии
            if ((Board.CurState != BoardState.BoardController_Default) && 
                (Board.CurState != BoardState.Closed))
                return;

            // Input is disabled first so no move starts during the switch. The switch is
            // immediate, and then the map screen is asked to reload the editor level.
            Board.DisablePlayerInput();
            SwitchToImmediate(GameMapScreen);
            
            GameMapScreen.TryToReloadEditorLevel();
        }

        // установить данные для показа в попапах - победа/фейл
        protected void SetWinFailPopupValues(WinLoseWindow popup)
        {
            // The zero defaults make the popup show 0 of 0 for any second condition whose WinType
            // is NONE.
            int sumsFilled01 = 0;
            int sumsNeeded01 = 0;

            int sumsFilled02 = 0;
            int sumsNeeded02 = 0;

            if (ScoreCounterSecond01.WinDesc.WinType != WinConditionType.WIN_CONDITION_NONE)
            {
                sumsFilled01 = ScoreCounterSecond01.WinDesc.CurrentCount;
                sumsNeeded01 = ScoreCounterSecond01.WinDesc.ConditionCount;
            }

            if (ScoreCounterSecond02.WinDesc.WinType != WinConditionType.WIN_CONDITION_NONE)
            {
                sumsFilled02 = ScoreCounterSecond02.WinDesc.CurrentCount;
                sumsNeeded02 = ScoreCounterSecond02.WinDesc.ConditionCount;
            }

            // Arguments follow the order second counter 1, main counter 1, second counter 2, the
            // same order SetTasksCondition gets below.
            popup.SetTaskCurrentAndNeedCount(
                sumsFilled01,
                sumsNeeded01,
                ScoreCounterMain01.WinDesc.CurrentCount,
                ScoreCounterMain01.WinDesc.ConditionCount,
                sumsFilled02,
                sumsNeeded02);

            popup.SetTasksCondition(
                ScoreCounterSecond01.WinDesc.WinType,
                ScoreCounterMain01.WinDesc.WinType,
                ScoreCounterSecond02.WinDesc.WinType
            );
        }

        // получить количество завершенных целей
        protected int GetCurrentStarsCount()
        {
            // Gives 0 to 3, one point for each completed counter among main 1, second 1 and second
            // 2.
            int starsCount = 0;

            if (ScoreCounterMain01.IsCompleted)
            {
                starsCount++;
            }

            if (ScoreCounterSecond01.IsCompleted)
            {
                starsCount++;
            }

            if (ScoreCounterSecond02.IsCompleted)
            {
                starsCount++;
            }

            return starsCount;
        }

        /// <summary>
        /// The popup is shown and filled even for editor launches; the early return only skips the
        /// progress records, the crystal and the profile save.
        /// </summary>
        public void OnAfterWinLevel()
        {
            WinConditionsText.color = Color.green;

            // вывести попап
            WinPopupVisible = true; 
            // сбор данных для вывода на попапо 
            SetWinFailPopupValues(WinPopup);

            // если запуск был из редактора уровней то не выдавать награду за уровень
            if (LaunchedFromEditor)
            {
                return;
            }
            
            int starsCount = GetCurrentStarsCount();

            // регистрация прогресса текущего уровня
            if (!MistyWayLevel)
            {
                // Ordinary levels record progress in the map controller, and misty-way levels in
                // the mist map, with the same level id and star count.
                GameMapScreen.MapControllerRef.UpdateLevelProgress(CurrentLevelId, starsCount);
            }
            else
            {
                GameMapScreen.MistMapRef.SetLevelProgress(CurrentLevelId, starsCount);
            }

            // выдача кристаллов
            if (starsCount == 3)
            {
                // A crystal is granted only when all three counters are completed.
                GameController.CurrentProfile.AddCrystals(1);
            }

            // The profile is saved after both the progress update and the possible crystal, so one
            // save covers both.
            GameController.SavePlayerProfile();

            TutorialPanel.OnChangeLastCompleteLevel(CurrentLevelId);

        }

        // показать попап о провале выполнения условий уровня
        public void OnAfterFailLevel()
        {
            // The lose popup records no progress or reward; it only shows the counter figures.
            LosePopupVisible = true;
            SetWinFailPopupValues(LosePopup);
        }

        /// <summary>
        /// Defaults to a one-second message at position 0,0 on the general channel.
        /// </summary>
        public void AddFloatText(
            string msgTxt,
            FloatMessageType msgType,
            float moveTime = 1f,
            float x = 0,
            float y = 0,
            FloatChannelType channelType = FloatChannelType.CHANNEL_GENERAL
        )
        {
            FloatTextManager.AddTextMessage(
                channelType,
                msgTxt,
                msgType,
                moveTime,
                x: x,
                y: y
            );
        }

        /// <summary>
        /// Adds one entry per colour in reverse list order. Each entry is wrapped in a rich-text
        /// colour tag whose value comes from BoardStats.mFontColors, indexed by the enum's int
        /// value. The label is the first two letters of the enum name, so a colour named Green with
        /// Count 4 adds "&lt;color=…&gt;Gr : 4&lt;/color&gt; ". Each enum name therefore needs at
        /// least two characters.
        /// </summary>
        public void RefreshAvailableMovesInfo(string infoTxt, List<ColorCountInfo> colors, int bonusCount, int matchBonusCount)
        {
            AvailableMovesInfoText.text = "ход [" + infoTxt + "] бон [" + bonusCount + "] вбон [" + matchBonusCount + "]";
            if (colors != null)
            {
                // The static builder is shared and reused, so it is cleared first to keep earlier
                // output from piling up.
                mHintStrBuilder.Clear();
                mHintStrBuilder.Append(" ");
                for (int i = colors.Count - 1; i >= 0; i--)
                {
                    mHintStrBuilder.Append("<color=");
                    mHintStrBuilder.Append(BoardStats.mFontColors[(int) colors[i].PieceColor]);
                    mHintStrBuilder.Append(">");
                    mHintStrBuilder.Append(colors[i].PieceColor.ToString().Substring(0, 2));
                    mHintStrBuilder.Append(" : ");
                    mHintStrBuilder.Append(colors[i].Count);
                    mHintStrBuilder.Append("</color>");
                    mHintStrBuilder.Append(" ");
                }

                AvailableMovesInfoText.text += mHintStrBuilder.ToString();
            }
        }

        // текущий режим работы игрового уровня
        public BoardScreenMode ScreenMode
        {
            get
            {
                return mScreenMode;
            }
        }

        // сменить режим
        public void SetScreenMode(BoardScreenMode mode)
        {
            // Outside target-selection mode, SelectedBoosterId falls back to 0, which is also the
            // first slot's id.
            mScreenMode = mode;

            ChooseBombColorText.gameObject.SetActive((mScreenMode == BoardScreenMode.BOARD_SCREEN_CHOOSE_COLOR));
            ChooseBoosterTargetText.gameObject.SetActive((mScreenMode == BoardScreenMode.CHOOSE_BOOSTER_TARGET));
            if (mode != BoardScreenMode.CHOOSE_BOOSTER_TARGET)
            {
                SelectedBoosterId = 0;
            }
        }

        public void OnMedallionClick()
        {
            // Clicks are ignored while any board popup is open. After that the medallion's punch
            // animation plays even when a later check refuses activation.
            if (Board.IsAnyPopupVisible()) {
                return;
            }

            Board.Medallion.PunchMedallion(1f);

            if (TutorialPanel.IsMedallionBlocked())
            {
                AddFloatText(
                    GameGeneral.Managers.LocaleManager.Instance.Resolve("$MedallionBlocked"),
                    FloatMessageType.FLOAT_MESSAGE_WARNING
                );
                return;
            }

            if (Board.IsMedEffectRunning())
            {
                AddFloatText(
                    GameGeneral.Managers.LocaleManager.Instance.Resolve("$MedEffectStillRunning"),
                    FloatMessageType.FLOAT_MESSAGE_WARNING
                );
                return;
            }
            
            // активировать медальон
            if (Board.PlayerInputEnabled &&
                Board.Medallion.Visible)
            {
                // Activation also requires player input and a visible medallion; otherwise the
                // click only animates.
                Board.Medallion.ActivateNow();
                AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
            }
        }

        // при клике определенного бустера заранее, до клика по доске нужно проверить состояние игрока на обучении
        public void OnBoosterClick(int boosterId)
        {
            // Clicks count only in the default board state with input enabled and the booster not
            // blocked by the tutorial.
            if (Board.CurState != BoardState.BoardController_Default)
                return;

            if (!Board.PlayerInputEnabled)
                return;

            if (TutorialPanel.IsBoosterBlocked(boosterId))
            {
                MyLog.AddLog("Blocked booster click by tutorial: " + boosterId);
                return;
            }

            AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);

            // сбросить выделение кнопок бустеров
            for (int i = 0; i < PlayerProfile.MAX_ACTIVE_SLOTS; i++)
            {
                // Hidden buttons, which have empty or out-of-range slots, are skipped.
                if (!BoosterButtons[i].gameObject.activeSelf)
                {
                    continue;
                }

                BoosterButtons[i].Selected = false;
            }
            
            // Set before the switch. In target mode, though, SetScreenMode resets it to 0. So a
            // click on any booster while targeting cancels the selection and leaves every button
            // unselected, rather than moving to the clicked booster.
            SelectedBoosterId = boosterId;
            switch (ScreenMode)
            {
                // повторный клик отменяет выбор цели бустера
                case BoardScreenMode.CHOOSE_BOOSTER_TARGET:
                    SetScreenMode(BoardScreenMode.BOARD_SCREEN_SWITCH);
                    break;
                // обычный режим - перейти к выбору цели бустера
                case BoardScreenMode.BOARD_SCREEN_SWITCH:
                    SetScreenMode(BoardScreenMode.CHOOSE_BOOSTER_TARGET);
                    BoosterButtons[SelectedBoosterId].Selected = true;
                    // The tutorial is told which item type was picked only from the normal switch
                    // mode, not when coming from colour choice.
                    Utils.TutorialHelper.TriggerSelectBoosters(TutorialPanel, mBoosterActiveItemTypes[SelectedBoosterId]);
                    break;
                // режим выбора цвета - перейти к выбору цели бустера
                case BoardScreenMode.BOARD_SCREEN_CHOOSE_COLOR:
                    SetScreenMode(BoardScreenMode.CHOOSE_BOOSTER_TARGET);
                    BoosterButtons[SelectedBoosterId].Selected = true;
                    break;
            }
        }

        public bool HintModeActive
        {
            get
            {
                return mHintPanelVisible;
            }
        }

        public void ActivateHintMode()
        {
            // Each call flips hint mode. Turning it off passes null to the board's hover handler
            // so no tile hint stays shown.
            mHintPanelVisible = !mHintPanelVisible;

            HintModePanel.SetActive(mHintPanelVisible);
            if (!mHintPanelVisible)
            {
                Board.OnTileHintMouseOver(null);
            }
        }

        // новый вариант реализации с инвентарем
        public void RefreshBoosterSlots()
        {
            // Runs in two passes. With the ITEMS tab selected, the profile's item list is rebuilt
            // from active slot 0 and every save slot, and slot 0 also sets the medallion's power
            // type. With the BOOSTERS tab selected, each active slot is written to the profile and
            // to its button, and the profile's save slots are rebuilt. The same Inventory calls
            // serve both passes after the tab switch, and one save at the end stores everything.
            MyLog.AddLog("=== Inventory slots updating...");
            
            InventoryWrapper.SwitchTab(MysteryInventory.ShopTabType.ITEMS);
            
            // Cleared first so repeated refreshes rebuild the list instead of adding to it.
            mGameController.CurrentProfile.ClearItemsTabSlots();
            {
                ItemType itemTypeActive = InventoryWrapper.Inventory.GetItemTypeAtActiveSlot(0);
                int currentTotalOfActive = InventoryWrapper.Inventory.GetStackCountAtActiveSlot(0);

                MyLog.AddLog(string.Concat("ITEMS ACTIVE SLOT: ", itemTypeActive, ":", currentTotalOfActive));

                // The medallion takes slot 0's type whatever its stack count.
                Board.Medallion.SetCurrentPowerItemType(itemTypeActive);
                mGameController.CurrentProfile.AddItemsTabItem(itemTypeActive, currentTotalOfActive);

                int saveSlotsCount = InventoryWrapper.Inventory.GetSaveSlotCount();
                for (int i = 0; i < saveSlotsCount; i++)
                {
                    InventorySlot savedValue = InventoryWrapper.Inventory.GetItemAtSaveSlot(i);
                    MyLog.AddLog(string.Concat("ITEMS SAVE SLOT: #", i, " -- ", savedValue.Type, ":", savedValue.Count));
                    mGameController.CurrentProfile.AddItemsTabItem(savedValue.Type, savedValue.Count);
                }
            }


            InventoryWrapper.SwitchTab(MysteryInventory.ShopTabType.BOOSTERS);
            for (int i = 0; i < PlayerProfile.MAX_ACTIVE_SLOTS; i++)
            {
                // Each button is switched on first and then hidden again below if its slot cannot
                // be shown.
                BoosterButtons[i].gameObject.SetActive(true);

                ItemType itemTypeActive = InventoryWrapper.Inventory.GetItemTypeAtActiveSlot(i);
                int itemValue = (int) itemTypeActive;
                int currentTotalOfActive = InventoryWrapper.Inventory.GetStackCountAtActiveSlot(i);

                MyLog.AddLog("BOOSTERS ACTIVE SLOT " + i + " -- " + itemTypeActive + ":" + currentTotalOfActive);

                // The profile stores the raw enum value and count even for empty slots;
                // OnBoosterUsed later reads the type back from here.
                mGameController.CurrentProfile.SetActiveSlot(i, itemValue, currentTotalOfActive);

                // бустер активен если его кол-во больше 0
                mBoosterActiveItemTypes[i] = currentTotalOfActive > 0 ? 
                    itemTypeActive : 
                    ItemType.NONE;

                // отключить визуал бустерной панели
                if (itemTypeActive == ItemType.NONE ||
                    itemValue > 6 ||
                     currentTotalOfActive < 1)
				{
                    // For example, type value 3 with count 0 becomes NONE and is hidden. Value 7
                    // with count 2 stays in mBoosterActiveItemTypes but its button is hidden.
                    // Value 4 with count 2 shows as booster type 4 with amount 2.
                    BoosterButtons[i].gameObject.SetActive(false);
                    continue;
                }

                // установить доступные значения для отображения
                if (itemValue >= 0 && itemValue < 7)
                {
                    BoosterButtons[i].SetBoosterType(itemValue);
                    BoosterButtons[i].Amount = currentTotalOfActive;
                }
            }

            // save slots
            int boosterSaveSlotsCount = InventoryWrapper.Inventory.GetSaveSlotCount();
            // Cleared, then rebuilt from every booster save slot.
            mGameController.CurrentProfile.ClearSaveSlots();
            for (int i = 0; i < boosterSaveSlotsCount; i++)
            {
                InventorySlot savedValue = InventoryWrapper.Inventory.GetItemAtSaveSlot(i);
                mGameController.CurrentProfile.AddSaveSlotItem(savedValue.Type, savedValue.Count);
                MyLog.AddLog("BOOSTERS SAVE SLOT " + i + " -- " + savedValue.Type + ":" + savedValue.Count);
            }
            
            MyLog.AddLog("=== Inventory slots updating... finished");

            mGameController.SavePlayerProfile();
        }

        /// <summary>
        /// slotId must lie within 0..2, the range of mBoosterActiveItemTypes; a slot with an empty
        /// stack returns NONE.
        /// </summary>
        public ItemType GetBoosterItemTypeBySlotId(int slotId)
        {
            return mBoosterActiveItemTypes[slotId];
        }

        /// <summary>
        /// The click sound plays even when the tutorial blocks the bag, and the tutorial is
        /// notified only when the panel opens.
        /// </summary>
        public void OnInventoryButtonClick()
        {
            AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);

            if (TutorialPanel.IsBagBlocked())
            {
                AddFloatText(
                    GameGeneral.Managers.LocaleManager.Instance.Resolve("$InventoryPanelBlocked"),
                    FloatMessageType.FLOAT_MESSAGE_WARNING
                );
                return;
            }

            InventoryWrapper.Visible = !InventoryWrapper.Visible;

            if (InventoryWrapper.Visible)
            {
                CommonUtils.TriggerTutAction(TutorialPanel, TutorialActionType.OPEN_INVENTORY);
            }
        }

        public void OnBoosterUsed(int activeSlotId)
        {

            // The boosters tab is selected before the checks, so it stays selected even on an
            // early return.
            InventoryWrapper.SwitchTab(MysteryInventory.ShopTabType.BOOSTERS);

            if (activeSlotId < 0 || activeSlotId >= PlayerProfile.MAX_ACTIVE_SLOTS)
            {
                return;
            }

            if (mGameController.CurrentProfile == null)
            {
                return;
            }

            // The slot's item type is read from the profile values written by RefreshBoosterSlots.
            // One item of that type is removed, and the slots are refreshed before the tutorial
            // hears about it.
            int itemValueType = mGameController.CurrentProfile.ProfileData.activeSlotsItems[activeSlotId];

            // списать один использованный бустер
            InventoryWrapper.Inventory.ReduceItemByItem((ItemType)itemValueType, 1);

            RefreshBoosterSlots();
            
            Utils.TutorialHelper.TriggerApplyBoosters(TutorialPanel, (ItemType)itemValueType);
        }

        /// <summary>
        /// Both properties map directly to the popups' active state, so hiding a popup is what
        /// later reads as not visible.
        /// </summary>
        public bool WinPopupVisible { 
            get => WinPopup.gameObject.activeSelf; 
            set => WinPopup.gameObject.SetActive(value); 
        }
        public bool LosePopupVisible { 
            get => LosePopup.gameObject.activeSelf; 
            set => LosePopup.gameObject.SetActive(value); 
        }

        // нажать кнопку продолжения игры на попапи
        protected void OnNextLevelClick()
        {
            // Captured before both popups are hidden, since hiding resets the value this method
            // branches on.
            bool winPopupWasVisible = WinPopupVisible;
            
            WinPopupVisible = false;
            LosePopupVisible = false;

            MapLevelInfo info = GameMapScreen.GetMapStructure().GetMapLevelInfo(CurrentLevelId);
            if (winPopupWasVisible && info != null && GameMapScreen.GetMapStructure().IsLastLocationLevel(CurrentLevelId))
            {
                string movieClipName = GameMapScreen.GetMapStructure().GetClipNameByLocId(info.LocationId);
                // The flag id is the level id shifted by TUTORIAL_ID_VIDEOCLIP_OFFSET. Once it is
                // set and saved, the location's clip is not queued again for this level.
                int movieTutorialId = GameScreensController.TUTORIAL_ID_VIDEOCLIP_OFFSET + CurrentLevelId;
                if (movieClipName != null && !mGameController.CurrentProfile.IsTutorialCompleted(movieTutorialId))
                {
                    GameController.GetVideoLauncher().AddClipToQueue(movieClipName);
                    TutorialPanel.OnChangeLastPlayedMovie(movieClipName);
                    mGameController.SetTutorialCompletionFlag(movieTutorialId);
                    mGameController.SavePlayerProfile();
                }
            }

            // Only a won last level of a location makes the map advance to the next location and
            // tells the tutorial which block was completed.
            if (winPopupWasVisible && GameMapScreen.GetMapStructure().IsLastLocationLevel(CurrentLevelId))
            {
                GameMapScreen.MoveToNextLocationOnShow = true;
                if (info != null)
                {
                    TutorialPanel.OnChangeLastCompleteBlock(info.LocationId);
                }
            }
            // Leaving still passes through OnExitLevelClick's guards, so it may not happen while
            // the board is busy.
            OnExitLevelClick();
        }

        // нажать Повторить на попапе
        protected void OnRestartLevelClick()
        {
            // закрыть попапы
            WinPopupVisible = false;
            LosePopupVisible = false;
            // Restart goes through OnReloadLevelClick, which switches to the map and asks it to
            // reload the editor level.
            OnReloadLevelClick();
        }

        // нажать крестик на попапе
        protected void OnCloseFinalPopupClick()
        {
            WinPopupVisible = false;
            LosePopupVisible = false;

            // With debug controls on, closing a popup keeps the player on the board.
            if (!mGameController.GameConfigData.ShowDebugControls)
            {
                OnExitLevelClick();
            }
        }

        // нажать кнопку Настроек на доске
        public void OnSettingsButtonClick()
        {
            AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);

            if (TutorialPanel.IsSettingsBlocked())
            {
                AddFloatText(
                    GameGeneral.Managers.LocaleManager.Instance.Resolve("$SettingsPanelBlocked"),
                    FloatMessageType.FLOAT_MESSAGE_WARNING
                );
                return;
            }

            // Each click flips the settings popup between shown and hidden.
            InGameSettingsPopup.gameObject.SetActive(!InGameSettingsPopup.gameObject.activeSelf);
        }

        protected void OnSettingsPopupSFXChanged()
        {
            AudioManager.Instance().SetSFXMixerState(InGameSettingsPopup.SFXMixerActive);

            if (MysteryAnalytics.Instance != null) {
                // The second argument is 0 for the sound-effects switch; the music handler below
                // sends 1.
                MysteryAnalytics.Instance.DTDSoundSwitchEvent(
                    InGameSettingsPopup.SFXMixerActive ? 1 : 0,
                    0
                );
            }
        }

        protected void OnSettingsPopupMusicChanged()
        {
            AudioManager.Instance().SetMusicMixerState(InGameSettingsPopup.MusicMixerActive);

            if (MysteryAnalytics.Instance != null) {
                MysteryAnalytics.Instance.DTDSoundSwitchEvent(
                    InGameSettingsPopup.MusicMixerActive ? 1 : 0,
                    1
                );
            }
        }

        // контроль выбора бустера их панельки-обучателя
        public void OnTutorialPreSelectBooster(ItemType boosterType, int boosterSlotNo)
        {
            // Slot numbers below zero or above three are ignored, as is the NONE type.
            if (boosterSlotNo < 0 || boosterSlotNo > 3)
            {
                return;
            }

            // пустой тип бустера не обрабатывается
            if (boosterType == ItemType.NONE)
            {
                return;
            }

            InventoryWrapper.SwitchTab(MysteryInventory.ShopTabType.BOOSTERS);
            
            // посмотреть все значения которые на бустерных слотах в активных полях
            ItemType itemTypeInActiveSlot = InventoryWrapper.Inventory.GetItemTypeAtActiveSlot(boosterSlotNo);
            int currentTotalOfActive = InventoryWrapper.Inventory.GetStackCountAtActiveSlot(boosterSlotNo);
            // A stocked slot that already holds boosterType is left alone; a stack of any other
            // type is removed in full.
            if (currentTotalOfActive > 0)
            {
                // в активный слот (boosterSlotNo) уже назначен бустер boosterType, то ничего 
                // делать не нужно, иначе убрать из слота другой бустер
                if (itemTypeInActiveSlot == boosterType)
                {
                    return;
                }
                else if (itemTypeInActiveSlot != ItemType.NONE)
                {
                    InventoryWrapper.Inventory.ReduceItemByItem(itemTypeInActiveSlot, currentTotalOfActive);
                }
            }

            // посмотреть возможные значения в остальных не активных полях
            int alreadyBoosterTypeCount = InventoryWrapper.CountItemsOfType(boosterType);
            // For example, with 2 of boosterType elsewhere in the inventory, those 2 are removed
            // and restored into the slot. With none, a single one is placed there.
            if (alreadyBoosterTypeCount > 0)
            {
                InventoryWrapper.Inventory.ReduceItemByItem(boosterType, alreadyBoosterTypeCount);
            }

            // добавить бустер в нужный активный слот в любом случае
            int amount = alreadyBoosterTypeCount > 0 ? alreadyBoosterTypeCount : 1;
            InventoryWrapper.Inventory.RestoreItemToActiveSlot(
                MysteryInventory.ShopTabType.BOOSTERS,
                boosterSlotNo,
                boosterType,
                amount
            );

            // The refresh copies the new slot contents into the profile and the buttons, then
            // saves.
            RefreshBoosterSlots();
        }

        // принудительно выставить цвет и заряд медальона по обучению
        public void OnPreSelectMedallion(GamePiece.MatchValueType color, int charges)
        {
            // Only a visible medallion gets the tutorial's forced colour and charge.
            if (!Board.Medallion.Visible)
            {
                return;
            }

            Board.Medallion.ForceUpdateColor(color, 0);
            Board.Medallion.ForceUpdateChargeValue(charges);
        }

        /// <summary>
        /// The event keeps arriving after the player leaves this screen, so the counter updates
        /// only while the screen is active.
        /// </summary>
        public void OnDustValueChanged(int value)
        {
            // даже когда игрок пераешел к другой страницу - событие продолжает приходить
            if (!IsActive())
            {
                return;
            }

            ScoreChanger.SetNewValue(value);
        }

        public void AddOptionalVisualLogMsg(string s)
        {
            // Debug messages appear only when VisualDebugLogEnalbed is set in the game config.
            if (!GameController.GameConfigData.VisualDebugLogEnalbed)
            {
                return;
            }

            AddFloatText(
                s,
                FloatMessageType.FLOAT_MESSAGE_WARNING
            );
        }

        /// <summary>
        /// Reads the flag from the board, so the answer reflects the level it was built from.
        /// </summary>
        public bool IsInventoryAvailableOnLevel()
        {
            return Board.InventoryAvailable;
        }
    }
}
