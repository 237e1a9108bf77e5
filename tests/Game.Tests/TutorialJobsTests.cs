using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>
    /// The tutorials as a player meets them through the host, with the shipped scripts in
    /// StreamingAssets/Tutorial: level hints (dialog, stencil, boosters, medallion, bag), the
    /// Skip button, completion in the profile, and the map and shop tutorials.
    /// </summary>
    public class TutorialJobsTests
    {
        // Level 001's dialog has three pages; its second hint opens C3 and D3 for the yellow swap.
        private const string ReadDialog = "wait 4;click DialogContinueButton;wait 2;click DialogContinueButton;wait 2;click DialogContinueButton;wait 3;";
        private const string YellowSwap = "drag \"Tile [2:2]\" \"Tile [3:2]\";";
        // A swap that matches too (blue in column 2), on cells the stencil keeps closed.
        private const string BlueSwap = "drag \"Tile [1:3]\" \"Tile [2:3]\";";

        [Fact]
        public void ScriptsAndMessagesLoadAClashIsReportedAndTheConfigSwitchesTutorialsOff()
        {
            using (var run = new HostRun())
            {
                run.SetConfig();
                File.WriteAllText(Path.Combine(run.DataDir, "Tutorial", "level001b.json"),
                    "{\"LevelId\":1,\"Filling\":[{\"TurnNumber\":1,\"MessageText\":\"2\"}]}");
                string screen = run.Play("wait 3;print", "/Levels/001.json");
                Assert.Contains("DialogFullMain: Where are we? The trees here glow like lanterns.", screen);
                Assert.Contains("ErrorText: WARNING! Level Ids in tutorial files are same!", screen);
            }
            using (var run = new HostRun())
            {
                run.SetConfig("\"TutorialEnabled\": false");
                string[] prints = Prints(run.Play("wait 3;print;" + BlueSwap + "wait 4;print", "/Levels/001.json"));
                Assert.DoesNotContain("Dialog", prints[0]);
                Assert.DoesNotContain("Trafaret", prints[0]);
                Assert.Contains("TurnsText: 14", prints[1]);
            }
        }

        [Fact]
        public void LevelHintsShowInOrderPageOnOpenOnlyTheirCellsAndPreselect()
        {
            using (var run = new HostRun())
            {
                string[] prints = Prints(run.Play("wait 3;" + YellowSwap + "wait 1;print;wait 1;click DialogContinueButton;wait 2;print;"
                    + "click DialogContinueButton;wait 2;click DialogContinueButton;wait 3;print;" + BlueSwap + "wait 2;print;" + YellowSwap + "wait 4;print",
                    "/Levels/001.json"));
                // The dialog (priority 1) first: the board takes no swap while it is unread.
                Assert.Contains("DialogFullMain: Where are we? The trees here glow like lanterns.", prints[0]);
                Assert.Contains("DialogAvatarsLabel: doll, girl", prints[0]);
                Assert.Contains("TurnsText: 15", prints[0]);
                Assert.Contains("DialogFullMain: This is the Mystery Forest.", prints[1]);
                Assert.Contains("DialogAvatarsLabel: girl, doll", prints[1]);
                // Then the tooltip (priority 2) and its stencil.
                Assert.Contains("TooltipMain: Swap these two runes to line up three yellow ones.", prints[2]);
                Assert.Contains("TooltipAvatarLabel: doll", prints[2]);
                Assert.Contains("TrafaretLabel: FIELD, board dimmed but C3 D3", prints[2]);
                Assert.Contains("TurnsText: 15", prints[3]);
                Assert.Contains("TurnsText: 14", prints[4]);
                Assert.DoesNotContain("Tooltip", prints[4]);
            }
            using (var run = new HostRun())
            {
                // Level 2's first hint names the lightning a fresh profile holds in the middle slot.
                string screen = run.Play("wait 6;print", "/Levels/002.json");
                Assert.Contains("[Booster2]\nBoosterType: LIGHTNING\nAmount: 1", screen.Replace("\r", string.Empty));
                Assert.Contains("TooltipAvatarLabel: girl", screen);
            }
            using (var run = new HostRun())
            {
                // Level 5's names the medallion's colour and charge; its text loads at the
                // script's own pace (3 s here), not at the first script's.
                run.SetConfig();
                string path = Path.Combine(run.DataDir, "Tutorial", "level005.json");
                File.WriteAllText(path, File.ReadAllText(path).Replace("\"TypeTutorial\"", "\"TimeToLoadText\": \"3.0\", \"TypeTutorial\""));
                string[] shown = Prints(run.Play("wait 6;print;wait 1.5;print;wait 2;print", "/Levels/005.json"));
                Assert.Contains("MedallionState: Red, charge 3/3", shown[0]);
                Assert.Contains("[TooltipContinueButton] (off)", shown[1]);
                Assert.Contains("[TooltipContinueButton]\n", shown[2]);
            }
            using (var run = new HostRun())
            {
                // Two dialogs of two pages: each starts with the girl and hands over to the doll.
                run.SetConfig();
                File.WriteAllText(Path.Combine(run.DataDir, "Tutorial", "level001.json"), "{\"LevelId\":1,\"Filling\":[{\"TurnNumber\":1,\"Dialogs\":["
                    + "{\"PriorityId\":1,\"DescText\":[\"Girl\",\"Doll\"],\"IsNotDescription\":true,\"MessageText\":\"4\"},"
                    + "{\"PriorityId\":2,\"DescText\":[\"Girl2\",\"Doll2\"],\"IsNotDescription\":true,\"MessageText\":\"7\"}]}]}");
                string[] prints = Prints(run.Play("wait 4;click DialogContinueButton;wait 2;click DialogContinueButton;wait 4;print;"
                    + "click DialogContinueButton;wait 2;print", "/Levels/001.json"));
                Assert.Contains("DialogTitle: Girl2\nDialogMain: The medallion is full of red light.", prints[0]);
                Assert.Contains("DialogAvatarsLabel: doll, girl", prints[0]);
                Assert.Contains("DialogTitle: Doll2\nDialogMain: Tap it to set its power free.", prints[1]);
                Assert.Contains("DialogAvatarsLabel: girl, doll", prints[1]);
            }
        }

        [Fact]
        public void ActionHintsCloseWhenThePlayerActsAndSkipClosesTheTutorial()
        {
            using (var run = new HostRun())
            {
                // The booster's stencil light pulses until the booster is chosen; on turn 2 the
                // bag hint lets the bag open and closes.
                string[] prints = Prints(run.Play("wait 6;print;wait 0.5;print;wait 0.5;print;wait 0.5;print;click Booster2;wait 2;print;"
                    + "click \"Tile [2:2]\";wait 3;drag \"Tile [1:0]\" \"Tile [2:0]\";wait 4;print;click BagButton;wait 2;print", "/Levels/002.json"));
                int[] lights = prints.Take(4).Select(p => int.Parse(Regex.Match(p, "TrafaretLabel: BUSTER_MIDDLE light (\\d+)%").Groups[1].Value)).ToArray();
                // Up to full, then down again.
                Assert.Contains(lights.SkipWhile(l => l <= 90), l => l < 90);
                Assert.DoesNotContain("TooltipTitle: Boosters", prints[4]);
                Assert.Contains("BoosterType: LIGHTNING (selected)", prints[4]);
                Assert.Contains("TooltipTitle: The bag", prints[5]);
                Assert.Contains("BagDust:", prints[6]);
                Assert.DoesNotContain("TooltipTitle", prints[6]);
            }
            using (var run = new HostRun())
            {
                // A tip raises the next dialog's pulsing booster stencil, which the dialog shows
                // again; once the booster is chosen the pulse is over, and turn 2 shows the same
                // stencil unlit.
                run.SetConfig();
                File.WriteAllText(Path.Combine(run.DataDir, "Tutorial", "level002.json"), "{\"LevelId\":2,\"Filling\":[{\"TurnNumber\":1,"
                    + "\"Tooltips\":[{\"PriorityId\":1,\"TypePosition\":\"CENTER\",\"MessageText\":\"6\",\"ShowTrafaret\":true}],"
                    + "\"Dialogs\":[{\"PriorityId\":2,\"DescText\":[\"Girl\",\"Doll\"],\"MessageText\":\"5\",\"ShowTrafaret\":true,\"ShowAnimInTrafaret\":true,"
                    + "\"TrafaretType\":\"BUSTER_MIDDLE\",\"TrafaretActionType\":\"BOOSTER_SELECT_LIGHTNING\"}]},{\"TurnNumber\":2,\"Dialogs\":"
                    + "[{\"PriorityId\":1,\"DescText\":[\"Girl\",\"Doll\"],\"MessageText\":\"6\",\"ShowTrafaret\":true,\"TrafaretType\":\"BUSTER_MIDDLE\"}]}]}");
                string[] prints = Prints(run.Play("wait 7;click TooltipContinueButton;wait 4;print;click Booster2;wait 2;"
                    + "click \"Tile [2:2]\";wait 3;drag \"Tile [1:0]\" \"Tile [2:0]\";wait 4;print;wait 0.5;print", "/Levels/002.json"));
                Assert.Contains("TrafaretLabel: BUSTER_MIDDLE light", prints[0]);
                Assert.Contains("DialogFullMain: Tap the glowing booster", prints[0]);
                Assert.Contains("DialogFullMain: Your bag travels with you.", prints[1]);
                Assert.Contains("TrafaretLabel: BUSTER_MIDDLE\n", prints[1]);
                Assert.Contains("TrafaretLabel: BUSTER_MIDDLE\n", prints[2]);
            }
            using (var run = new HostRun())
            {
                // The medallion is covered until its text is read, then tapping it closes the hint.
                string output = run.Play("wait 6;click Medallion;wait 0.5;click TooltipContinueButton;wait 2;click Medallion;wait 0.5;print;wait 2;print", "/Levels/005.json");
                Assert.Contains("! Medallion is covered by BlockerMedallion", output);
                Assert.Contains("Medallion activated", Prints(output)[0]);
                Assert.DoesNotContain("Tooltip", Prints(output)[1]);
            }
            using (var run = new HostRun())
            {
                // Skip closes the tutorial: no hint, no stencil, the board is free.
                string[] prints = Prints(run.Play("wait 3;click TutorialSkipButton;wait 2;print;" + BlueSwap + "wait 4;print", "/Levels/001.json"));
                Assert.DoesNotContain("Dialog", prints[0]);
                Assert.Contains("TurnsText: 14", prints[1]);
                Assert.DoesNotContain("safe mode", run.Warnings);
            }
        }

        [Fact]
        public void ACompletedLevelTutorialIsSavedAndDoesNotReturn()
        {
            using (var run = new HostRun())
            {
                string[] prints = Prints(run.Play(ReadDialog + YellowSwap + "wait 4;click ReloadLevelButton;wait 6;print", "/Levels/001.json"));
                Assert.Contains("tutorialCompleted\":[1,1]", run.SavedPrefs());
                Assert.DoesNotContain("Dialog", prints[0]);
                Assert.DoesNotContain("Dialog", run.Play("wait 4;print", "/Levels/001.json"));
            }
        }

        [Fact]
        public void MapAndShopTutorialsFollowTheLevelOrClipAndAreSavedOnce()
        {
            using (var run = new HostRun())
            {
                // Level 1 done: the map tutorial shows; the bag's first opening shows the shop's.
                string[] prints = Prints(run.Play("wait 1;click StartButton;wait 2.5;mousedown;wait 2;mouseup;wait 1.5;click PlayButton;" + ReadDialog
                    + "key Ctrl+W;" + YellowSwap + "wait 12;click WinNextButton;wait 4;print;click TooltipContinueButton;wait 3;"
                    + "click InventoryButton;wait 3;print;click TooltipContinueButton;wait 2;click TooltipContinueButton;wait 3;print"));
                Assert.Contains("TooltipMain: Well done! Your bag is open now", prints[0]);
                Assert.Contains("TooltipMain: This is the shop.", prints[1]);
                Assert.DoesNotContain("Tooltip", prints[2]);
                Assert.Contains("tutorialCompleted\":[10001,1,1,1,20201,1,20202,1]", run.SavedPrefs());

                string again = run.Play("wait 1;click StartButton;wait 4;click InventoryButton;wait 3;print");
                Assert.DoesNotContain("Tooltip", again);
            }
            using (var run = new HostRun())
            {
                // A map tutorial that waits for the intro clip shows once it has played.
                run.SetConfig();
                File.WriteAllText(Path.Combine(run.DataDir, "Tutorial", "map009.json"), "{\"TutorialID\":209,\"TypeTutorial\":\"TUTORIAL_IN_MAP\","
                    + "\"MapShopType\":\"AFTER_MOVIE_COMPLETE\",\"NameCompleteMovie\":\"b01\",\"Filling\":[{\"TurnNumber\":1,\"Dialogs\":"
                    + "[{\"PriorityId\":1,\"DescText\":[\"Girl\",\"Doll\"],\"MessageText\":\"8\"}]}]}");
                Assert.Contains("DialogFullMain: The path goes on", run.Play("wait 1;click StartButton;wait 2.5;mousedown;wait 2;mouseup;wait 3;print"));
            }
            using (var run = new HostRun())
            {
                // A map tutorial tied to buying a lightning after level 2 waits for the purchase.
                run.SetConfig();
                File.WriteAllText(Path.Combine(run.DataDir, "Tutorial", "map010.json"), "{\"TutorialID\":210,\"TypeTutorial\":\"TUTORIAL_IN_MAP\","
                    + "\"MapShopType\":\"AFTER_LEVEL_COMPLETE\",\"NumberCompleteLevel\":2,\"ShopActionType\":\"LIGHTNING\",\"Filling\":[{\"TurnNumber\":1,"
                    + "\"Tooltips\":[{\"PriorityId\":1,\"TypePosition\":\"CENTER\",\"MessageText\":\"8\"}]}]}");
                string profile = "{\"dustValue\":500,\"crystalsValue\":7,\"activeSlotsItems\":[111,111,111],\"activeSlotsCounts\":[0,0,0],\"saveSlotsItems\":[],"
                    + "\"saveSlotsCounts\":[],\"levelsProgress\":[1,3,2,3],\"tutorialCompleted\":[10001,1,1,1,20201,1,20202,1],\"mapLocationId\":1,\"inventoryEnabled\":true}";
                run.SaveProfile(profile);
                string[] prints = Prints(run.Play("wait 1;click StartButton;wait 4;print;click InventoryButton;wait 1;"
                    + "click Buy_LIGHTNING;click BuyConfirmButton;click BagCloseButton;wait 3;print"));
                Assert.DoesNotContain("Tooltip", prints[0]);
                Assert.Contains("TooltipMain: The path goes on", prints[1]);
            }
        }
    }
}
