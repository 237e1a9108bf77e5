/*
 * Turns map.json into a MapStructure of locations and levels keyed by id, with lookup helpers used
 * by the map screen and controller. Each location carries its unlock star threshold, mist map name
 * and clip name. Each level carries its location, file name, block number and medallion options,
 * and falls back to the location's medallion values when it omits them.
 */
using System.Collections.Generic;
using LitJson;
using MysteryGeneral;

namespace MysteryMatch
{
    public class MysLocationInfo
    {
        public int LocationId;
        public int StarsToUnlock;
        /// <summary>
        /// Parsing never sets this; MapController counts open levels into it.
        /// </summary>
        public int OpenLevelsCount;
        public string ClipName;
        public string MistyWayName;

        public MysLocationInfo(int locationId)
        {
            LocationId = locationId;
        }
    }

    public class MapJsonHelper
    {        
        /// <summary>
        /// Parses map.json. Each location needs locationId and levels, and each level needs
        /// levelId, fileName and blockNo; mist, finalClip, starsToUnlock, defaultMedallion and
        /// allowedMedallions are optional.
        /// </summary>
        public static MapStructure ParseMapStructureData(string rawText)
        {
            JsonData mapData = JsonMapper.ToObject(rawText);            
            MapStructure map = new MapStructure();

            JsonData locationsData = mapData["locations"];
            for (int i = 0; i < locationsData.Count; i++)
            {
                JsonData locationData = locationsData[i];
                int locationId = (int)locationData["locationId"];
                Utils.MyLog.AddLog("LOCATION " + locationId);
                // A repeated locationId returns the existing entry, so the later entry's fields
                // overwrite the earlier ones while their levels accumulate.
                MysLocationInfo locInfo = map.AddLocation(locationId);
                locInfo.MistyWayName = locationData.Keys.Contains("mist") ? (string)locationData["mist"] : null;
                locInfo.ClipName = locationData.Keys.Contains("finalClip") ? (string)locationData["finalClip"] : null;
                locInfo.StarsToUnlock = locationData.Keys.Contains("starsToUnlock") ? (int)locationData["starsToUnlock"] : 0;
                int defaultMedallion = locationData.Keys.Contains("defaultMedallion") ? (int)locationData["defaultMedallion"] : 111;
                // The medallions (item type ids) the level popup offers; a level's list overrides
                // the location one, and none means null (nothing to pick).
                int[] allowedMedallions = locationData.Keys.Contains("allowedMedallions") ? PlayerProfile.GetArrayInt(locationData, "allowedMedallions") : null;

                JsonData locLevels = locationData["levels"];                
                for (int j = 0; j < locLevels.Count; j++)
                {
                    JsonData levelData = locLevels[j];
                    Utils.MyLog.AddLog("LEVEL -- " + (int)levelData["levelId"] + " : " + (string)levelData["fileName"]);

                    MapLevelInfo mapLevelInfo = new MapLevelInfo();
                    mapLevelInfo.LocationId = locationId;
                    mapLevelInfo.LevelId = (int)levelData["levelId"];
                    mapLevelInfo.LevelName = (string)levelData["fileName"];
                    mapLevelInfo.BlockNo = (int)levelData["blockNo"];
                    // Every level starts at zero stars; MapController later overwrites this from
                    // the profile.
                    mapLevelInfo.LevelState = MapLevelInfo.ProgressState.ZERO_STAR;
                    mapLevelInfo.Avaliable = true;
                    // A level's own defaultMedallion wins; otherwise it takes the location's
                    // value, which itself falls back to 111 when absent.
                    mapLevelInfo.DefaultMedallionType = levelData.Keys.Contains("defaultMedallion") ? (int) levelData["defaultMedallion"] : defaultMedallion;
                    // Levels without their own list share the location's array instance.
                    mapLevelInfo.AllowedMedallions = levelData.Keys.Contains("allowedMedallions") ? PlayerProfile.GetArrayInt(levelData, "allowedMedallions") : allowedMedallions;

                    // A duplicate levelId replaces the earlier level.
                    map.AddLevel(mapLevelInfo);
                }
            }

            return map;
        }
    }

    public class MapStructure
    {
        public readonly Dictionary<int, MysLocationInfo> Locations = new Dictionary<int, MysLocationInfo>();

        public Dictionary<int, MapLevelInfo> Levels = new Dictionary<int, MapLevelInfo>();

        public MapStructure()
        {            
            Locations.Clear();
            Levels.Clear();
        }

        public MysLocationInfo AddLocation(int locationId)
        {
            MysLocationInfo newLocInfo = GetLocationInfo(locationId);
            if (newLocInfo == null)
            {
                newLocInfo = new MysLocationInfo(locationId);
                Locations[locationId] = newLocInfo;
            }

            return newLocInfo;
        }

        public MysLocationInfo GetLocationInfo(int locationId)
        {
            MysLocationInfo locInfo = null;
            if (Locations.TryGetValue(locationId, out locInfo))
                return locInfo;

            return null;
        }

        public void AddLevel(MapLevelInfo levelInfo)
        {
            Levels[levelInfo.LevelId] = levelInfo;
        }

        public string GetMistyWayByLocId(int locId)
        {
            MysLocationInfo locInfo = GetLocationInfo(locId);

            return (locInfo != null) ? locInfo.MistyWayName : null;
        }

        public string GetClipNameByLocId(int locId)
        {
            MysLocationInfo locInfo = GetLocationInfo(locId);

            return (locInfo != null) ? locInfo.ClipName : null;
        }

        public MapLevelInfo GetMapLevelInfo(int levelId)
        {
            MapLevelInfo levelInfo = null;
            if (Levels.TryGetValue(levelId, out levelInfo))
                return levelInfo;

            return null;
        }

        /// <summary>
        /// Linear search by file name; returns 0 when no level matches, and with duplicate names
        /// returns whichever match the dictionary yields first.
        /// </summary>
        public int TryToFindLevelIdByLevelName(string levelName)
        {
            foreach (var pair in Levels)
            {
                if (pair.Value.LevelName == levelName)
                {
                    return pair.Key;
                }
            }

            return 0;
        }

        /// <summary>
        /// True when no level in the same location has a higher id; an unknown id gives false.
        /// Example: in a location with levels 4, 5 and 6, only 6 is the last.
        /// </summary>
        public bool IsLastLocationLevel(int levelId)
        {
            MapLevelInfo levelInfo = GetMapLevelInfo(levelId);
            if (levelInfo == null)
            {
                return false;
            }

            int locationId = levelInfo.LocationId;
            foreach (var pair in Levels)
            {
                if ( (pair.Value.LocationId == locationId) && (pair.Value.LevelId > levelId))
                {
                    return false;
                }
            }

            return true;
        }        
    }
}
