/*
 * Reads the game's data files through FileRoutines.LoadTextFromExistentSource and parses them with
 * MyJsonHelper, MapJsonHelper and ItemTypesJsonHelper, the same pairing the screens use. Each test
 * writes its file with WriteDataFile first (except the shipped config, which is read from
 * StreamingAssets), then loads it by the same path and checks the parsed fields. The tests cover
 * which keys are required, which ones take defaults when missing, and what comes back for absent
 * files or unknown ids.
 */
using System.Collections.Generic;
using System.IO;
using MysteryGeneral;
using MysteryMatch;
using ToolBox;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game's data files, read through FileRoutines and its own parsers as the screens do.
    /// </summary>
    public class DataFilesTests : EngineTestBase
    {
        [Fact]
        public void ShippedConfigIsReadAndMissingKeysKeepTheirDefaults()
        {
            // Points the engine at the StreamingAssets copy beside the test assembly, so that the
            // shipped config.json is the one read.
            Application.streamingAssetsPath = Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets");
            GameConfig shipped = MyJsonHelper.ConvertToConfigJson(FileRoutines.LoadTextFromExistentSource("/config.json"));
            Assert.StartsWith("0.1;", shipped.collapseTimeValues);
            Assert.Equal("EN", shipped.Lang);
            Assert.Equal(1000, shipped.RoundMenuBackDurationMillis);

            // Only three keys are given; the asserts after the first two show the default values
            // that the others take.
            GameConfig minimal = MyJsonHelper.ConvertToConfigJson("{\"collapseTimeValues\":\"0.1\",\"Lang\":\"ru\",\"ShowDebugControls\":true}");
            Assert.Equal("ru", minimal.Lang);
            Assert.True(minimal.ShowDebugControls);
            Assert.Equal(5, minimal.ThreeComboReward);
            Assert.Equal(300, minimal.ReshuffleMoveTimeMillis);
            Assert.Equal("0.5", minimal.MusicMaxVolume);

            // Unlike the other keys, collapseTimeValues is required: a config without it throws.
            Assert.Throws<KeyNotFoundException>(() => MyJsonHelper.ConvertToConfigJson("{\"Lang\":\"EN\"}"));
        }

        [Fact]
        public void LevelFileIsParsedWithPaddingAndDefaults()
        {
            WriteDataFile("/Levels/001.json", "{\"levelName\":\"001\",\"width\":2,\"height\":2,\"turnsLimit\":10," +
                "\"possibilities\":[100,0,50],\"medallionColors\":[false]," +
                "\"tiles\":[{\"x\":0,\"y\":0,\"value\":3,\"blocker\":1,\"spawn\":110},{\"x\":1,\"y\":0,\"value\":7,\"prob\":40}]}");

            LevelData level = MyJsonHelper.ParseLevelData(FileRoutines.LoadTextFromExistentSource("/Levels/001.json"));

            Assert.Equal("001", level.levelName);
            // Three possibilities are given and the rest are padded with 100, up to seven entries.
            Assert.Equal(new[] { 100, 0, 50, 100, 100, 100, 100 }, level.possibilities);
            Assert.Equal(2, level.tiles.Length);
            Assert.Equal(1, level.tiles[0].blocker);
            // A tile without "prob" gets 100.
            Assert.Equal(100, level.tiles[0].prob);
            Assert.Equal(40, level.tiles[1].prob);
            // Spawn 110 is read digit by digit into true, true, false.
            Assert.Equal(new[] { true, true, false }, MyJsonHelper.ParseSpawnInfo(level.tiles[0].spawn));
            // The single given colour is kept, and the list is padded with true up to seven
            // entries.
            Assert.Equal(new[] { false, true, true, true, true, true, true }, level.medallionColors);
            Assert.Equal(LevelData.PIECE_COUNT, level.medallionStartColor);
            Assert.Equal(-1, level.DustCostPerTurn);
            Assert.Equal("0", level.refillCheatValues);
            // The refill items get 70 entries even though the file has no such key.
            Assert.Equal(70, level.RefillConfigItems.Length);
            Assert.True(level.boostersAvailable);
        }

        [Fact]
        public void LevelFileWithoutTilesOrWrongTypesIsRefused()
        {
            // A level with no tiles key is refused with KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => MyJsonHelper.ParseLevelData("{\"levelName\":\"1\",\"width\":1,\"height\":1,\"turnsLimit\":1,\"possibilities\":[]}"));
            // A numeric levelName fails the cast to string.
            Assert.Throws<System.InvalidCastException>(() => MyJsonHelper.ParseLevelData("{\"levelName\":1,\"width\":1,\"height\":1,\"turnsLimit\":1,\"possibilities\":[],\"tiles\":[]}"));
            // A missing file gives null rather than an exception.
            Assert.Null(FileRoutines.LoadTextFromExistentSource("/Levels/404.json"));
        }

        [Fact]
        public void MistyWayFileIsParsed()
        {
            WriteDataFile("/Mists/mist01.json", "{\"width\":3,\"height\":1,\"startX\":0,\"startY\":0," +
                "\"tiles\":[{\"x\":0,\"y\":0,\"value\":1},{\"x\":1,\"y\":0,\"value\":1},{\"x\":2,\"y\":0,\"value\":2}]," +
                "\"props\":[{\"x\":2,\"y\":0,\"levelId\":101,\"levelName\":\"m101\",\"decorType\":1,\"crystalReward\":3}]}");
            WriteDataFile("/Mists/mist02.json", "{\"width\":1,\"height\":1,\"startX\":0,\"startY\":0,\"tiles\":[]}");

            MistyWayData way = MyJsonHelper.ParseMistFromJSon(FileRoutines.LoadTextFromExistentSource("/Mists/mist01.json"));
            Assert.Equal(3, way.tiles.Length);
            Assert.Equal(2, way.tiles[2].value);
            Assert.Single(way.props);
            Assert.Equal("m101", way.props[0].levelName);
            Assert.Equal(101, way.props[0].levelId);

            MistyWayData bare = MyJsonHelper.ParseMistFromJSon(FileRoutines.LoadTextFromExistentSource("/Mists/mist02.json"));
            // A mist without a props key gives an empty array, not null.
            Assert.Empty(bare.props);
        }

        [Fact]
        public void MapFileGivesLocationsAndLevels()
        {
            WriteDataFile("/map.json", "{\"locations\":[" +
                "{\"locationId\":1,\"defaultMedallion\":20,\"levels\":[{\"levelId\":1,\"fileName\":\"001\",\"blockNo\":1},{\"levelId\":2,\"fileName\":\"002\",\"blockNo\":1,\"defaultMedallion\":21}]}," +
                "{\"locationId\":2,\"starsToUnlock\":4,\"mist\":\"mist01\",\"finalClip\":\"c02\",\"levels\":[{\"levelId\":3,\"fileName\":\"003\",\"blockNo\":2}]}]}");

            MapStructure map = MapJsonHelper.ParseMapStructureData(FileRoutines.LoadTextFromExistentSource("/map.json"));

            Assert.Equal(2, map.Locations.Count);
            Assert.Equal(4, map.GetLocationInfo(2).StarsToUnlock);
            Assert.Equal("mist01", map.GetMistyWayByLocId(2));
            Assert.Null(map.GetMistyWayByLocId(1));
            Assert.Equal("c02", map.GetClipNameByLocId(2));
            // Level 1 takes its location's 20, while level 2's own 21 overrides it.
            Assert.Equal(20, map.GetMapLevelInfo(1).DefaultMedallionType);
            Assert.Equal(21, map.GetMapLevelInfo(2).DefaultMedallionType);
            // Neither level 3 nor its location sets a medallion, so the parser's value of 111 is
            // used.
            Assert.Equal(111, map.GetMapLevelInfo(3).DefaultMedallionType);
            Assert.Equal(3, map.TryToFindLevelIdByLevelName("003"));
            // Level 2 is the last level of location 1. An unknown id such as 99 gives false rather
            // than an error.
            Assert.False(map.IsLastLocationLevel(1));
            Assert.True(map.IsLastLocationLevel(2));
            Assert.False(map.IsLastLocationLevel(99));
        }

        [Fact]
        public void ItemsFileGivesItemTypes()
        {
            WriteDataFile("/items.json", "{\"itemTypes\":[" +
                "{\"itemTypeId\":0,\"itemTypeName\":\"$Claw\",\"stackCount\":3,\"stackPrice\":100,\"shopTab\":1}," +
                "{\"itemTypeId\":7,\"itemTypeName\":\"$LowFoliant\",\"stackCount\":1,\"stackPrice\":50}]}");

            ItemTypesData items = ItemTypesJsonHelper.ParseItemTypesData(FileRoutines.LoadTextFromExistentSource("/items.json"));

            Assert.Equal(2, items.ItemTypes.Count);
            ItemTypeDesc claw = items.GetItemTypeDesc((int)ItemType.CLAW);
            Assert.Equal("$Claw", claw.ItemTypeName);
            Assert.Equal(3, claw.ShopStackAmount);
            Assert.Equal(100, claw.ShopStackPrice);
            Assert.Equal(1, claw.ShopTabType);
            // An item type without a shopTab gets -1.
            Assert.Equal(-1, items.GetItemTypeDesc((int)ItemType.LOW_FOLIANT).ShopTabType);
            // An id that is absent from the file gives null.
            Assert.Null(items.GetItemTypeDesc(5));
        }
    }
}
