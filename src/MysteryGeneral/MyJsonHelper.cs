/*
 * Turns raw JSON text into the game's data objects using LitJson's JsonData tree, plus two small
 * text and number decoders. Each parse method walks the tree by key. Required keys are read
 * directly, while optional ones are guarded by Keys.Contains and fall back to a default, so a
 * missing optional key never changes the shape of the result. Arrays are copied element by element
 * into lists and then into arrays, and the per-piece arrays of a level are padded to
 * LevelData.PIECE_COUNT. The methods share no state apart from the float converters that
 * ConvertToConfigJson registers on JsonMapper.
 */
using System;
using LitJson;
using System.Collections.Generic;
using ToolBox;


namespace MysteryGeneral
{
    public class MyJsonHelper
    {
        /// <summary>
        /// Starts from a fresh GameConfig, so every key left out of the file keeps that class's
        /// initializer, and only keys present in the JSON overwrite a field. Every cast expects the
        /// JSON value to already have the field's type, so a quoted number cannot fill an int
        /// field.
        /// </summary>
        public static GameConfig ConvertToConfigJson(string rawText)
        {
            // These converters are registered on JsonMapper as a whole, so they stay in effect for
            // any later JsonMapper conversion in the program. Each call of this method registers
            // them again.
            JsonMapper.RegisterExporter((float obj, JsonWriter writer) =>
            {
                writer.Write(Convert.ToDouble(obj));
            });

            
            JsonMapper.RegisterImporter((double input) =>
            {
                return Convert.ToSingle(input);
            });

            JsonData data = JsonMapper.ToObject(rawText);
            GameConfig config = new GameConfig();
            // Read without a Keys.Contains guard, so the config file has to provide
            // collapseTimeValues even though every other key is optional.
            config.collapseTimeValues = (string)data["collapseTimeValues"];

            // Each line follows the same pattern: when the key is present the value comes from the
            // JSON, and when it is absent the field keeps what the new GameConfig already holds.
            // ScreenResolutions stays raw text here, and ParseScreenResolutionData is the parser
            // for it.
            config.ScreenResolutions = data.Keys.Contains("ScreenResolutions") ? (string)data["ScreenResolutions"] : config.ScreenResolutions;
            config.ThreeComboReward = data.Keys.Contains("ThreeComboReward") ? (int)data["ThreeComboReward"] : config.ThreeComboReward;
            config.SinglePieceReward = data.Keys.Contains("SinglePieceReward") ? (int)data["SinglePieceReward"] : config.SinglePieceReward;
            config.FourComboReward = data.Keys.Contains("FourComboReward") ? (int)data["FourComboReward"] : config.FourComboReward;
            config.TShapeComboReward = data.Keys.Contains("TShapeComboReward") ? (int)data["TShapeComboReward"] : config.TShapeComboReward;
            config.LShapeComboReward = data.Keys.Contains("LShapeComboReward") ? (int)data["LShapeComboReward"] : config.LShapeComboReward;
            config.FiveRowComboReward = data.Keys.Contains("FiveRowComboReward") ? (int)data["FiveRowComboReward"] : config.FiveRowComboReward;
            config.BigTShapeComboReward = data.Keys.Contains("BigTShapeComboReward") ? (int)data["BigTShapeComboReward"] : config.BigTShapeComboReward;
            config.SixRowComboReward = data.Keys.Contains("SixRowComboReward") ? (int)data["SixRowComboReward"] : config.SixRowComboReward;

            config.HintModeInvisColorValue = data.Keys.Contains("HintModeInvisColorValue") ? (int)data["HintModeInvisColorValue"] : config.HintModeInvisColorValue;

            // Fractional settings are stored and read as JSON strings, so the file must quote
            // them, for example "0.5".
            config.MusicMaxVolume = data.Keys.Contains("MusicMaxVolume") ? (string)data["MusicMaxVolume"] : config.MusicMaxVolume;
            config.VideoPlaybackSpeed = data.Keys.Contains("VideoPlaybackSpeed") ? (string)data["VideoPlaybackSpeed"] : config.VideoPlaybackSpeed;

            config.BoardFallDelayCoef = data.Keys.Contains("BoardFallDelayCoef") ? (string)data["BoardFallDelayCoef"] : config.BoardFallDelayCoef;
            config.BoardFallYOffsetCoef = data.Keys.Contains("BoardFallYOffsetCoef") ? (string)data["BoardFallYOffsetCoef"] : config.BoardFallYOffsetCoef;

            config.ShowDebugControls = data.Keys.Contains("ShowDebugControls") ? (bool)data["ShowDebugControls"] : config.ShowDebugControls;
            config.TutorialEnabled = data.Keys.Contains("TutorialEnabled") ? (bool)data["TutorialEnabled"] : config.TutorialEnabled;
            config.RemovePieceDivider = data.Keys.Contains("RemovePieceDivider") ? (string)data["RemovePieceDivider"] : config.RemovePieceDivider;
            config.RemoveWiggleMotionMultiplier = data.Keys.Contains("RemoveWiggleMotionMultiplier") ? (string)data["RemoveWiggleMotionMultiplier"] : config.RemoveWiggleMotionMultiplier;
            config.DustCostPerTurn = data.Keys.Contains("DustCostPerTurn") ? (int)data["DustCostPerTurn"] : config.DustCostPerTurn;
        
            config.SaveTutorialCompletion = data.Keys.Contains("SaveTutorialCompletion") ? (bool)data["SaveTutorialCompletion"] : config.SaveTutorialCompletion;

            // These two fall back to a literal 300 rather than the config's own value, because
            // GameConfig declares them without an initializer and they would otherwise be 0.
            config.ReshuffleMoveTimeMillis = data.Keys.Contains("ReshuffleMoveTimeMillis") ? (int)data["ReshuffleMoveTimeMillis"] : 300;
            config.RuneMoveEffectMoveTimeMillis = data.Keys.Contains("RuneMoveEffectMoveTimeMillis") ? (int)data["RuneMoveEffectMoveTimeMillis"] : 300;

            config.RoundMenuElementDurationMillis = data.Keys.Contains("RoundMenuElementDurationMillis") ? (int)data["RoundMenuElementDurationMillis"] : config.RoundMenuElementDurationMillis;
            config.RoundMenuBackDurationMillis = data.Keys.Contains("RoundMenuBackDurationMillis") ? (int)data["RoundMenuBackDurationMillis"] : config.RoundMenuBackDurationMillis;

            config.VisualDebugLogEnalbed = data.Keys.Contains("VisualDebugLogEnalbed") ? (bool)data["VisualDebugLogEnalbed"] : config.VisualDebugLogEnalbed;

            config.Lang = data.Keys.Contains("Lang") ? (string)data["Lang"] : config.Lang;

            config.AndroidFileLogEnabled = data.Keys.Contains("AndroidFileLogEnabled") ? (bool)data["AndroidFileLogEnabled"] : config.AndroidFileLogEnabled;

            return config;
        }

