/*
 * Fixed names of the config, map, items and forces JSON files, plus the extension used for level
 * files.
 */
namespace MysteryGeneral
{
    public class FileContentParams
    {
        public const string LEVEL_FILE_EXTENSION = ".json";
        public const string CONFIG_FILE_NAME = "config.json";
        public const string MAP_FILE_NAME = "map.json";
        public const string ITEMS_FILE_NAME = "items.json";
        public const string FORCES_FILE_NAME = "forces.json";
    }
}
