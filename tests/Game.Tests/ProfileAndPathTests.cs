/*
 * Tests check that a player profile survives a round trip through a JSON string kept in
 * PlayerPrefs. They also check that an empty save gives defaults, that dust is clamped, and that a
 * save missing required keys is refused. The last test runs the A* search on a small text grid and
 * expects a detour around walls, or an empty path when none exists.
 */
using System.Collections.Generic;
using MysteryMatch;
using Pathfinder;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ProfileAndPathTests : EngineTestBase
    {
        [Fact]
        public void ProfileSurvivesSaveAndRestart()
        {
            PlayerProfile profile = new PlayerProfile();
            // An empty string yields the default profile.
            profile.LoadFromString(string.Empty);
            Assert.Equal(new[] { 0, 4, 3 }, profile.ProfileData.activeSlotsItems);
            Assert.Equal(1, profile.ProfileData.mapLocationId);

            int dustSeen = -1;
            profile.OnDustValueChanged += v => dustSeen = v;
            // AddDust returns the new total, held between 0 and 9999999, and the event receives
            // that clamped value.
            Assert.Equal(0, profile.AddDust(-50));
            Assert.Equal(9999999, profile.AddDust(20000000));
            Assert.Equal(9999999, dustSeen);
            profile.AddCrystals(3);
            profile.SetLevelProgress(5, 3);
            profile.SetLevelProgress(7, 2);
            profile.SetTutorialCompletion(5);
            // Slot 1 takes TORNADO with count 2, which the reloaded arrays show at position 1.
            profile.SetActiveSlot(1, (int)ItemType.TORNADO, 2);
            profile.SetActiveSlot(3, (int)ItemType.CLAW, 9);
            profile.AddSaveSlotItem(ItemType.GOLD_CLAW, 4);
            profile.SetMapLocationId(2);
            PlayerPrefs.SetString("PlayerProfile", profile.ToJsonString());

            // A restart of the engine drops everything but the files.
            FrameLoop.Reset();
            PlayerProfile loaded = new PlayerProfile();
            loaded.LoadFromString(PlayerPrefs.GetString("PlayerProfile"));

            Assert.Equal(9999999, loaded.ProfileData.dustValue);
            Assert.Equal(3, loaded.ProfileData.crystalsValue);
            Assert.Equal(3, loaded.GetLevelProgress(5));
            Assert.Equal(2, loaded.GetLevelProgress(7));
            Assert.Equal(0, loaded.GetLevelProgress(6));
            // The highest level id with saved progress, 7, not how many levels were saved.
            Assert.Equal(7, loaded.MaxSavedLevelId);
            Assert.True(loaded.IsTutorialCompleted(5));
            Assert.False(loaded.IsTutorialCompleted(7));
            Assert.Equal(new[] { 0, 3, 3 }, loaded.ProfileData.activeSlotsItems);
            Assert.Equal(new[] { 1, 2, 1 }, loaded.ProfileData.activeSlotsCounts);
            Assert.Equal(new[] { (int)ItemType.GOLD_CLAW }, loaded.ProfileData.saveSlotsItems);
            Assert.Equal(2, loaded.ProfileData.mapLocationId);
        }

        [Fact]
        public void ProfileWithoutRequiredKeysIsRefused()
        {
            PlayerProfile profile = new PlayerProfile();
            // A JSON without the required keys throws rather than filling in defaults.
            Assert.Throws<KeyNotFoundException>(() => profile.LoadFromString("{\"crystalsValue\":1}"));
        }

        /// <summary>
        /// Rows are indexed by y and characters by x; only '.' is open, and anything off the grid
        /// is blocked. Every step costs 10.
        /// </summary>
        private class GridMap : IMapDataProvider
        {
            private readonly string[] mRows;

            public GridMap(params string[] rows)
            {
                mRows = rows;
            }

            public int getCostBetweenNodes(Position2D a, Position2D b) { return 10; }

            public bool isNodeAvailable(int x, int y)
            {
                return y >= 0 && y < mRows.Length && x >= 0 && x < mRows[y].Length && mRows[y][x] == '.';
            }

            /// <summary>
            /// Width comes from the first row, so all rows are expected to be that long.
            /// </summary>
            public int getMapSizeX() { return mRows[0].Length; }

            public bool allowDiagonalMove() { return false; }
        }

        [Fact]
        public void AStarFindsTheWayAroundWallsAndNoneWhenBlocked()
        {
            var open = new GridMap("...", "##.", "...");
            LinkedList<Position2D> path = new AStar(new Position2D(0, 0), new Position2D(0, 2), open).buildPath();
            var steps = new List<string>();
            foreach (Position2D p in path)
                steps.Add(p.ToString());
            // The path leaves out the start and ends at the goal; with no diagonal moves, the
            // walls at (0; 1) and (1; 1) force the detour through column 2.
            Assert.Equal(new[] { "(1; 0)", "(2; 0)", "(2; 1)", "(2; 2)", "(1; 2)", "(0; 2)" }, steps);

            var walled = new GridMap("...", "###", "...");
            // A full wall row makes the goal unreachable, and the result is an empty list rather
            // than null.
            Assert.Empty(new AStar(new Position2D(0, 0), new Position2D(0, 2), walled).buildPath());
        }
    }
}
