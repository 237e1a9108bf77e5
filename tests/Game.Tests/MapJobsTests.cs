using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The map's jobs as a player drives them through the host: the map, the ring menu, choosing
    /// and finishing a level, the walk, the misty way, settings and cheats, the older level list.
    /// </summary>
    public class MapJobsTests
    {
        private const string Start = "wait 1;click StartButton;wait 4;";

        /// <summary>Plays the level EasyLevel wrote (it is open on the board) and takes the win.</summary>
        private const string WinEasyLevel = "wait 3;drag \"Tile [2:0]\" \"Tile [2:1]\";wait 12;click WinNextButton;wait 2;";

        /// <summary>
        /// A run whose saved profile has seen the intro, with the level stars given as
        /// "levelId,stars,..." and the avatar at the location.
        /// </summary>
        private static HostRun Seeded(string stars, int location = 1)
        {
            var run = new HostRun();
            string profile = "{\"dustValue\":500,\"crystalsValue\":7,\"activeSlotsItems\":[0,4,3],\"activeSlotsCounts\":[1,1,1],"
                + "\"saveSlotsItems\":[],\"saveSlotsCounts\":[],\"levelsProgress\":[" + stars + "],\"tutorialCompleted\":[10001,1],"
                + "\"mapLocationId\":" + location + ",\"inventoryEnabled\":false}";
            run.SaveProfile(profile);
            return run;
        }

        private static string Prefs(HostRun run)
        {
            return Path.Combine(run.PersistentDir, "PlayerPrefs.json");
        }

        private static JsonElement Profile(HostRun run)
        {
            JsonElement prefs = JsonDocument.Parse(File.ReadAllText(Prefs(run))).RootElement;
            return JsonDocument.Parse(prefs.GetProperty("Strings").GetProperty("PlayerProfile").GetString()).RootElement;
        }

        /// <summary>
        /// In the run's copy of the data, the level becomes a 4x4 board of set runes with two turns
        /// and 1 dust to win: swapping Tile [2:0] and Tile [2:1] lines up three red ones.
        /// </summary>
        private static void EasyLevel(HostRun run, string name)
        {
            string[] rows = { "RRYB", "BVRG", "YGVB", "GYBV" };
            var tiles = new List<string>();
            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 4; x++)
                    tiles.Add("{\"x\":" + x + ",\"y\":" + y + ",\"value\":" + "YBVGR".IndexOf(rows[y][x]) + "}");
            }
            File.WriteAllText(Path.Combine(run.DataDir, "Levels", name + ".json"), "{\"levelName\":\"" + name
                + "\",\"width\":4,\"height\":4,\"turnsLimit\":2,\"possibilities\":[100,100,100,100,100,0,0],"
                + "\"mainWinConditionType01\":1,\"mainWinConditionValue01\":1,\"tiles\":[" + string.Join(",", tiles) + "]}");
        }

        [Fact]
        public void MapShowsTheSavedPlaceLevelStatesAndValues()
        {
            using (HostRun run = Seeded("1,3,2,2,3,2,4,1", 2))
            {
                string screen = run.Play(Start + "print");

                Assert.Contains("AvatarLabel: girl Idle at Location2 Willow Pond", screen);
                Assert.Contains("RoundElement1Label: Level 4 ★☆☆", screen);
                Assert.Contains("RoundElement2Label: Level 5 highlighted ☆☆☆", screen);
                Assert.Contains("RoundElement3Label: Level 6 locked", screen);
                // The first unplayed level's popup opens by itself.
                Assert.Contains("LevelTitle: Level 5", screen);
                Assert.Contains("DustValueText: 500", screen);
                Assert.Contains("CrystalsValueText: 7", screen);
                Assert.Contains("LevelStarsValueText: 8/13", screen);
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void RingMenuClosesAndOpensWithItsAnimation()
        {
            using (HostRun run = Seeded("1,3,2,2,3,2,4,1", 2))
            {
                string[] prints = run.Play(Start + "click RoundMenuButton;print;wait 2;print;click RoundMenuButton;wait 0.2;print;wait 2;print").Split("=== Main");

                Assert.Contains("[RoundElement1] (off)", prints[1]);
                Assert.DoesNotContain("[RoundElement1]", prints[2]);
                // The elements pop in one after another.
                Assert.Contains("[RoundElement3]", prints[3]);
                Assert.DoesNotContain("[RoundElement9]", prints[3]);
                Assert.Contains("[RoundElement9]", prints[4]);
                Assert.Contains("RoundElement1Label: Level 4 ★☆☆", prints[4]);
                Assert.Contains("RoundElement3Label: Level 6 locked", prints[4]);
            }
        }

        [Fact]
        public void ChosenLevelShowsItsPopupAndPlaysWithThePickedMedallion()
        {
            using (HostRun run = Seeded("1,3,2,3,3,3,4,2", 2))
            {
                string[] prints = run.Play(Start + "click RoundElement1;wait 0.5;print;click RoundElement2;click MedallionButton;wait 0.5;print;"
                    + "click ForceElement(Clone)_1;click ForceCloseButton;wait 0.5;print;click PlayButton;wait 3;print;"
                    + "click TutorialSkipButton;wait 1;click BoardSettingsButton;wait 0.5;click SettingsExitButton;wait 3;click RoundElement2;wait 0.5;click PlayButton;wait 3;print").Split("=== Main");

                Assert.Contains("LevelTitle: Level 4", prints[1]);
                Assert.Contains("PopUpStars: ★★☆", prints[1]);
                Assert.Contains("LevelTitle: Level 5", prints[2]);
                // Location 2's medallions (map.json), not another location's.
                Assert.Contains("ForceElementLabel: MEDALLION_RUNE", prints[2]);
                Assert.Contains("ForceElementLabel: MEDALLION_FIREFLY", prints[2]);
                Assert.DoesNotContain("MEDALLION_BUTTON", prints[2]);
                Assert.Contains("MedallionIconLabel: medallion MEDALLION_FIREFLY", prints[3]);
                Assert.Contains("GoalMain1Type: SCORE_VIOLET", prints[4]);
                Assert.Contains("MedallionPower: MEDALLION_FIREFLY", prints[4]);
                // Without a pick the level plays with the bag's medallion: none, so the level's own.
                Assert.Contains("MedallionPower: NONE (MEDALLION_RUNE)", prints[5]);
            }
        }

        [Fact]
        public void WonLastLevelIsSavedAndTheAvatarMovesOnAfterTheClip()
        {
            using (HostRun run = Seeded("1,3,2,3,3,1"))
            {
                run.SetConfig();
                EasyLevel(run, "003");
                string[] prints = run.Play(Start + "click RoundElement3;wait 0.5;click PlayButton;" + WinEasyLevel
                    + "print;mousedown;wait 2;mouseup;wait 5;print").Split("=== Main");

                Assert.Contains("Video: b02", prints[1]);
                Assert.Contains("AvatarLabel: girl Idle at Location2 Willow Pond", prints[2]);
                Assert.Contains("RoundElement1Label: Level 4 highlighted ☆☆☆", prints[2]);
                Assert.Contains("LevelStarsValueText: 9/13", prints[2]);
                Assert.Equal("[1,3,2,3,3,3]", Profile(run).GetProperty("levelsProgress").GetRawText());
                Assert.Equal(2, Profile(run).GetProperty("mapLocationId").GetInt32());

                // On the next start the finished location is known: its map tutorial shows.
                File.WriteAllText(Path.Combine(run.DataDir, "Tutorial", "map002.json"), "{\"TutorialID\":203,\"TypeTutorial\":\"TUTORIAL_IN_MAP\","
                    + "\"MapShopType\":\"AFTER_BLOCK_COMPLETE\",\"NumberCompleteBlock\":1,\"Filling\":[{\"TurnNumber\":1,\"Tooltips\":"
                    + "[{\"PriorityId\":1,\"TypePosition\":\"CENTER\",\"DescText\":\"Old Garden done\",\"MessageText\":\"0\"}]}]}");
                Assert.Contains("TooltipTitle: Old Garden done", run.Play(Start + "print"));
            }
        }

        [Fact]
        public void AvatarWalksToAnOpenLocationOnly()
        {
            using (HostRun run = Seeded("1,3,2,3,3,3,4,3,5,3,6,3"))
            {
                string screen = run.Play(Start + "click Location5;click Location4;wait 0.3;print;click Location3;wait 0.85;print;wait 1.6;print;wait 3;print");
                string[] prints = screen.Split("=== Main");

                Assert.Contains("FloatingText(Clone): This place is not open yet: 21 Stars needed", prints[1]);
                Assert.Matches("(?m)^FloatingText\\(Clone\\): This place is not open yet$", prints[1]);
                Assert.Contains("AvatarLabel: girl Right_walk on the way", prints[2]);
                Assert.Contains("[RoundMenuButton] (off)", prints[2]);
                Assert.DoesNotContain("[RoundElement1]", prints[2]);
                // Willow Pond lights up as the avatar passes it.
                Assert.Matches("Location2Label: Willow Pond \\(NotSelected \\d+%, Selected \\d+%\\)", prints[3]);
                Assert.Contains("Location3Label: Mill (Selected)", prints[3]);
                Assert.Contains("AvatarLabel: girl Idle at Location3 Mill", prints[4]);
                Assert.Contains("Location3Label: Mill (Active)", prints[4]);
                Assert.Contains("RoundElement1Label: Level 7 highlighted ☆☆☆", prints[4]);
                // Location 3 has two levels: the third slot keeps nothing of location 2.
                Assert.Contains("RoundElement3Label: no level", prints[4]);
                Assert.Equal(3, Profile(run).GetProperty("mapLocationId").GetInt32());

                // Up from location 5 to 6 the avatar walks away from the viewer.
                using (HostRun up = Seeded("1,2,2,2,3,2,4,2,5,2,6,2,7,2,8,2,9,2,10,2,11,2,12,2,13,2", 5))
                {
                    string[] upPrints = up.Play(Start + "click Location6;wait 0.6;print;wait 1.5;click Location5;wait 1;print").Split("=== Main");
                    Assert.Contains("AvatarLabel: girl Back_walk", upPrints[1]);
                    // Back while the ring still opens: the opening stops, no popup shows on the way.
                    Assert.Contains("AvatarLabel: girl Front_walk on the way", upPrints[2]);
                    Assert.DoesNotContain("LevelTitle", upPrints[2]);
                }
            }
        }

        [Fact]
        public void MistyWayWalksTheRoadsAndOpensAndMarksItsLevel()
        {
            using (HostRun run = Seeded("1,3,2,3"))
            {
                run.SetConfig();
                EasyLevel(run, "m101");
                string[] prints = run.Play(Start + "click MistPortalButton;wait 0.5;click MistMapTile_5_3;click MistMapTile_2_3;wait 0.3;print;"
                    + "wait 1;print;click MistMapTile_3_1;wait 1.5;print;" + WinEasyLevel + "print").Split("=== Main");

                Assert.Contains("FloatingText(Clone): Дороги нет", prints[1]);
                Assert.Contains("MistMapTile_1_1: tile 1,1: road ROAD_11_HORZ <avatar>", prints[1]);
                Assert.Contains("MistMapTile_2_3: tile 2,3: road ROAD_12_VERT <avatar>", prints[2]);
                Assert.Contains("MistMapTile_3_1: tile 3,1: LocationBase level m101 ☆☆☆", prints[2]);
                Assert.Contains("FloatingText(Clone): LoadLevel on MistMap: m101", prints[3]);
                Assert.Contains("Board 4x4", prints[3]);
                Assert.Contains("MistMapTile_3_1: tile 3,1: LocationBase level m101 ★★★", prints[4]);
            }
        }

        [Fact]
        public void SettingsAndCheatsOnTheMap()
        {
            using (HostRun run = Seeded("1,3,2,3,3,3,4,3", 2))
            {
                run.SetConfig("\"AndroidFileLogEnabled\": true");
                string[] prints = run.Play(Start + "click SettingsButton;click SoundToggle;click MusicToggle;click OpenLevelsButton;click LanguageRuButton;wait 1;print;"
                    + "key Ctrl+T;click CheatStars2;click CheatAddDust;click CheatCompleteTutorials;click CheatReloadForces;key Ctrl+T;"
                    + "wait 1;print;click RoundElement2;wait 0.5;click PlayButton;wait 3;click BoardSettingsButton;key Ctrl+T;"
                    + "click CheatChargeMedallion;print").Split("=== Main");

                Assert.Contains("RoundElement3Label: Level 6 ☆☆☆", prints[1]);
                Assert.Contains("SoundToggleLabel: Sound off", prints[1]);
                Assert.Contains("DustCaption: Пыль", prints[1]);
                Assert.Contains("DustValueText: 10500", prints[2]);
                Assert.Contains("LevelStarsValueText: 52", prints[2]);
                // The board's settings show what AudioManager got from the map's toggles.
                Assert.Contains("SoundState: SoundOff", prints[3]);
                Assert.Contains("MusicState: MusicOff", prints[3]);
                Assert.Contains("MedallionState: Yellow, charge 1/3", prints[3]);
                // The file log starts after the first load of forces.json, so this is the reload.
                Assert.Contains("ItemForces loaded", File.ReadAllText(Path.Combine(run.PersistentDir, "output.log")));
                Assert.Contains("\"OpenAllLevels\":1", File.ReadAllText(Prefs(run)));
                Assert.True(Profile(run).GetProperty("inventoryEnabled").GetBoolean());
                Assert.EndsWith("22,1,23,1,24,1]", Profile(run).GetProperty("tutorialCompleted").GetRawText());

                string second = run.Play(Start + "click InventoryButton;wait 1;print;click SettingsButton;click ResetProfileButton;print");
                Assert.Contains("BagTitle: Boosters", second);
                Assert.Equal(1, second.Split("=== Main").Length - 1);
                Assert.Equal(string.Empty, run.Errors);
                Assert.DoesNotContain("PlayerProfile", File.ReadAllText(Prefs(run)));
                Assert.DoesNotContain("OpenAllLevels", File.ReadAllText(Prefs(run)));
            }
        }

        [Fact]
        public void LevelListFoldsItsBlockAndTheBriefingStartsTheLevel()
        {
            using (HostRun run = Seeded("1,3,2,3,3,3,4,2", 2))
            {
                run.SetConfig();
                EasyLevel(run, "005");
                // Level 6 lies in the second block, which is filled last.
                string map = Path.Combine(run.DataDir, "map.json");
                File.WriteAllText(map, File.ReadAllText(map).Replace("{\"levelId\": 6, \"fileName\": \"006\", \"blockNo\": 0}", "{\"levelId\": 6, \"fileName\": \"006\", \"blockNo\": 1}"));
                string[] prints = run.Play(Start + "click RoundMenuButton;wait 2;print;click LevelListButton;wait 1.5;click Block1Header;wait 0.5;print;wait 1;print;"
                    + "click Block1Header;wait 1.5;print;click Block1Level2;wait 0.5;print;click BriffingCloseButton;click Block1Level1;wait 0.5;print;"
                    + "click BriffingCloseButton;click Block1Level2;click BriffingPlayButton;wait 3;click TutorialSkipButton;wait 1;" + WinEasyLevel
                    + "print;click RoundMenuButton;wait 2;print").Split("=== Main");

                Assert.DoesNotContain("[Block1Header]", prints[1]);
                Assert.Contains("Block1Label: Block 1: folding", prints[2]);
                Assert.Contains("Block1Label: Block 1: folded", prints[3]);
                Assert.DoesNotContain("[Block1Level1]", prints[3]);
                // The map panel filled the list with the location's levels when the avatar arrived.
                // The first block unfolds to its own height, not to the second block's.
                Assert.Contains("Block1Label: Block 1: open", prints[4]);
                Assert.Contains("Block1Level1Number: 4", prints[4]);
                Assert.Contains("Block1Level1Label: open ★★☆", prints[4]);
                Assert.Contains("Block1Level2Label: new ☆☆☆", prints[4]);
                Assert.Contains("Block2Level3Label: locked ☆☆☆", prints[4]);
                // Level 5 has only a score limit: no goal panel shows.
                Assert.Contains("BriffingLevelTitle: Level 5", prints[5]);
                Assert.DoesNotContain("BriffingGoal", prints[5]);
                // Goals and diary come from MapController's handlers; the first panel shows again.
                Assert.Contains("BriffingGoal1Label: FIREFLIES_TOTAL", prints[6]);
                Assert.Contains("BriffingGoal2Count: 2", prints[6]);
                Assert.DoesNotContain("BriffingGoal3", prints[6]);
                Assert.Contains("BriffingDiary: Fireflies sit on the runes", prints[6]);
                // The won level shows in the list without sliding the panel again.
                Assert.Contains("Block1Level2Label: open ★★★", prints[7]);
                Assert.Contains("Block2Level3Label: new ☆☆☆", prints[7]);
                // The ring was closed when level 6 became new: it shows unlocked when opened again.
                Assert.Contains("RoundElement3Label: Level 6 highlighted ☆☆☆", prints[8]);
            }
        }
    }
}
