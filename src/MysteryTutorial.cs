/*
 * Loads JSON tutorial scripts and message texts when the component wakes. It then picks the script
 * that fits the current level, map progress or shop visit, and passes its tooltips and dialogs to
 * the UI in priority order through a queue. Files from the Tutorial folder and from Resources are
 * parsed into two lists, and the folder list is always searched first. CurrentTutorialId together
 * with IsTutorialFromFolder says which list the chosen index belongs to. Callers report progress
 * before OnStartMap or OnOpenShop, and call OnStartLevel before OnNewTurn. Each start resets the
 * priority cursor, queues consecutive priorities for the turn, and SaveTutorialEnd raises the
 * completion delegates.
 */
using LitJson;
using MysteryMatch;
using System.Collections.Generic;
using ToolBox;
using UnityEngine;
using UnityEngine.UI;
using MatchValueType = MysteryMatch.GamePiece.MatchValueType;

/// <summary>
/// Класс доступа и логики для работы с обучением
/// </summary>
public partial class MysteryTutorial : MonoBehaviour
{
    #region Members

    /// <summary>
    /// Relative path given both to the source-folder loader and to the Resources loader, so this
    /// one name selects two separate sets of tutorial files that end up in two lists.
    /// </summary>
    private const string TUTORIAL_FOLDER = "/Tutorial";
    /// <summary>
    /// Names a single JSON file rather than a folder; LoadTutorialMessages reads it through
    /// LoadTextFromExistentSource to fill TutorialMessages.
    /// </summary>
    private const string TUTORIAL_MESS_FOLDER = "/SpreadSheetJson/TutorialMessageTexts.json";

    /// <summary>
    /// Tooltip and Dialog receive the queued entries through their OnNewTurn; Trafaret answers the
    /// tile, booster and medallion blocking queries and is hidden by both close methods.
    /// </summary>
    public TutorialTooltip Tooltip;
    public TutorialDialog Dialog;
    public TutorialTrafaret Trafaret;
    /// <summary>
    /// Shows the duplicate-ID warnings raised by Verification, which runs during Awake, so it has
    /// to be assigned in the scene before loading starts.
    /// </summary>
    public ErrorMessageBox ErrorMsgBox;
    [HideInInspector]
    public List<TutorialJson> TutorialsJsonFromRes = new List<TutorialJson>();
    [HideInInspector]
    public List<TutorialJson> TutorialsJsonFromFolder = new List<TutorialJson>();
    [HideInInspector]
    public Dictionary<string, string[]> TutorialMessages = new Dictionary<string, string[]>();
    [HideInInspector]
    public Sprite[] SkipSprites;
    [HideInInspector]
    public TutorialType CurrentTutorialType;
    [HideInInspector]
    public int CurrentQueueId = 0;
    [HideInInspector]
    public bool IsTutorialActive = false;
    [HideInInspector]
    public bool IsActive = false;
    [HideInInspector]
    public bool IsTutorialFromFolder = false;

    [HideInInspector]
    public int CurrentFillingId;
    /// <summary>
    /// Turn whose filling is being shown; OnStartTutorial sets it and both close methods reset it
    /// to 0.
    /// </summary>
    [HideInInspector]
    public int CurrentTurn = 0;
    /// <summary>
    /// Compared in SaveTutorialEnd with the highest PriorityId of the last scripted turn to decide
    /// that the tutorial has reached its final entry.
    /// </summary>
    [HideInInspector]
    public int CurrentPriorityID;
    /// <summary>
    /// Value handed to OnLevelTutorialCompleted or OnOuterTutorialCompleted when SaveTutorialEnd
    /// decides the tutorial is finished.
    /// </summary>
    [HideInInspector]
    public int CurrentID;

    [HideInInspector]
    public Queue<TextHelpJson> TutorialQueue = new Queue<TextHelpJson>();
    /// <summary>
    /// -1 means no tutorial fits the current context; OnStartMap, OnOpenShop, OnNewTurn and
    /// OnStartTutorial test for it before a list is indexed.
    /// </summary>
    [HideInInspector]
    public int CurrentTutorialId = -1;
    /// <summary>
    /// Gate for the single hand-off to Tooltip or Dialog in RunTutorialInQueue. It is cleared on
    /// hand-off and set again by CancelAndClose and CloseTutorial, so until then further runs only
    /// enqueue and ContinueQueue drives the display.
    /// </summary>
    [HideInInspector]
    public bool IsQueueNotNull = true;

    /// <summary>
    /// Set by both close methods; OnNewTurn ignores turns while it is true, and OnStartLevel clears
    /// it so a tutorial closed on one level does not silence the next.
    /// </summary>
    [HideInInspector]
    public bool IsTutorialClosed = false;
    [HideInInspector]
    public bool IsTextReadToEnd = false;
    [HideInInspector]
    public bool IsPrevioslyPriorIsTutor = false;
    [HideInInspector]
    public bool IsPrevioslyPriorIsDialog = false;

    /// <summary>
    /// Master switch read by every public entry point. If it is false when Awake runs nothing is
    /// loaded and the skip handler is not hooked, so switching it on later leaves both tutorial
    /// lists empty.
    /// </summary>
    [HideInInspector]
    public bool IsTutorialOn = true;

    /// <summary>
    /// Progress values reported by OnChangeLastCompleteLevel, OnChangeLastCompleteBlock and
    /// OnChangeLastPlayedMovie and matched by the map and shop finders.
    /// </summary>
    private int currentNumberCompleteLevel = 0;
    private int currentNumberCompleteBlock = 0;
    /// <summary>
    /// Last scripted TurnNumber and the highest PriorityId on that turn for the running tutorial;
    /// computed in OnStartTutorial and set to -1 once a completion delegate has been raised.
    /// </summary>
    private int maxTurnInTutorial;
    private int maxPriorIdInMaxTurnTutor;
    private string currentNameCompleteMovie;

    /// <summary>
    /// ButtonAnim fetched from the same GameObject in Initialization; its completion event drives
    /// the skip flow.
    /// </summary>
    private ButtonAnim butAnim;
    /// <summary>
    /// Shop action reported by OnActivateActionInShop. It enables the shop-action tier of
    /// FindCurrentTutorialToMap and is reset to NONE when an entry in that tier matches, so one
    /// report selects at most one tutorial.
    /// </summary>
    private ItemType currentShopActionType = ItemType.NONE;

    #endregion

    #region Methods

    /// <summary>
    /// загрузка обучения из папки Tutorial
    /// </summary>
    private void OpenAllJsonTutorial()
    {
        // Every text under the folder is parsed in turn; null texts are skipped, while a text that
        // fails to parse throws and stops the remaining files from loading.
        List<string> jsonTutorFiles = FileRoutines.LoadAllTextFromSourceFolder(TUTORIAL_FOLDER);
        for (int i = 0; i < jsonTutorFiles.Count; i++)
        {
            if (jsonTutorFiles[i] != null)
            {
                TutorialsJsonFromFolder.Add(ParseTutorialJson(jsonTutorFiles[i]));
            }
        }
        jsonTutorFiles.Clear();

        jsonTutorFiles = FileRoutines.LoadAllTextFromResources(TUTORIAL_FOLDER);
        for (int i = 0; i < jsonTutorFiles.Count; i++)
        {
            if (jsonTutorFiles[i] != null)
            {
                TutorialsJsonFromRes.Add(ParseTutorialJson(jsonTutorFiles[i]));
            }
        }

        // Runs only after both lists are filled; each call stops at the first priority clash it
        // reports.
        Verification(TutorialsJsonFromFolder);
        Verification(TutorialsJsonFromRes);
    }

    /// <summary>
    /// Поиск текущего обучения, если есть, то находим ID
    /// </summary>
    /// <param name="LevelId"></param>
    private void FindCurrentNumberInTutorial(int LevelId)
    {
        // Reset first so a level without a tutorial leaves -1 instead of the previous level's
        // index. The first equal LevelId wins, folder before resources; for example LevelId 5
        // present in both lists resolves to the folder entry.
        CurrentTutorialId = -1;
        for (int i = 0; i < TutorialsJsonFromFolder.Count; i++)
        {
            if (TutorialsJsonFromFolder[i].LevelId == LevelId)
            {
                CurrentTutorialId = i;
                IsTutorialFromFolder = true;
                return;
            }
        }

        for (int i = 0; i < TutorialsJsonFromRes.Count; i++)
        {
            if (TutorialsJsonFromRes[i].LevelId == LevelId)
            {
                CurrentTutorialId = i;
                IsTutorialFromFolder = false;
                return;
            }
        }
    }

