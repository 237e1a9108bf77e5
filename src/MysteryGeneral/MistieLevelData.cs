/*
 * Plain data for a grid of 'way' tiles: its size, its start cell, the typed tiles and the per-cell
 * props, all filled by ParseMistFromJSon.
 */
namespace MysteryGeneral
{
    public class MistyTileData //this tile of a way type
    {
        public int x;
        public int y;

        public int value;

        public MistyTileData(int x, int y, int value)
        {
            this.x = x;
            this.y = y;
            this.value = value;
        }
    }


    public class MistyTileProps //specific properties
    {
        public int x;
        public int y;
        public int levelId;
        /// <summary>
        /// Starts as an empty string rather than null, and the parser always overwrites it from the
        /// JSON.
        /// </summary>
        public string levelName = string.Empty;

        public int decorType;
        public int crystalReward;

        public MistyTileProps(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class MistyWayData
    {
        public int width;
        public int height;

        public int startX;
        public int startY;

        public MistyTileData[] tiles;
        /// <summary>
        /// Never null after parsing, because the parser stores an empty array when the JSON has no
        /// props key.
        /// </summary>
        public MistyTileProps[] props;
    }
}