        /// <summary>
        /// Splits the text on ';' into entries, then splits each entry on ':' into width and
        /// height, passing both to ParseIntSafe with 0 as its second argument. "800:480;1024:768"
        /// gives two entries. An entry with no colon, such as "800" or the empty piece after a
        /// trailing ';', is skipped, and anything after a second colon is ignored. Empty input
        /// yields an empty list.
        /// </summary>
        public static List<ScreenResolutionData> ParseScreenResolutionData(string rawText)
        {
            List<ScreenResolutionData> result = new List<ScreenResolutionData>();
            string[] resolutions = rawText.Split(';');
            foreach (string res in resolutions)
            {
                var res_pair = res.Split(':');
                if (res_pair.Length < 2)
                    continue;

                result.Add(new ScreenResolutionData(CommonUtils.ParseIntSafe(res_pair[0], 0), CommonUtils.ParseIntSafe(res_pair[1], 0)));
            }

            return result;
        }

        /// <summary>
        /// levelName, width, height, turnsLimit, tiles and possibilities are read without checks,
        /// so they must be present; every other key gets a default set inline below. The result
        /// always has non-null tiles, possibilities, flag arrays and RefillConfigItems.
        /// </summary>
        public static LevelData ParseLevelData(string rawText)
        {
            JsonData data = JsonMapper.ToObject(rawText);

            LevelData levelData = new LevelData();
            levelData.levelName = (string)data["levelName"];
            levelData.folderName = data.Keys.Contains("folderName") ? (string)data["folderName"] : string.Empty;
            levelData.width = (int)data["width"];
            levelData.height = (int)data["height"];
            levelData.turnsLimit = (int)data["turnsLimit"];

            // An absent refillCheatValues becomes the string "0", not null.
            if (data.Keys.Contains("refillCheatValues"))
            {
                levelData.refillCheatValues = (string)data["refillCheatValues"];
            }
            else
            {
                levelData.refillCheatValues = "0";
            }

            //parse tiles
            JsonData tilesData = data["tiles"];
            List<TileData> tileData = new List<TileData>();
            for (int i = 0; i < tilesData.Count; i++)
            {
                JsonData tData = tilesData[i];
                // x, y and value are required for each tile. blocker and spawn default to 0 and
                // prob defaults to 100, which matches TileData's own initializer.
                TileData dataChunk = new TileData((int)tData["x"], (int)tData["y"], (int)tData["value"]);

                dataChunk.blocker = tData.Keys.Contains("blocker") ? (int)tData["blocker"] : 0;
                dataChunk.prob = tData.Keys.Contains("prob") ? (int)tData["prob"] : 100;
                dataChunk.spawn = tData.Keys.Contains("spawn") ? (int)tData["spawn"] : 0;

                tileData.Add(dataChunk);
            }
            levelData.tiles = tileData.ToArray();

            JsonData possibilitiesData = data["possibilities"];
            // The values are copied as JSON ints and then padded with 100 up to PIECE_COUNT, so
            // [50, 80] becomes [50, 80, 100, 100, 100, 100, 100]. An array longer than PIECE_COUNT
            // is kept at its full length.
            List<int> possibilitiesDataList = new List<int>();
            for (int i = 0; i < possibilitiesData.Count; i++)
            {
                possibilitiesDataList.Add((int)possibilitiesData[i]);
            }

            //fill possibilities with default values (incase array has < required length)
            while (possibilitiesDataList.Count < LevelData.PIECE_COUNT)
            {
                possibilitiesDataList.Add(100);
            }

            levelData.possibilities = possibilitiesDataList.ToArray();

            // Win-condition types and values become 0 when their keys are absent.
            levelData.mainWinConditionType01 = data.Keys.Contains("mainWinConditionType01") ? (int)data["mainWinConditionType01"] : 0;
            levelData.mainWinConditionType02 = data.Keys.Contains("mainWinConditionType02") ? (int)data["mainWinConditionType02"] : 0;

            levelData.mainWinConditionValue01 = data.Keys.Contains("mainWinConditionValue01") ? (int)data["mainWinConditionValue01"] : 0;
            levelData.mainWinConditionValue02 = data.Keys.Contains("mainWinConditionValue02") ? (int)data["mainWinConditionValue02"] : 0;

            levelData.secondWinConditionType01 = data.Keys.Contains("secondWinConditionType01") ? (int)data["secondWinConditionType01"] : 0;
            levelData.secondWinConditionType02 = data.Keys.Contains("secondWinConditionType02") ? (int)data["secondWinConditionType02"] : 0;

            levelData.secondWinConditionValue01 = data.Keys.Contains("secondWinConditionValue01") ? (int)data["secondWinConditionValue01"] : 0;
            levelData.secondWinConditionValue02 = data.Keys.Contains("secondWinConditionValue02") ? (int)data["secondWinConditionValue02"] : 0;

            levelData.firefliesActive = data.Keys.Contains("firefliesActive") ? (bool)data["firefliesActive"] : false;
            levelData.firefliesMinValue = data.Keys.Contains("firefliesMinValue") ? (int)data["firefliesMinValue"] : 0;
            levelData.firefliesMaxValue = data.Keys.Contains("firefliesMaxValue") ? (int)data["firefliesMaxValue"] : 0;

            levelData.lizardsActive = data.Keys.Contains("lizardsActive") ? (bool)data["lizardsActive"] : false;
            levelData.lizardsMinValue = data.Keys.Contains("lizardsMinValue") ? (int)data["lizardsMinValue"] : 0;
            levelData.lizardsMaxValue = data.Keys.Contains("lizardsMaxValue") ? (int)data["lizardsMaxValue"] : 0;

            levelData.medallionActive = data.Keys.Contains("medallionActive") ? (bool)data["medallionActive"] : false;

            // For the flag arrays, an absent key gives seven true values, and a present but short
            // array is padded with true by ConvertToBoolArray. Any trailing entries the file does
            // not list are therefore always true.
            if (data.Keys.Contains("firefliesSpawnColors"))
            {
                levelData.firefliesSpawnColors = ConvertToBoolArray(data["firefliesSpawnColors"], LevelData.PIECE_COUNT);
            }
            else
            {
                levelData.firefliesSpawnColors = new bool[] { true, true, true, true, true, true, true };
            }

            if (data.Keys.Contains("lizardsSpawnColors"))
            {
                levelData.lizardsSpawnColors = ConvertToBoolArray(data["lizardsSpawnColors"], LevelData.PIECE_COUNT);
            }
            else
            {
                levelData.lizardsSpawnColors = new bool[] { true, true, true, true, true, true, true };
            }


            levelData.marksButtonsActive = data.Keys.Contains("marksButtonsActive") ? (bool)data["marksButtonsActive"] : false;
            levelData.marksButtonsMinValue = data.Keys.Contains("marksButtonsMinValue") ? (int)data["marksButtonsMinValue"] : 0;
            levelData.marksButtonsMaxValue = data.Keys.Contains("marksButtonsMaxValue") ? (int)data["marksButtonsMaxValue"] : 0;

            if (data.Keys.Contains("marksButtonsSpawnColors"))
            {
                levelData.marksButtonsSpawnColors = ConvertToBoolArray(data["marksButtonsSpawnColors"], LevelData.PIECE_COUNT);
            }
            else
            {
                levelData.marksButtonsSpawnColors = new bool[] { true, true, true, true, true, true, true };
            }

            levelData.forestPassCount = data.Keys.Contains("forestPassCount") ? (int)data["forestPassCount"] : 0;

            levelData.lastMoveBonusCount = data.Keys.Contains("lastMoveBonusCount") ? (int)data["lastMoveBonusCount"] : 0;
            levelData.lastMoveBonusTypes = data.Keys.Contains("lastMoveBonusTypes") ? (string)data["lastMoveBonusTypes"] : string.Empty;
            levelData.lastMoveCyclesMin = data.Keys.Contains("lastMoveCyclesMin") ? (int)data["lastMoveCyclesMin"] : 0;
            levelData.lastMoveCyclesMax = data.Keys.Contains("lastMoveCyclesMax") ? (int)data["lastMoveCyclesMax"] : 0;
            levelData.bonusPermitted = data.Keys.Contains("bonusPermitted") ? (bool)data["bonusPermitted"] : true;

            // Defaults to PIECE_COUNT, which is one past the last index 0–6 of the seven-entry
            // per-piece arrays.
            levelData.medallionStartColor = data.Keys.Contains("medallionStartColor") ? (int)data["medallionStartColor"] : LevelData.PIECE_COUNT;

            levelData.diaryText = data.Keys.Contains("diaryText") ? (string)data["diaryText"] : string.Empty;

            levelData.boostersAvailable = data.Keys.Contains("boostersAvailable") ? (bool)data["boostersAvailable"] : true;
            levelData.inventoryAvailable = data.Keys.Contains("inventoryAvailable") ? (bool)data["inventoryAvailable"] : true;
            // Becomes -1 when absent, the same value LevelData is initialized with.
            levelData.DustCostPerTurn = data.Keys.Contains("DustCostPerTurn") ? (int)data["DustCostPerTurn"] : -1;


            if (data.Keys.Contains("medallionColors"))
            {
                levelData.medallionColors = ConvertToBoolArray(data["medallionColors"], LevelData.PIECE_COUNT);
            }
            else
            {
                levelData.medallionColors = new bool[] { true, true, true, true, true, true, true };
            }

            // These are stored as strings, and become "2.5" and "1.0" when the keys are missing.
            levelData.RefillDeviatMax = data.Keys.Contains("RefillDeviatMax") ? (string)data["RefillDeviatMax"] : "2.5";
            levelData.RefillDeviatMultiplier = data.Keys.Contains("RefillDeviatMultiplier") ? (string)data["RefillDeviatMultiplier"] : "1.0";

            // The JSON list replaces the default only when it has exactly 70 entries. Any other
            // count, shorter or longer, is discarded in favour of the full built-in table, and no
            // entries are merged.
            if (data.Keys.Contains("RefillConfigItems") && data["RefillConfigItems"].Count == 70)
            {
                levelData.RefillConfigItems = ConvertToStringArray(data["RefillConfigItems"]);
            }
            else
            {
                // Five blocks of 14 strings each, 70 in total, which is the count the check above
                // requires. All blocks follow the same layout and differ only in their first
                // entry.
                levelData.RefillConfigItems = new string[] { 
                    "1",
                        "0.5", "1.5",
                        "10",
                        "10", "10", "10",
                        "50", "50",
                        "100", "100", "100", "100",
                        "1",
                    "5",
                        "0.5", "1.5",
                        "10", "10", "10", "10",
                        "50", "50",
                        "100", "100", "100", "100",
                        "1",
                    "10",
                        "0.5", "1.5",
                        "10", "10", "10", "10",
                        "50", "50",
                        "100", "100", "100", "100",
                        "1",
                    "15",
                        "0.5", "1.5",
                        "10", "10", "10", "10",
                        "50", "50",
                        "100", "100", "100", "100",
                        "1",
                    "20",
                        "0.5", "1.5",
                        "10", "10", "10", "10",
                        "50", "50",
                        "100", "100", "100", "100",
                        "1"
                };
            }

            return levelData;
        }