    /// <summary>
    /// Chooses a map tutorial of CurrentTutorialType from the last completed level, block or movie.
    /// MapShopType on each entry names which of the three values has to match, and entries whose
    /// MapShopType is NONE are never chosen here. Only a match in the shop-action tier consumes
    /// currentShopActionType.
    /// </summary>
    private void FindCurrentTutorialToMap()
    {
        CurrentTutorialId = -1;
        // The folder pass has two tiers. The first matches entries tied to a specific shop action
        // when one was reported. The second then matches an entry with no ShopActionType by level,
        // block or movie.
        for (int i = 0; i < TutorialsJsonFromFolder.Count; i++)
        {
            if (TutorialsJsonFromFolder[i].TypeTutorial == CurrentTutorialType)
            {
                if (currentShopActionType != ItemType.NONE && TutorialsJsonFromFolder[i].ShopActionType != ItemType.NONE
                    && TutorialsJsonFromFolder[i].MapShopType != TutorialMapShopType.NONE) // check by action in shop
                {
                    // Example: an entry with AFTER_LEVEL_COMPLETE, NumberCompleteLevel 4 and a
                    // ShopActionType matches only after OnChangeLastCompleteLevel(4) and
                    // OnActivateActionInShop with that same ItemType.
                    if (TutorialsJsonFromFolder[i].MapShopType == TutorialMapShopType.AFTER_LEVEL_COMPLETE && TutorialsJsonFromFolder[i].NumberCompleteLevel == currentNumberCompleteLevel && TutorialsJsonFromFolder[i].ShopActionType == currentShopActionType)
                    {
                        // Cleared on a match so the same reported shop action cannot select a
                        // tutorial again on a later map start.
                        currentShopActionType = ItemType.NONE;
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = true;
                        return;
                    }
                    if (TutorialsJsonFromFolder[i].MapShopType == TutorialMapShopType.AFTER_BLOCK_COMPLETE && TutorialsJsonFromFolder[i].NumberCompleteBlock == currentNumberCompleteBlock && TutorialsJsonFromFolder[i].ShopActionType == currentShopActionType)
                    {
                        currentShopActionType = ItemType.NONE;
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = true;
                        return;
                    }
                    if (TutorialsJsonFromFolder[i].MapShopType == TutorialMapShopType.AFTER_MOVIE_COMPLETE && TutorialsJsonFromFolder[i].NameCompleteMovie == currentNameCompleteMovie && TutorialsJsonFromFolder[i].ShopActionType == currentShopActionType)
                    {
                        currentShopActionType = ItemType.NONE;
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = true;
                        return;
                    }
                }

                // Evaluated for every entry of the right type whose first tier did not return,
                // whether or not a shop action is pending.
                if (TutorialsJsonFromFolder[i].ShopActionType == ItemType.NONE
                    && TutorialsJsonFromFolder[i].MapShopType != TutorialMapShopType.NONE) //by medallion and booster
                {
                    if (TutorialsJsonFromFolder[i].MapShopType == TutorialMapShopType.AFTER_LEVEL_COMPLETE && TutorialsJsonFromFolder[i].NumberCompleteLevel == currentNumberCompleteLevel)
                    {
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = true;
                        return;
                    }
                    if (TutorialsJsonFromFolder[i].MapShopType == TutorialMapShopType.AFTER_BLOCK_COMPLETE && TutorialsJsonFromFolder[i].NumberCompleteBlock == currentNumberCompleteBlock)
                    {
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = true;
                        return;
                    }
                    if (TutorialsJsonFromFolder[i].MapShopType == TutorialMapShopType.AFTER_MOVIE_COMPLETE && TutorialsJsonFromFolder[i].NameCompleteMovie == currentNameCompleteMovie)
                    {
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = true;
                        return;
                    }
                }

            }
        }

        // Resource entries are tried only when no folder entry matched.
        for (int i = 0; i < TutorialsJsonFromRes.Count; i++)
        {
            if (TutorialsJsonFromRes[i].TypeTutorial == CurrentTutorialType)
            {
                if (currentShopActionType != ItemType.NONE && TutorialsJsonFromRes[i].ShopActionType != ItemType.NONE
                    && TutorialsJsonFromRes[i].MapShopType != TutorialMapShopType.NONE) // check by action in shop
                {
                    if (TutorialsJsonFromRes[i].MapShopType == TutorialMapShopType.AFTER_LEVEL_COMPLETE && TutorialsJsonFromRes[i].NumberCompleteLevel == currentNumberCompleteLevel && TutorialsJsonFromRes[i].ShopActionType == currentShopActionType)
                    {
                        currentShopActionType = ItemType.NONE;
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = false;
                        return;
                    }
                    if (TutorialsJsonFromRes[i].MapShopType == TutorialMapShopType.AFTER_BLOCK_COMPLETE && TutorialsJsonFromRes[i].NumberCompleteBlock == currentNumberCompleteBlock && TutorialsJsonFromRes[i].ShopActionType == currentShopActionType)
                    {
                        currentShopActionType = ItemType.NONE;
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = false;
                        return;
                    }
                    if (TutorialsJsonFromRes[i].MapShopType == TutorialMapShopType.AFTER_MOVIE_COMPLETE && TutorialsJsonFromRes[i].NameCompleteMovie == currentNameCompleteMovie && TutorialsJsonFromRes[i].ShopActionType == currentShopActionType)
                    {
                        currentShopActionType = ItemType.NONE;
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = false;
                        return;
                    }
                }
                // This tier runs only while no shop action is pending, and then matches entries
                // without a ShopActionType by level, block or movie.
                if (currentShopActionType == ItemType.NONE && TutorialsJsonFromRes[i].ShopActionType == ItemType.NONE
                    && TutorialsJsonFromRes[i].MapShopType != TutorialMapShopType.NONE) //by medallion and booster
                {
                    if (TutorialsJsonFromRes[i].MapShopType == TutorialMapShopType.AFTER_LEVEL_COMPLETE && TutorialsJsonFromRes[i].NumberCompleteLevel == currentNumberCompleteLevel)
                    {
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = false;
                        return;
                    }
                    if (TutorialsJsonFromRes[i].MapShopType == TutorialMapShopType.AFTER_BLOCK_COMPLETE && TutorialsJsonFromRes[i].NumberCompleteBlock == currentNumberCompleteBlock)
                    {
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = false;
                        return;
                    }
                    if (TutorialsJsonFromRes[i].MapShopType == TutorialMapShopType.AFTER_MOVIE_COMPLETE && TutorialsJsonFromRes[i].NameCompleteMovie == currentNameCompleteMovie)
                    {
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = false;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses an AFTER_INSHOP_COMPLETE entry of CurrentTutorialType from the folder list first,
    /// then from resources. The first MapShopType test is implied by the second, so only
    /// AFTER_INSHOP_COMPLETE entries qualify.
    /// </summary>
    private void FindCurrentTutorialToShop()
    {
        CurrentTutorialId = -1;
        for (int i = 0; i < TutorialsJsonFromFolder.Count; i++)
        {
            if (TutorialsJsonFromFolder[i].TypeTutorial == CurrentTutorialType)
            {
                if (TutorialsJsonFromFolder[i].MapShopType != TutorialMapShopType.NONE && TutorialsJsonFromFolder[i].MapShopType == TutorialMapShopType.AFTER_INSHOP_COMPLETE)// by block,lvl and movie
                {
                    // Any one equality is enough: an entry with NumberCompleteLevel 3 matches
                    // after level 3 even when its block and movie differ from the reported ones.
                    if (TutorialsJsonFromFolder[i].NumberCompleteLevel == currentNumberCompleteLevel
                        || TutorialsJsonFromFolder[i].NumberCompleteBlock == currentNumberCompleteBlock
                        || TutorialsJsonFromFolder[i].NameCompleteMovie == currentNameCompleteMovie)
                    {
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = true;
                        return;
                    }
                }
            }
        }

        for (int i = 0; i < TutorialsJsonFromRes.Count; i++)
        {
            if (TutorialsJsonFromRes[i].TypeTutorial == CurrentTutorialType)
            {

                if (TutorialsJsonFromRes[i].MapShopType != TutorialMapShopType.NONE && TutorialsJsonFromRes[i].MapShopType == TutorialMapShopType.AFTER_INSHOP_COMPLETE)// by block,lvl and movie
                {
                    if (TutorialsJsonFromRes[i].NumberCompleteLevel == currentNumberCompleteLevel
                        || TutorialsJsonFromRes[i].NumberCompleteBlock == currentNumberCompleteBlock
                        || TutorialsJsonFromRes[i].NameCompleteMovie == currentNameCompleteMovie)
                    {
                        CurrentTutorialId = i;
                        IsTutorialFromFolder = false;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Парсинг текущего кечающегося обучения
    /// </summary>
    /// <param name="rawText"></param>
    /// <returns></returns>
    private TutorialJson ParseTutorialJson(string rawText)
    {
        // Builds one TutorialJson from a file's text. Top-level keys are optional: missing ids
        // become -1, TypeTutorial becomes TUTORIAL_IN_GAME, MapShopType and ShopActionType become
        // NONE. Filling is read without a key check, so every file must contain it.
        JsonData json = JsonMapper.ToObject(rawText);
        TutorialJson newTutorJson = new TutorialJson();

        if (json.Keys.Contains("LevelId"))
        {
            newTutorJson.LevelId = (int)json["LevelId"];
        }
        else
        {
            newTutorJson.LevelId = -1;
        }

        if (json.Keys.Contains("TutorialID"))
        {
            newTutorJson.TutorialID = (int)json["TutorialID"];
        }
        else
        {
            newTutorJson.TutorialID = -1;
        }

        if (json.Keys.Contains("TypeTutorial"))
        {
            newTutorJson.TypeTutorial = GetTutorialType((string)json["TypeTutorial"]);
        }
        else
        {
            newTutorJson.TypeTutorial = TutorialType.TUTORIAL_IN_GAME;
        }

        if (json.Keys.Contains("MapShopType"))
        {
            newTutorJson.MapShopType = GetMapShopType((string)json["MapShopType"]);
        }
        else
        {
            newTutorJson.MapShopType = TutorialMapShopType.NONE;
        }

        if (json.Keys.Contains("NumberCompleteLevel"))
        {
            newTutorJson.NumberCompleteLevel = (int)json["NumberCompleteLevel"];
        }
        else
        {
            newTutorJson.NumberCompleteLevel = -1;
        }

        if (json.Keys.Contains("NumberCompleteBlock"))
        {
            newTutorJson.NumberCompleteBlock = (int)json["NumberCompleteBlock"];
        }
        else
        {
            newTutorJson.NumberCompleteBlock = -1;
        }

        if (json.Keys.Contains("NameCompleteMovie"))
        {
            newTutorJson.NameCompleteMovie = (string)json["NameCompleteMovie"];
        }
        else
        {
            // Default used when the key is absent; the finders compare this string with the name
            // passed to OnChangeLastPlayedMovie.
            newTutorJson.NameCompleteMovie = "b00";
        }

        if (json.Keys.Contains("ShopActionType"))
        {
            newTutorJson.ShopActionType = GetItemType((string)json["ShopActionType"]);
        }
        else
        {
            newTutorJson.ShopActionType = ItemType.NONE;
        }

        if (json.Keys.Contains("ShowButtonDelayMs"))
        {
            // Timing values are stored as JSON strings. A missing key gives 1.2 here, while a
            // present string goes through ParseStringToFloat, which passes 0 as its fallback.
            newTutorJson.ShowButtonDelayMs = ParseStringToFloat((string)json["ShowButtonDelayMs"]);
        }
        else
        {
            newTutorJson.ShowButtonDelayMs = 1.2f;
        }

        if (json.Keys.Contains("TimeToLoadPanel"))
        {
            // The load and off times below follow one rule: absent means 1.0, present goes through
            // ParseStringToFloat.
            newTutorJson.TimeToLoadPanel = ParseStringToFloat((string)json["TimeToLoadPanel"]);
        }
        else
        {
            newTutorJson.TimeToLoadPanel = 1.0f;
        }

        if (json.Keys.Contains("TimeToLoadBase"))
        {
            newTutorJson.TimeToLoadBase = ParseStringToFloat((string)json["TimeToLoadBase"]);
        }
        else
        {
            newTutorJson.TimeToLoadBase = 1.0f;
        }

        if (json.Keys.Contains("TimeToLoadDoll"))
        {
            newTutorJson.TimeToLoadDoll = ParseStringToFloat((string)json["TimeToLoadDoll"]);
        }
        else
        {
            newTutorJson.TimeToLoadDoll = 1.0f;
        }

        if (json.Keys.Contains("TimeToLoadGirl"))
        {
            newTutorJson.TimeToLoadGirl = ParseStringToFloat((string)json["TimeToLoadGirl"]);
        }
        else
        {
            newTutorJson.TimeToLoadGirl = 1.0f;
        }

        if (json.Keys.Contains("TimeToLoadText"))
        {
            newTutorJson.TimeToLoadText = ParseStringToFloat((string)json["TimeToLoadText"]);
        }
        else
        {
            newTutorJson.TimeToLoadText = 1.0f;
        }

        if (json.Keys.Contains("TimeToOffPanel"))
        {
            newTutorJson.TimeToOffPanel = ParseStringToFloat((string)json["TimeToOffPanel"]);
        }
        else
        {
            newTutorJson.TimeToOffPanel = 1.0f;
        }

        if (json.Keys.Contains("TimeToOffBase"))
        {
            newTutorJson.TimeToOffBase = ParseStringToFloat((string)json["TimeToOffBase"]);
        }
        else
        {
            newTutorJson.TimeToOffBase = 1.0f;
        }

        if (json.Keys.Contains("TimeToOffDoll"))
        {
            newTutorJson.TimeToOffDoll = ParseStringToFloat((string)json["TimeToOffDoll"]);
        }
        else
        {
            newTutorJson.TimeToOffDoll = 1.0f;
        }

        if (json.Keys.Contains("TimeToOffGirl"))
        {
            newTutorJson.TimeToOffGirl = ParseStringToFloat((string)json["TimeToOffGirl"]);
        }
        else
        {
            newTutorJson.TimeToOffGirl = 1.0f;
        }

        if (json.Keys.Contains("TimeToOffText"))
        {
            newTutorJson.TimeToOffText = ParseStringToFloat((string)json["TimeToOffText"]);
        }
        else
        {
            newTutorJson.TimeToOffText = 1.0f;
        }

        // Each filling is one turn: TurnNumber is required, tooltips come either from a Tooltips
        // array or from the filling itself, and dialogs are optional.
        JsonData filling = json["Filling"];

        List<FillingTutorial> newFilling = new List<FillingTutorial>();
        for (int i = 0; i < filling.Count; i++)
        {
            JsonData fill = filling[i];
            FillingTutorial newfill = new FillingTutorial();
            newfill.TurnNumber = (int)fill["TurnNumber"];

            // With a Tooltips array every entry is read in full; without it a single fallback
            // tooltip is built from keys on the filling.
            if (fill.Keys.Contains("Tooltips"))
            {
                JsonData tooltips = fill["Tooltips"];
                TextHelpJson[] newTexts = new TextHelpJson[tooltips.Count];
                for (int j = 0; j < tooltips.Count; j++)
                {
                    JsonData tooltip = tooltips[j];
                    TextHelpJson newText = new TextHelpJson();

                    if (tooltip.Keys.Contains("DescText"))
                    {
                        newText.TooltipDescText = (string)tooltip["DescText"];
                    }
                    else
                    {
                        newText.TooltipDescText = string.Empty;
                    }

                    if (tooltip.Keys.Contains("IsNotDescription"))
                    {
                        newText.IsNotDescription = (bool)tooltip["IsNotDescription"];
                    }
                    else
                    {
                        // Tooltips default IsNotDescription to true, while dialogs default it to
                        // false.
                        newText.IsNotDescription = true;
                    }

                    if (tooltip.Keys.Contains("HideArrow"))
                    {
                        newText.HideArrow = (bool)tooltip["HideArrow"];
                    }
                    else
                    {
                        newText.HideArrow = false;
                    }

                    if (tooltip.Keys.Contains("ShowTrafaret"))
                    {
                        newText.ShowTrafaret = (bool)tooltip["ShowTrafaret"];
                    }
                    else
                    {
                        newText.ShowTrafaret = false;
                    }

                    if (tooltip.Keys.Contains("ShowAnimInTrafaret"))
                    {
                        newText.ShowAnimInTrafaret = (bool)tooltip["ShowAnimInTrafaret"];
                    }
                    else
                    {
                        newText.ShowAnimInTrafaret = false;
                    }

                    if (tooltip.Keys.Contains("TrafaretActionType"))
                    {
                        newText.TrafaretActionType = GetTrafaretActionType((string)tooltip["TrafaretActionType"]);
                    }
                    else
                    {
                        newText.TrafaretActionType = TutorialActionType.NONE;
                    }

                    // PriorityId and TypePosition are required for each tooltip; a TypePosition
                    // name that does not parse becomes NONE through GetTypePosition.
                    newText.PriorityId = (int)tooltip["PriorityId"];
                    newText.TypePosition = GetTypePosition((string)tooltip["TypePosition"]);

                    if (tooltip.Keys.Contains("TrafaretType"))
                    {
                        newText.TypeTrafaret = GetTrafaretType((string)tooltip["TrafaretType"]);
                    }
                    else
                    {
                        newText.TypeTrafaret = TrafaretType.NONE;
                    }

                    if (tooltip.Keys.Contains("CellTypes"))
                    {
                        // Each name becomes a CellType; a name that does not parse is stored as
                        // CellType.NONE rather than dropped, so the list keeps the JSON array's
                        // length.
                        newText.CellTypes.Clear();
                        for (int r = 0; r < tooltip["CellTypes"].Count; r++)
                        {
                            newText.CellTypes.Add(GetCellType((string)tooltip["CellTypes"][r]));
                        }
                    }
                    else
                    {
                        newText.CellTypes.Clear();
                    }

                    if (tooltip.Keys.Contains("UnvisibleCellTypes"))
                    {
                        newText.UnvisibleCellTypes.Clear();
                        for (int r = 0; r < tooltip["UnvisibleCellTypes"].Count; r++)
                        {
                            newText.UnvisibleCellTypes.Add(GetCellType((string)tooltip["UnvisibleCellTypes"][r]));
                        }
                    }
                    else
                    {
                        newText.UnvisibleCellTypes.Clear();
                    }

                    if (tooltip.Keys.Contains("IsTrafaretOnField"))
                    {
                        newText.IsTrafaretOnField = (bool)tooltip["IsTrafaretOnField"];
                    }
                    else
                    {
                        newText.IsTrafaretOnField = false;
                    }

                    if (tooltip.Keys.Contains("TextPosType"))
                    {
                        newText.TextPosType = GetTextPosType((string)tooltip["TextPosType"]);
                    }
                    else
                    {
                        // A missing TextPosType means LEFT, while a present one that does not
                        // parse means CENTER through GetTextPosType.
                        newText.TextPosType = TextPositionType.LEFT;
                    }

                    if (tooltip.Keys.Contains("AvatarType"))
                    {
                        newText.AvatarType = GetAvatarType((string)tooltip["AvatarType"]);
                    }
                    else
                    {
                        newText.AvatarType = TutorialAvatarType.DOLL;
                    }

                    // MessageText is indexed without a key check, so each tooltip must carry it; a
                    // value that is not a string, such as a number, is stored as the string "0".
                    if (tooltip["MessageText"].IsString)
                    {
                        newText.MessageText = (string)tooltip["MessageText"];
                    }
                    else
                    {
                        newText.MessageText = "0";
                    }

                    if (tooltip.Keys.Contains("MedallionCharge"))
                    {
                        newText.MedallionCharge = (int)tooltip["MedallionCharge"];
                    }
                    else
                    {
                        newText.MedallionCharge = -1;
                    }

                    if (tooltip.Keys.Contains("MedallionColor"))
                    {
                        newText.MedallionColor = GetMedallionColor((string)tooltip["MedallionColor"]);
                    }
                    else
                    {
                        newText.MedallionColor = MatchValueType.Unknown;
                    }
                    newTexts[j] = newText;
                }

                newfill.Tooltips = newTexts;
            }
            else
            {
                // The fallback tooltip takes only DescText, IsNotDescription, HideArrow and
                // MessageText from the filling; every other setting is fixed further down.
                TextHelpJson[] newTexts = new TextHelpJson[1];
                TextHelpJson newText = new TextHelpJson();

                if (fill.Keys.Contains("DescText"))
                {
                    newText.TooltipDescText = (string)fill["DescText"];
                }
                else
                {
                    newText.TooltipDescText = string.Empty;
                }

                if (fill.Keys.Contains("IsNotDescription"))
                {
                    newText.IsNotDescription = (bool)fill["IsNotDescription"];
                }
                else
                {
                    newText.IsNotDescription = true;
                }

                if (fill.Keys.Contains("HideArrow"))
                {
                    newText.HideArrow = (bool)fill["HideArrow"];
                }
                else
                {
                    newText.HideArrow = false;
                }

                // When the filling has no MessageText the field is left unassigned.
                if (fill.Keys.Contains("MessageText"))
                {
                    if (fill["MessageText"].IsString)
                    {
                        newText.MessageText = (string)fill["MessageText"];
                    }
                    else
                    {
                        newText.MessageText = "0";
                    }
                }

                // A filling with MessageText gets PriorityId 1, so it is the first entry queued on
                // its turn; without it the PriorityId is 0, which the queue never asks for, so
                // that tooltip is not shown.
                if (fill.Keys.Contains("MessageText"))
                {
                    newText.PriorityId = 1;
                }
                else
                {
                    newText.PriorityId = 0;
                }

                newText.ShowTrafaret = false;
                newText.ShowAnimInTrafaret = false;
                newText.TrafaretActionType = TutorialActionType.NONE;
                newText.TypeTrafaret = TrafaretType.NONE;
                newText.TypePosition = TypeTooltipPosition.MIDDLE_DOWN;
                // The fallback tooltip always targets the single cell A1 and the MIDDLE_DOWN
                // position set above.
                newText.CellTypes.Add(CellType.A1);
                newText.IsTrafaretOnField = false;
                newText.TextPosType = TextPositionType.LEFT;
                newText.AvatarType = TutorialAvatarType.DOLL;
                newText.MedallionCharge = -1;
                newText.MedallionColor = MatchValueType.Unknown;

                newTexts[0] = newText;
                newfill.Tooltips = newTexts;
            }

            // When the key is absent Dialogs is not assigned here, which is why every reader of
            // Dialogs tests it for null.
            if (fill.Keys.Contains("Dialogs"))
            {
                JsonData dialogs = fill["Dialogs"];
                TextHelpJson[] newDialogs = new TextHelpJson[dialogs.Count];
                for (int j = 0; j < dialogs.Count; j++)
                {
                    JsonData dialog = dialogs[j];
                    TextHelpJson newDialog = new TextHelpJson();
                    // PriorityId, a DescText array and MessageText are required for every dialog;
                    // the DescText lines are copied in order into DialogDescText, which later
                    // marks the entry as a dialog in the queue.
                    newDialog.PriorityId = (int)dialog["PriorityId"];
                    newDialog.DialogDescText = new string[dialog["DescText"].Count];

                    for (int p = 0; p < dialog["DescText"].Count; p++)
                    {
                        newDialog.DialogDescText[p] = (string)dialog["DescText"][p];
                    }

                    if (dialog["MessageText"].IsString)
                    {
                        newDialog.MessageText = (string)dialog["MessageText"];
                    }
                    else
                    {
                        newDialog.MessageText = "0";
                    }

                    if (dialog.Keys.Contains("IsNotDescription"))
                    {
                        newDialog.IsNotDescription = (bool)dialog["IsNotDescription"];
                    }
                    else
                    {
                        newDialog.IsNotDescription = false;
                    }

                    if (dialog.Keys.Contains("HideArrow"))
                    {
                        newDialog.HideArrow = (bool)dialog["HideArrow"];
                    }
                    else
                    {
                        newDialog.HideArrow = false;
                    }

                    if (dialog.Keys.Contains("ShowTrafaret"))
                    {
                        newDialog.ShowTrafaret = (bool)dialog["ShowTrafaret"];
                    }
                    else
                    {
                        newDialog.ShowTrafaret = false;
                    }

                    if (dialog.Keys.Contains("ShowAnimInTrafaret"))
                    {
                        newDialog.ShowAnimInTrafaret = (bool)dialog["ShowAnimInTrafaret"];
                    }
                    else
                    {
                        newDialog.ShowAnimInTrafaret = false;
                    }

                    if (dialog.Keys.Contains("TrafaretActionType"))
                    {
                        newDialog.TrafaretActionType = GetTrafaretActionType((string)dialog["TrafaretActionType"]);
                    }
                    else
                    {
                        newDialog.TrafaretActionType = TutorialActionType.NONE;
                    }

                    if (dialog.Keys.Contains("TrafaretType"))
                    {
                        newDialog.TypeTrafaret = GetTrafaretType((string)dialog["TrafaretType"]);
                    }
                    else
                    {
                        newDialog.TypeTrafaret = TrafaretType.NONE;
                    }

                    if (dialog.Keys.Contains("CellTypes"))
                    {
                        newDialog.CellTypes.Clear();
                        for (int r = 0; r < dialog["CellTypes"].Count; r++)
                        {
                            newDialog.CellTypes.Add(GetCellType((string)dialog["CellTypes"][r]));
                        }
                    }
                    else
                    {
                        newDialog.CellTypes.Clear();
                    }

                    if (dialog.Keys.Contains("UnvisibleCellTypes"))
                    {
                        newDialog.UnvisibleCellTypes.Clear();
                        for (int r = 0; r < dialog["UnvisibleCellTypes"].Count; r++)
                        {
                            newDialog.UnvisibleCellTypes.Add(GetCellType((string)dialog["UnvisibleCellTypes"][r]));
                        }
                    }
                    else
                    {
                        newDialog.UnvisibleCellTypes.Clear();
                    }

                    if (dialog.Keys.Contains("IsTrafaretOnField"))
                    {
                        newDialog.IsTrafaretOnField = (bool)dialog["IsTrafaretOnField"];
                    }
                    else
                    {
                        newDialog.IsTrafaretOnField = false;
                    }

                    if (dialog.Keys.Contains("TextPosType"))
                    {
                        newDialog.TextPosType = GetTextPosType((string)dialog["TextPosType"]);
                    }
                    else
                    {
                        newDialog.TextPosType = TextPositionType.LEFT;
                    }

                    if (dialog.Keys.Contains("FirstAvatarType"))
                    {
                        newDialog.FirstAvatarType = GetAvatarType((string)dialog["FirstAvatarType"]);
                    }
                    else
                    {
                        // Default pairing for a dialog is GIRL as the first avatar and DOLL as the
                        // second.
                        newDialog.FirstAvatarType = TutorialAvatarType.GIRL;
                    }

                    if (dialog.Keys.Contains("SecondAvatarType"))
                    {
                        newDialog.SecondAvatarType = GetAvatarType((string)dialog["SecondAvatarType"]);
                    }
                    else
                    {
                        newDialog.SecondAvatarType = TutorialAvatarType.DOLL;
                    }

                    if (dialog.Keys.Contains("DialogWindowNumber"))
                    {
                        newDialog.DialogWindowNumber = (int)dialog["DialogWindowNumber"];
                    }
                    else
                    {
                        newDialog.DialogWindowNumber = 0;
                    }

                    if (dialog.Keys.Contains("TypeDialogToTrafaret"))
                    {
                        newDialog.TypeDialogToTrafaret = GetDialogToTrafaretType((string)dialog["TypeDialogToTrafaret"]);
                    }
                    else
                    {
                        newDialog.TypeDialogToTrafaret = DialogToTrafaretType.NONE;
                    }

                    if (dialog.Keys.Contains("MedallionCharge"))
                    {
                        newDialog.MedallionCharge = (int)dialog["MedallionCharge"];
                    }
                    else
                    {
                        newDialog.MedallionCharge = -1;
                    }

                    if (dialog.Keys.Contains("MedallionColor"))
                    {
                        newDialog.MedallionColor = GetMedallionColor((string)dialog["MedallionColor"]);
                    }
                    else
                    {
                        newDialog.MedallionColor = MatchValueType.Unknown;
                    }

                    newDialogs[j] = newDialog;

                }

                newfill.Dialogs = newDialogs;
            }

            newFilling.Add(newfill);
        }

        newTutorJson.Filling = newFilling;

        return newTutorJson;
    }

    /// <summary>
    /// Загрузка сообщений для обучения
    /// </summary>
    private void LoadTutorialMessages()
    {
        // A missing file leaves TutorialMessages as it was, an empty dictionary on the first load.
        string rawMessages = FileRoutines.LoadTextFromExistentSource(TUTORIAL_MESS_FOLDER);
        if (rawMessages == null)
        {
            return;
        }
        TutorialMessages = ParseTutorialMessageJson(rawMessages);
    }

    /// <summary>
    /// Парсинг сообщения из обучения
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    private Dictionary<string, string[]> ParseTutorialMessageJson(string json)
    {
        // Expects a top-level Messages array whose items have a string number and a messages array
        // of strings; Dictionary.Add throws on a repeated number, which stops the load.
        JsonData messagesObj = JsonMapper.ToObject(json);
        Dictionary<string, string[]> newMessages = new Dictionary<string, string[]>();
        JsonData messages = messagesObj["Messages"];
        for (int i = 0; i < messages.Count; i++)
        {
            JsonData message = messages[i];
            string[] newMessage = new string[message["messages"].Count];

            for (int j = 0; j < message["messages"].Count; j++)
            {
                newMessage[j] = (string)message["messages"][j];
            }
            newMessages.Add((string)message["number"], newMessage);
        }

        return newMessages;
    }

    /// <summary>
    /// Получить позицию тултипа
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private TypeTooltipPosition GetTypePosition(string type)
    {
        // Enum.TryParse without ignoreCase is case-sensitive, so a mis-cased name falls back to
        // NONE; a numeric string is accepted as the underlying value even if no member has it.
        if (System.Enum.TryParse(type, out TypeTooltipPosition oType))
        {
            return oType;
        }
        else
        {
            oType = TypeTooltipPosition.NONE;
            return oType;
        }
    }

    /// <summary>
    /// Получить тип трафарета
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private TrafaretType GetTrafaretType(string type)
    {
        // Unknown or mis-cased trafaret names become TrafaretType.NONE, the same value used when
        // the key is absent.
        if (System.Enum.TryParse(type, out TrafaretType oType))
        {
            return oType;
        }
        else
        {
            oType = TrafaretType.NONE;
            return oType;
        }
    }

    /// <summary>
    /// Получить тип действия в трафарете
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private TutorialActionType GetTrafaretActionType(string type)
    {
        // Unknown action names become TutorialActionType.NONE, matching the default for a missing
        // key.
        if (System.Enum.TryParse(type, out TutorialActionType oType))
        {
            return oType;
        }
        else
        {
            oType = TutorialActionType.NONE;
            return oType;
        }
    }

    /// <summary>
    /// Получить позицию ячейки на поле
    /// </summary>
    /// <param name="type"></param>
    private CellType GetCellType(string type)
    {
        // Falls back to CellType.NONE, which callers still add to their cell lists.
        if (System.Enum.TryParse(type, out CellType oType))
        {
            return oType;
        }
        else
        {
            oType = CellType.NONE;
            return oType;
        }
    }

    /// <summary>
    /// Получить позицию текста
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private TextPositionType GetTextPosType(string type)
    {
        // Falls back to CENTER, unlike the LEFT default the parser uses when the key is missing.
        if (System.Enum.TryParse(type, out TextPositionType oType))
        {
            return oType;
        }
        else
        {
            oType = TextPositionType.CENTER;
            return oType;
        }
    }

    /// <summary>
    /// Получить тип аватара
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private TutorialAvatarType GetAvatarType(string type)
    {
        // Falls back to DOLL; a missing FirstAvatarType uses GIRL instead, so a misspelt first
        // avatar switches from GIRL to DOLL.
        if (System.Enum.TryParse(type, out TutorialAvatarType oType))
        {
            return oType;
        }
        else
        {
            oType = TutorialAvatarType.DOLL;
            return oType;
        }
    }

    /// <summary>
    /// Falls back to TUTORIAL_IN_GAME, so a misspelt type makes a map or shop script act as a level
    /// tutorial.
    /// </summary>
    private TutorialType GetTutorialType(string type)
    {
        if (System.Enum.TryParse(type, out TutorialType oType))
        {
            return oType;
        }
        else
        {
            oType = TutorialType.TUTORIAL_IN_GAME;
            return oType;
        }
    }

    /// <summary>
    /// Falls back to NONE, which keeps the entry out of both map and shop searches.
    /// </summary>
    private TutorialMapShopType GetMapShopType(string type)
    {
        if (System.Enum.TryParse(type, out TutorialMapShopType oType))
        {
            return oType;
        }
        else
        {
            oType = TutorialMapShopType.NONE;
            return oType;
        }
    }

    /// <summary>
    /// Falls back to NONE, which moves the entry out of the shop-action tier of the map search.
    /// </summary>
    private ItemType GetItemType(string type)
    {
        if (System.Enum.TryParse(type, out ItemType oType))
        {
            return oType;
        }
        else
        {
            oType = ItemType.NONE;
            return oType;
        }
    }

    /// <summary>
    /// Falls back to DialogToTrafaretType.NONE, the same as a missing key.
    /// </summary>
    private DialogToTrafaretType GetDialogToTrafaretType(string type)
    {
        if (System.Enum.TryParse(type, out DialogToTrafaretType oType))
        {
            return oType;
        }
        else
        {
            oType = DialogToTrafaretType.NONE;
            return oType;
        }
    }

    /// <summary>
    /// Falls back to MatchValueType.Unknown, the same as a missing MedallionColor.
    /// </summary>
    private MatchValueType GetMedallionColor(string type)
    {
        if (System.Enum.TryParse(type, out MatchValueType oType))
        {
            return oType;
        }
        else
        {
            oType = MatchValueType.Unknown;
            return oType;
        }
    }

    /// <summary>
    /// Hands the text to CommonUtils.ParseFloatSafe with 0 as the fallback argument.
    /// </summary>
    private float ParseStringToFloat(string s)
    {
        return CommonUtils.ParseFloatSafe(s, 0f);
    }

    /// <summary>
    /// Проверка на совпадения файлов обучения по ID и по Priority Ids
    /// </summary>
    /// <param name="curTutorial"></param>
    private void Verification(List<TutorialJson> curTutorial)
    {
        // Reports at most one LevelId warning per entry because of the inner break, then checks
        // priorities turn by turn; any priority clash returns at once, so later entries go
        // unchecked. Entries with LevelId -1 are exempt, so several map or shop tutorials without
        // a LevelId pass.
        for (int i = 0; i < curTutorial.Count; i++)
        {
            for (int j = 0; j < curTutorial.Count; j++)
            {
                if (curTutorial[i].LevelId == curTutorial[j].LevelId && j != i && curTutorial[i].LevelId != -1)
                {
                    ShowWarning("WARNING! Level Ids in tutorial files are same!");
                    break;
                }
            }

            for (int j = 0; j < curTutorial[i].Filling.Count; j++)
            {
                int priorId = 0;
                // Within one filling PriorityIds must be unique across tooltips and dialogs
                // together, because RunTutorialInQueue takes the first entry with the wanted
                // PriorityId. Example: tooltip 1 and dialog 1 on the same turn raise the warning.
                for (int k = 0; k < curTutorial[i].Filling[j].Tooltips.Length; k++)
                {
                    priorId = curTutorial[i].Filling[j].Tooltips[k].PriorityId;
                    for (int f = 0; f < curTutorial[i].Filling[j].Tooltips.Length; f++)
                    {
                        if (priorId == curTutorial[i].Filling[j].Tooltips[f].PriorityId && k != f)
                        {
                            ShowWarning("WARNING! Priority Ids in tutorial files are same!");
                            return;
                        }
                    }
                    if (curTutorial[i].Filling[j].Dialogs != null)
                    {
                        for (int f = 0; f < curTutorial[i].Filling[j].Dialogs.Length; f++)
                        {
                            // No k != f test is needed here, because tooltips and dialogs are
                            // different arrays.
                            if (priorId == curTutorial[i].Filling[j].Dialogs[f].PriorityId)
                            {
                                ShowWarning("WARNING! Priority Ids in tutorial files are same!");
                                return;
                            }
                        }
                    }
                }

                // Each dialog is checked against the tooltips again and then against the other
                // dialogs of the same filling.
                if (curTutorial[i].Filling[j].Dialogs != null)
                {
                    for (int k = 0; k < curTutorial[i].Filling[j].Dialogs.Length; k++)
                    {
                        priorId = curTutorial[i].Filling[j].Dialogs[k].PriorityId;
                        for (int f = 0; f < curTutorial[i].Filling[j].Tooltips.Length; f++)
                        {
                            if (priorId == curTutorial[i].Filling[j].Tooltips[f].PriorityId)
                            {
                                ShowWarning("WARNING! Priority Ids in tutorial files are same!");
                                return;
                            }
                        }
                        for (int f = 0; f < curTutorial[i].Filling[j].Dialogs.Length; f++)
                        {
                            if (priorId == curTutorial[i].Filling[j].Dialogs[f].PriorityId && k != f)
                            {
                                ShowWarning("WARNING! Priority Ids in tutorial files are same!");
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Показать сообщение об ошибке в обучении
    /// </summary>
    /// <param name="message"></param>
    private void ShowWarning(string message)
    {
        ErrorMsgBox.ShowMessageBox(message);
    }

    /// <summary>
    /// Запустить обучение по очереди
    /// </summary>
    /// <param name="curTutorial"></param>
    private void RunTutorialInQueue(List<TutorialJson> curTutorial)
    {
        // Finds the filling for CurrentTurn and, tooltips before dialogs, the entry whose
        // PriorityId equals CurrentQueueId. On a hit it enqueues the entry and calls
        // StartTutorialQueue, which raises CurrentQueueId and calls back here, so consecutive
        // priorities are queued in order and the chain stops at the first gap. Example: priorities
        // 1, 2 and 4 queue only 1 and 2.
        for (int i = 0; i < curTutorial[CurrentTutorialId].Filling.Count; i++)
        {
            if (curTutorial[CurrentTutorialId].Filling[i].TurnNumber == CurrentTurn)
            {
                if (curTutorial[CurrentTutorialId].Filling[i].Tooltips != null)
                {
                    for (int j = 0; j < curTutorial[CurrentTutorialId].Filling[i].Tooltips.Length; j++)
                    {
                        if (curTutorial[CurrentTutorialId].Filling[i].Tooltips[j].PriorityId == CurrentQueueId)
                        {
                            TutorialQueue.Enqueue(curTutorial[CurrentTutorialId].Filling[i].Tooltips[j]);
                            StartTutorialQueue();
                            return;
                        }
                    }
                }

                if (curTutorial[CurrentTutorialId].Filling[i].Dialogs != null)
                {
                    for (int j = 0; j < curTutorial[CurrentTutorialId].Filling[i].Dialogs.Length; j++)
                    {
                        if (curTutorial[CurrentTutorialId].Filling[i].Dialogs[j].PriorityId == CurrentQueueId)
                        {
                            TutorialQueue.Enqueue(curTutorial[CurrentTutorialId].Filling[i].Dialogs[j]);
                            StartTutorialQueue();
                            return;
                        }
                    }
                }
            }
        }

        // Reached by the innermost call once the run of priorities ends; the outer calls return
        // straight after their StartTutorialQueue.
        if (IsQueueNotNull)
        {
            if (TutorialQueue.Count > 0)
            {
                IsTextReadToEnd = false;
                IsQueueNotNull = false;

                // Parsed dialogs always carry DialogDescText and the parser does not set it on
                // tooltips, so the head entry picks the component to drive.
                if (TutorialQueue.Peek().DialogDescText == null)
                {
                    Tooltip.OnNewTurn(curTutorial);
                }
                else
                {
                    Dialog.OnNewTurn(curTutorial);
                }
            }
            else
            {
                // Nothing was queued for this turn, so the completion check runs instead.
                SaveTutorialEnd();
            }
        }
    }

    /// <summary>
    /// продолжить обучение по очереди
    /// </summary>
    /// <param name="curTutorial"></param>
    private void ContinueTutorialInQueue(List<TutorialJson> curTutorial)
    {
        // Does not search the script or test IsQueueNotNull; it only hands the current head to
        // Tooltip or Dialog, or runs the completion check once the queue is empty.
        if (TutorialQueue.Count > 0)
        {
            IsTextReadToEnd = false;
            if (TutorialQueue.Peek().DialogDescText == null)
            {
                Tooltip.OnNewTurn(curTutorial);
            }
            else
            {
                Dialog.OnNewTurn(curTutorial);
            }
        }
        else
        {
            SaveTutorialEnd();
        }
    }

    /// <summary>
    /// Получаем максимальный номер урока по TurnNumber
    /// </summary>
    /// <param name="curTutorial"></param>
    /// <returns></returns>
    private int GetMaxTutorialTurnNumber(List<TutorialJson> curTutorial)
    {
        // Starts at 0, so fillings with only negative TurnNumbers give 0. Example: turns 1, 3 and
        // 2 give 3.
        int maxTurnT = 0;
        for (int j = 0; j < curTutorial[CurrentTutorialId].Filling.Count; j++)
        {
            if (maxTurnT <= curTutorial[CurrentTutorialId].Filling[j].TurnNumber)
            {
                maxTurnT = curTutorial[CurrentTutorialId].Filling[j].TurnNumber;
            }
        }
        return maxTurnT;
    }

    /// <summary>
    /// Picks the list by IsTutorialFromFolder and indexes it with CurrentTutorialId, so a tutorial
    /// must already have been found.
    /// </summary>
    private void SetMaxTutorTurnNumber()
    {
        if (IsTutorialFromFolder)
        {
            maxTurnInTutorial = GetMaxTutorialTurnNumber(TutorialsJsonFromFolder);
        }
        else
        {
            maxTurnInTutorial = GetMaxTutorialTurnNumber(TutorialsJsonFromRes);
        }
    }
    /// <summary>
    /// Has to run after SetMaxTutorTurnNumber, because GetMaxPriorityId reads maxTurnInTutorial.
    /// </summary>
    private void SetMaxPriorIdInMaxTutorTurnNum()
    {
        if (IsTutorialFromFolder)
        {
            maxPriorIdInMaxTurnTutor = GetMaxPriorityId(TutorialsJsonFromFolder);
        }
        else
        {
            maxPriorIdInMaxTurnTutor = GetMaxPriorityId(TutorialsJsonFromRes);
        }
    }

    private int GetMaxPriorityId(List<TutorialJson> curTutorial)
    {
        // Highest PriorityId among tooltips and dialogs on the last scripted turn, starting from
        // 0. Example: last turn 3 holding tooltip 1 and dialog 2 gives 2, the priority
        // SaveTutorialEnd waits for.
        int maxPrior = 0;

        for (int j = 0; j < curTutorial[CurrentTutorialId].Filling.Count; j++)
        {
            if (maxTurnInTutorial == curTutorial[CurrentTutorialId].Filling[j].TurnNumber)
            {
                if (curTutorial[CurrentTutorialId].Filling[j].Dialogs != null)
                {
                    for (int i = 0; i < curTutorial[CurrentTutorialId].Filling[j].Dialogs.Length; i++)
                    {
                        if (maxPrior <= curTutorial[CurrentTutorialId].Filling[j].Dialogs[i].PriorityId)
                        {
                            maxPrior = curTutorial[CurrentTutorialId].Filling[j].Dialogs[i].PriorityId;
                        }
                    }
                }
                if (curTutorial[CurrentTutorialId].Filling[j].Tooltips != null)
                {
                    for (int i = 0; i < curTutorial[CurrentTutorialId].Filling[j].Tooltips.Length; i++)
                    {
                        if (maxPrior <= curTutorial[CurrentTutorialId].Filling[j].Tooltips[i].PriorityId)
                        {
                            maxPrior = curTutorial[CurrentTutorialId].Filling[j].Tooltips[i].PriorityId;
                        }
                    }
                }
            }
        }
        return maxPrior;
    }

    private void OnStartTutorial(int turnNumber)
    {
        // Resets the cursor and turn, marks the tutorial active and computes both end markers
        // before the first run; the order matters because the run can reach SaveTutorialEnd, which
        // reads those markers.
        if (CurrentTutorialId < 0)
        {
            return;
        }
        CurrentQueueId = 0;
        CurrentTurn = turnNumber;
        IsPrevioslyPriorIsTutor = true;
        IsPrevioslyPriorIsDialog = true;
        IsActive = true;
        SetMaxTutorTurnNumber();
        SetMaxPriorIdInMaxTutorTurnNum();
        StartTutorialQueue();
    }

    private void OnSkipBAnimComplete(int type)
    {
        // SkipTutorial starts the button animation with 0; a completion reported with type 0
        // cancels and closes the tutorial.
        if (type == 0)
        {
            CancelAndClose();
        }
    }
    #endregion

    #region Unity Methods

    /// <summary>
    /// Инициализация в классе
    /// </summary>
    private void Awake()
    {
        // Loading in Awake means the lists and messages exist before any caller reports progress
        // or starts a tutorial.
        Initialization();
    }

    #endregion

}

public partial class MysteryTutorial : MonoBehaviour
{
    #region Outside Interface

    /// <summary>
    /// Hooks set by the owner. IsTutorialCompleted must be assigned before OnStartMap or OnOpenShop
    /// do anything, and SaveTutorialEnd raises the two completion delegates with CurrentID.
    /// </summary>
    public OnTutorialActionCompleteHandler OnTutorialActionComplete;
    public OnTutorialCompleteHandler OnLevelTutorialCompleted;
    public OnTutorialCompleteHandler OnOuterTutorialCompleted;
    public IsTutorialCompleteHandler IsTutorialCompleted;
    public OnPreSelectBoosterHandler OnPreSelectBooster;
    public OnPreSelectMedallionHandler OnPreSelectMedallion;

    /// <summary>
    /// Only flips the switch; a tutorial already on screen is not closed by turning it off.
    /// </summary>
    public void OffOnTutorial(bool IsOn)
    {
        IsTutorialOn = IsOn;
    }

    #endregion

    #region Logic

    /// <summary>
    /// Первоначальное установление типа обучения
    /// </summary>
    /// <param name="type"></param>
    public void SetTutorialType(TutorialType type)
    {
        CurrentTutorialType = type;
    }

    /// <summary>
    /// При запуске карты (назначенная логика для обучения)
    /// </summary>
    public void OnStartMap()
    {
        if (!IsTutorialOn)
        {
            return;
        }
        if (IsTutorialCompleted == null)
        {
            return;
        }

        // The progress setters must be called before this, since FindCurrentTutorialToMap matches
        // on the values they stored.
        SetTutorialType(TutorialType.TUTORIAL_IN_MAP);
        if (CurrentTutorialType == TutorialType.TUTORIAL_IN_MAP)
        {
            FindCurrentTutorialToMap();
            if (CurrentTutorialId != -1)
            {
                if (IsTutorialFromFolder)
                {
                    // Map and shop tutorials are tested for completion by TutorialID.
                    if (IsTutorialCompleted(TutorialsJsonFromFolder[CurrentTutorialId].TutorialID))
                    {
                        return;
                    }
                }
                else
                {
                    if (IsTutorialCompleted(TutorialsJsonFromRes[CurrentTutorialId].TutorialID))
                    {
                        return;
                    }
                }

                // Map and shop tutorials always begin at turn 1.
                OnStartTutorial(1);
            }
        }
    }

    /// <summary>
    /// При открытии магазина (назначенная логика для обучения)
    /// </summary>
    public void OnOpenShop()
    {
        // A level's hint that waits for the bag keeps the tutorial to itself.
        if (!IsTutorialOn || IsActive)
        {
            return;
        }
        // Without the completion query no shop tutorial starts.
        if (IsTutorialCompleted == null)
        {
            return;
        }

        SetTutorialType(TutorialType.TUTORIAL_IN_SHOP);
        if (CurrentTutorialType == TutorialType.TUTORIAL_IN_SHOP)
        {
            FindCurrentTutorialToShop();
            if (CurrentTutorialId != -1)
            {
                if (IsTutorialFromFolder)
                {
                    if (IsTutorialCompleted(TutorialsJsonFromFolder[CurrentTutorialId].TutorialID))
                    {
                        return;
                    }
                }
                else
                {
                    if (IsTutorialCompleted(TutorialsJsonFromRes[CurrentTutorialId].TutorialID))
                    {
                        return;
                    }
                }
                OnStartTutorial(1);
            }
        }
    }

    /// <summary>
    /// При активации какого либо действия в магазине (назначенная логика для обучения)
    /// </summary>
    /// <param name="type"></param>
    public void OnActivateActionInShop(ItemType type)
    {
        // Kept for the next FindCurrentTutorialToMap call, which consumes it when a shop-action
        // entry matches.
        currentShopActionType = type;
    }

    /// <summary>
    /// Когда сохраняем номер уровня для логики по поиску обучения
    /// </summary>
    /// <param name="currentLevel"></param>
    public void OnChangeLastCompleteLevel(int currentLevel)
    {
        // Matched against NumberCompleteLevel by both the map and the shop finders.
        currentNumberCompleteLevel = currentLevel;
    }

    /// <summary>
    /// Когда сохраняем номер обычного блока карты для логики по поиску обучения
    /// </summary>
    /// <param name="currentBlock"></param>
    public void OnChangeLastCompleteBlock(int currentBlock)
    {
        currentNumberCompleteBlock = currentBlock;
    }

    /// <summary>
    /// Когда сохраняем номер последнего просмотренного фильма для логики по поиску обучения
    /// </summary>
    /// <param name="currentMovie"></param>
    public void OnChangeLastPlayedMovie(string currentMovie)
    {
        currentNameCompleteMovie = currentMovie;
    }

    /// <summary>
    /// При старте уровня (назначенная логика для обучения)
    /// </summary>
    /// <param name="LevelID"></param>
    public void OnStartLevel(int LevelID)
    {
        if (!IsTutorialOn)
        {
            return;
        }
        SetTutorialType(TutorialType.TUTORIAL_IN_GAME);
        // Clears cell highlights from the previous level and re-opens the tutorial before the
        // lookup for LevelID.
        Trafaret.DiactivateCells();
        IsTutorialClosed = false;
        // Only finds the index; nothing is shown until OnNewTurn.
        FindCurrentNumberInTutorial(LevelID);
    }

    /// <summary>
    /// При новом ходе на поле боя (назначенная логика для обучения)
    /// </summary>
    /// <param name="turnNumber"></param>
    public void OnNewTurn(int turnNumber)
    {
        if (IsTutorialOn == false)
        {
            return;
        }
        if (IsTutorialClosed)
        {
            return;
        }

        // Level tutorials are tested for completion by LevelId. Each turn restarts the queue
        // through OnStartTutorial, so every turn starts again from PriorityId 1.
        if (CurrentTutorialId != -1)
        {
            if (IsTutorialFromFolder)
            {
                if (IsTutorialCompleted(TutorialsJsonFromFolder[CurrentTutorialId].LevelId))
                {
                    return;
                }
            }
            else
            {
                if (IsTutorialCompleted(TutorialsJsonFromRes[CurrentTutorialId].LevelId))
                {
                    return;
                }
            }

            OnStartTutorial(turnNumber);
        }
    }

    /// <summary>
    /// Проверрка заблокирована ли ячейка (назначенная логика для обучения)
    /// </summary>
    /// <param name="i"></param>
    /// <param name="j"></param>
    /// <returns></returns>
    public bool IsTileBlocked(int i, int j)
    {
        if (IsTutorialOn == false)
        {
            // With tutorials off nothing is blocked: tiles, boosters, the medallion, settings
            // and the bag are all free.
            return false;
        }

        // Otherwise Trafaret decides from the cells it currently exposes.
        return Trafaret.IsTileBlocked(i, j);
    }

    /// <summary>
    /// Проверка заблокирован ли бустер (назначенная логика для обучения)
    /// </summary>
    /// <param name="blockNumber"></param>
    /// <returns></returns>
    public bool IsBoosterBlocked(int blockNumber)
    {
        if (IsTutorialOn == false)
        {
            return false;
        }

        return Trafaret.IsBoosterBlocked(blockNumber);
    }

    /// <summary>
    /// Проверка заблокирована ли медаль (назначенная логика для обучения)
    /// </summary>
    /// <returns></returns>
    public bool IsMedallionBlocked()
    {
        if (IsTutorialOn == false)
        {
            return false;
        }
        return Trafaret.IsMedalionBlocked();
    }

    /// <summary>
    /// Полная отмена обучения, если нужно освободить ход игроку (назначенная логика для обучения)
    /// </summary>
    /// <returns></returns>
    public void CancelAndClose()
    {
        // Besides hiding the UI, it clears IsActive and CurrentTurn and re-opens the hand-off
        // gate, so the blocking queries free the player; animations are stopped only on components
        // that are still active.
        IsTutorialClosed = true;
        Trafaret.HideTrafaret();
        if (Tooltip.gameObject.activeSelf)
        {
            Tooltip.OffArrowAnim(Tooltip.TooltipW.ArrowLight);
            Tooltip.OffMainArrowAnim(Tooltip.TooltipW.Arrow);
            Tooltip.OffFrameAnim(Tooltip.TooltipW.FrameLight);
            Tooltip.OffArrowsMovementAnim(Tooltip.TooltipW.MovementArrows);
            Tooltip.OutOffTooltip();
        }

        if (Dialog.gameObject.activeSelf)
        {
            // Animations of every dialog window are switched off, and OutOffDialog is called on
            // each pass.
            for (int i = 0; i < Dialog.DialogW.Length; i++)
            {
                Dialog.OffArrowAnim(Dialog.DialogW[i].ArrowLight);
                Dialog.OffMainArrowAnim(Dialog.DialogW[i].Arrow);
                Dialog.OffFrameAnim(Dialog.DialogW[i].FrameLight);
                Dialog.OffArrowsMovementAnim(Dialog.DialogW[i].MovementArrows);
                Dialog.OutOffDialog();
            }
        }

        IsQueueNotNull = true;
        IsTutorialActive = false;

        IsActive = false;
        CurrentTurn = 0;
        TutorialQueue.Clear();
    }

    /// <summary>
    /// Заблокирован ли можно ли пользоваться настройками (назначенная логика для обучения)
    /// </summary>
    /// <returns></returns>
    public bool IsSettingsBlocked()
    {
        if (IsTutorialOn == false)
        {
            return false;
        }

        // Settings stay locked for as long as a tutorial is active.
        return IsActive;
    }

    /// <summary>
    /// Заблокирован ли можно ли пользоваться чемоданом (назначенная логика для обучения)
    /// </summary>
    /// <returns></returns>
    public bool IsBagBlocked()
    {
        if (IsTutorialOn == false)
        {
            return false;
        }

        // A hint that waits for the bag to open lets it open.
        return IsActive && Trafaret.CurrentActionType != TutorialActionType.OPEN_INVENTORY;
    }

    /// <summary>
    /// Закрыть обучение по найденному номеру (назначенная логика для обучения)
    /// </summary>
    public void CloseTutorial()
    {
        // Stops animations and hides the tooltip, its base, the dialog and Trafaret, but unlike
        // CancelAndClose leaves IsActive as it is, so settings and bag locks keep their current
        // state.
        IsTutorialClosed = true;
        Tooltip.OffArrowAnim(Tooltip.TooltipW.ArrowLight);
        Tooltip.OffMainArrowAnim(Tooltip.TooltipW.Arrow);
        Tooltip.OffFrameAnim(Tooltip.TooltipW.FrameLight);
        Tooltip.OffArrowsMovementAnim(Tooltip.TooltipW.MovementArrows);
        for (int i = 0; i < Dialog.DialogW.Length; i++)
        {
            Dialog.OffArrowAnim(Dialog.DialogW[i].ArrowLight);
            Dialog.OffMainArrowAnim(Dialog.DialogW[i].Arrow);
            Dialog.OffFrameAnim(Dialog.DialogW[i].FrameLight);
            Dialog.OffArrowsMovementAnim(Dialog.DialogW[i].MovementArrows);

        }
        Tooltip.Base.SetActive(false);
        Tooltip.gameObject.SetActive(false);
        Dialog.gameObject.SetActive(false);
        Trafaret.HideTrafaret();
        CurrentTurn = 0;
        TutorialQueue.Clear();

        IsQueueNotNull = true;
        IsTutorialActive = false;
    }

    /// <summary>
    /// Продолжить очередь по событиям (назначенная логика для обучения)
    /// </summary>
    /// <param name="turnNumber"></param>
    public void ContinueQueue(int turnNumber)
    {
        if (!IsTutorialOn)
        {
            return;
        }
        // turnNumber is not read; the list is chosen by IsTutorialFromFolder.
        if (IsTutorialFromFolder)
        {
            ContinueTutorialInQueue(TutorialsJsonFromFolder);
        }
        else
        {
            ContinueTutorialInQueue(TutorialsJsonFromRes);
        }
    }

    /// <summary>
    /// Начать второстепенную очередь (назначенная логика для обучения)
    /// </summary>
    public void StartTutorialQueue()
    {
        if (!IsTutorialOn)
        {
            return;
        }
        // Advances to the next PriorityId before each search; RunTutorialInQueue calls back into
        // this method after every hit.
        CurrentQueueId += 1;
        if (IsTutorialFromFolder)
        {
            RunTutorialInQueue(TutorialsJsonFromFolder);
            // Once the current turn is past the last scripted turn and nothing is queued, the
            // stencil is removed. Example: with last turn 3, turn 4 with an empty queue hides it.
            if (maxTurnInTutorial < CurrentTurn && TutorialQueue.Count == 0)
            {
                Trafaret.HideTrafaret();
            }
        }
        else
        {
            RunTutorialInQueue(TutorialsJsonFromRes);
            if (maxTurnInTutorial < CurrentTurn && TutorialQueue.Count == 0)
            {
                Trafaret.HideTrafaret();
            }
        }
    }

    /// <summary>
    /// Установит позиция текста в обучении
    /// </summary>
    /// <param name="text"></param>
    /// <param name="type"></param>
    public void SetAlignmentByType(Text text, TextPositionType type)
    {
        // Values other than LEFT, CENTER and RIGHT leave the text's alignment unchanged.
        switch (type)
        {
            case TextPositionType.LEFT:
                text.alignment = TextAnchor.UpperLeft;
                break;
            case TextPositionType.CENTER:
                text.alignment = TextAnchor.UpperCenter;
                break;
            case TextPositionType.RIGHT:
                text.alignment = TextAnchor.UpperRight;
                break;
        }
    }

    /// <summary>
    /// Сохранить обучение
    /// </summary>
    public void SaveTutorialEnd()
    {
        // In-game tutorials finish on any turn at or after the last scripted one, map and shop
        // tutorials only on that exact turn; both need CurrentPriorityID to equal the last turn's
        // highest PriorityId. Example: last turn 3 with top priority 2 completes an in-game
        // tutorial at turn 3 or 4 when CurrentPriorityID is 2.
        if (CurrentTurn >= maxTurnInTutorial && CurrentPriorityID == maxPriorIdInMaxTurnTutor
                && CurrentTutorialType == TutorialType.TUTORIAL_IN_GAME)
        {
            if (OnLevelTutorialCompleted != null)
            {
                OnLevelTutorialCompleted(CurrentID);
                // The markers drop to -1 and IsActive clears only when a handler is subscribed;
                // without one the tutorial stays active.
                maxTurnInTutorial = -1;
                maxPriorIdInMaxTurnTutor = -1;
                IsActive = false;
            }
        }

        if (CurrentTurn == maxTurnInTutorial && CurrentPriorityID == maxPriorIdInMaxTurnTutor)
        {
            if (CurrentTutorialType == TutorialType.TUTORIAL_IN_MAP || CurrentTutorialType == TutorialType.TUTORIAL_IN_SHOP)
            {
                if (OnOuterTutorialCompleted != null)
                {
                    OnOuterTutorialCompleted(CurrentID);
                    maxTurnInTutorial = -1;
                    maxPriorIdInMaxTurnTutor = -1;
                    IsActive = false;
                }
            }
        }
    }

    public void SkipTutorial(Image img)
    {
        // Plays the click sound and animates the given image through SkipSprites; the cancel
        // happens later, in the animation's completion callback.
        AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
        butAnim.ChangeImagesWithTime(0, img, SkipSprites);
    }

    #endregion

    #region Инициализация

    /// <summary>
    /// Инициализция всех загрузок при старте карты
    /// </summary>
    private void Initialization()
    {
        if (!IsTutorialOn)
        {
            return;
        }
        // The ButtonAnim must sit on the same GameObject; messages are loaded before the tutorial
        // files.
        butAnim = GetComponent<ButtonAnim>();
        butAnim.OnAnimComplete += OnSkipBAnimComplete;

        LoadTutorialMessages();
        OpenAllJsonTutorial();
    }

    #endregion

    #region Events and Delegates

    /// <summary>
    /// An IsTutorialCompleteHandler returns true when the given id is already done, which makes the
    /// start methods return without showing anything.
    /// </summary>
    public delegate void OnTutorialActionCompleteHandler(TutorialActionType actionType);
    public delegate void OnTutorialCompleteHandler(int tutorialId);
    public delegate bool IsTutorialCompleteHandler(int tutId);
    public delegate void OnPreSelectBoosterHandler(ItemType type, int number);
    public delegate void OnPreSelectMedallionHandler(MatchValueType color, int charges);

    #endregion
}