        /// <summary>
        /// Copies each element as a bool, then appends true until minSize is reached; longer input
        /// is never trimmed. With minSize 7, [false] gives [false, true, true, true, true, true,
        /// true], and an empty array gives seven true values.
        /// </summary>
        protected static bool[] ConvertToBoolArray(JsonData boolValuesArr, int minSize)
        {
            List<bool> boolList = new List<bool>();
            for (int i = 0; i < boolValuesArr.Count; i++)
            {
                boolList.Add((bool)boolValuesArr[i]);
            }

            while (boolList.Count < minSize)
            {
                boolList.Add(true); //true by default
            }

            return boolList.ToArray();
        }

        /// <summary>
        /// Each element is cast to string, so the JSON entries must be quoted strings even when
        /// they hold numbers.
        /// </summary>
        protected static string[] ConvertToStringArray(JsonData arr)
        {
            List<string> result = new List<string>();
            for (int i = 0; i < arr.Count; i++)
            {
                result.Add((string)arr[i]);
            }

            return result.ToArray();
        }

        /// <summary>
        /// width, height, startX, startY and tiles are required, and each tile carries only x, y
        /// and value.
        /// </summary>
        public static MistyWayData ParseMistFromJSon(string rawText)
        {
            JsonData data = JsonMapper.ToObject(rawText);
            MistyWayData wayData = new MistyWayData();

            wayData.width = (int)data["width"];
            wayData.height = (int)data["height"];
            wayData.startX = (int)data["startX"];
            wayData.startY = (int)data["startY"];

            //tiles
            JsonData tilesData = data["tiles"];
            List<MistyTileData> mistTilesData = new List<MistyTileData>();
            for (int i = 0; i < tilesData.Count; i++)
            {
                JsonData tData = tilesData[i];
                MistyTileData dataChunk = new MistyTileData((int)tData["x"], (int)tData["y"], (int)tData["value"]);

                mistTilesData.Add(dataChunk);
            }

            wayData.tiles = mistTilesData.ToArray();

            //props
            if (data.Keys.Contains("props"))
            {
                JsonData propsData = data["props"];
                List<MistyTileProps> propsDataChunks = new List<MistyTileProps>();
                for (int i = 0; i < propsData.Count; i++)
                {
                    JsonData tData = propsData[i];
                    MistyTileProps dataChunk = new MistyTileProps((int)tData["x"], (int)tData["y"]);

                    // Within each prop only levelId is optional and defaults to 0. levelName,
                    // decorType and crystalReward are read without a guard.
                    dataChunk.levelId = tData.Keys.Contains("levelId") ? (int)tData["levelId"] : 0;
                    dataChunk.levelName = (string)tData["levelName"];
                    dataChunk.decorType = (int)tData["decorType"];
                    dataChunk.crystalReward = (int)tData["crystalReward"];
                    
                    propsDataChunks.Add(dataChunk);
                }

                wayData.props = propsDataChunks.ToArray();
            }
            else
            {
                // Without a props key the result gets an empty array, so callers never see null
                // here.
                wayData.props = new MistyTileProps[0];
            }

            return wayData;
        }

        /// <summary>
        /// clientExePath and clientDataPath are both read without a guard, so the editor config
        /// JSON must define both.
        /// </summary>
        public static EditorConfig ConvertToEditorConfigJson(string rawText)
        {
            JsonData data = JsonMapper.ToObject(rawText);
            EditorConfig config = new EditorConfig()
            {
                clientExePath = (string)data["clientExePath"],
                clientDataPath = (string)data["clientDataPath"]
            };
            return config;
        }

        /// <summary>
        /// Reads value as three decimal flags from the top down, subtracting 100 and then 10 once
        /// each when that flag is set. 110 gives [true, true, false] and 11 gives [false, true,
        /// true]. 5 gives [false, false, true] because the last test is value &gt;= 1 rather than
        /// an exact 1. Zero or a negative value gives all false.
        /// </summary>
        public static bool[] ParseSpawnInfo(int value)
        {
            bool[] spawnInfoColumns = new bool[] { false, false, false };

            if (value >= 100)
            {
                spawnInfoColumns[0] = true;
                value -= 100;
            }

            if (value >= 10)
            {
                spawnInfoColumns[1] = true;
                value -= 10;
            }

            if (value >= 1)
            {
                spawnInfoColumns[2] = true;
            }

            return spawnInfoColumns;
        }
    }

    /// <summary>
    /// Holds the two paths that ConvertToEditorConfigJson reads from the editor config JSON.
    /// </summary>
    public class EditorConfig
    {
        public string clientExePath;
        public string clientDataPath;
        public EditorConfig() {}
    }
}
