using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>
    /// The level board's jobs, each played through the host's scenes and inputs: the level's start,
    /// swaps, bonus pieces, boosters, the medallion, tile marks and blockers, reshuffle, finishing
    /// move and forest pass, win and loss, the debug keys. Boards a job needs are level files the
    /// test writes into its run's own copy of the data; the runs are seeded, so they repeat.
    /// </summary>
    public class BoardJobsTests
    {
        private const string Letters = "YBVGRCP?-|*+#@%";
        private const string SkipTutorial = "wait 3;click TutorialSkipButton;wait 1;";
        // Level 001's tutorial swap: (2,2) <-> (3,2) makes a yellow line.
        private const string YellowSwap = "drag \"Tile [2:2]\" \"Tile [3:2]\";";
        private const string NoYellowRefill = "\"possibilities\":[0,100,100,100,100,0,0]";
        private static readonly string[] Level001 = { "BVGRBV", "GRBVGR", "RBYGVB", "VGBYRG", "BRYVGR", "GVRBVY" };

        [Fact]
        public void StartBuildsTheBoardTheLevelFileDescribes()
        {
            using (var run = new HostRun())
            {
                // Level 001 fixes every tile: the board is the file's, with its turns and goal. Its
                // medallion is hidden, with its collider off: a click on it does nothing.
                string start = Prints(run.Play("wait 3;click Medallion;print", "/Levels/001.json"))[0];
                Assert.Equal(Level001, Rows(Board(start)));
                Assert.Contains("TurnsText: 15", start);
                Assert.Contains("GoalMain1Type: SCORE_YELLOW", start);
                Assert.Contains("GoalMain1Count: 0/10", start);
                Assert.DoesNotContain("Medallion", start);
                Assert.DoesNotContain("The medallion is blocked", start);

                // Random tiles take only colours with weight; the fixed bottom row keeps its gems
                // (P, Y, C weigh 0, so they can never line up), blockers sit where the file says.
                string level = Level(run, "jobs1", NoYellowRefill + ",\"turnsLimit\":12,\"medallionActive\":true," +
                    "\"medallionStartColor\":3,\"mainWinConditionType01\":3,\"mainWinConditionValue01\":10,\"secondWinConditionType01\":27,\"secondWinConditionValue01\":3",
                    ". . . . . . .", ". . . . .2 . .", ". .1 . . . . .", ". . . . . .1 .", ". . . . . . .", "P . Y . C . P");
                start = Prints(run.Play("wait 8;print", level))[0];
                string[,] board = Board(start);
                Assert.Matches("^P[BVGR]Y[BVGR]C[BVGR]P$", Rows(board)[5]);
                Assert.All(Rows(board).Take(5), row => Assert.Matches("^[BVGR]{7}$", row));
                Assert.False(HasLine(board));
                Assert.Equal("211", string.Concat(board[4, 4][2], board[1, 3][2], board[5, 2][2]));
                Assert.Equal(3, Cells(board).Count(c => c[2] != ' '));
                Assert.Contains("TurnsText: 12", start);
                Assert.Contains("MedallionState: Green, charge 0/3", start);
                Assert.Contains("GoalMain1Type: SCORE_BLUE", start);
                Assert.Matches(@"GoalMain1Count: \d+/10", start);
                Assert.Contains("GoalSecond1Type: REMOVE_BLOCKERS", start);
                Assert.Contains("GoalSecond1Count: 0/3", start);
                Assert.DoesNotContain("GoalMain2Type", start);
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void SwapThatMatchesClearsAndCostsATurnOtherSwapsGoBack()
        {
            using (var run = new HostRun())
            {
                // A swap that makes nothing goes back; the matching swap sent while it moves is
                // refused; then the matching swap clears, refills and costs one turn; the shown dust
                // counts up in steps to the dust won.
                string[] prints = Prints(run.Play(SkipTutorial + "drag \"Tile [0:0]\" \"Tile [1:0]\";" + YellowSwap + "wait 2;print;" +
                    YellowSwap + "wait 0.3;print;wait 6;print", "/Levels/001.json"));

                Assert.Equal(Level001, Rows(Board(prints[0])));
                Assert.Contains("TurnsText: 15", prints[0]);

                Match counting = Regex.Match(prints[1], @"DustText: (\d+)\n.*DUST: (\d+)/");
                Assert.InRange(int.Parse(counting.Groups[1].Value), 1, int.Parse(counting.Groups[2].Value) - 1);
                Assert.Matches(@"DustText: (\d+)\n.*DUST: \1/", prints[2]);
                string[,] after = Board(prints[2]);
                Assert.Contains("TurnsText: 14", prints[2]);
                Assert.Matches(@"GoalMain1Count: [3-9]/10", prints[2]);
                Assert.NotEqual(Level001, Rows(after));
                Assert.DoesNotContain(Cells(after), c => c[0] == '.');
                Assert.False(HasLine(after));
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void BonusShapesMakeBonusPiecesAndTapsFireTheirPatterns()
        {
            using (var run = new HostRun())
            {
                // 4 in a column, an L, a T and 5 in a row, each made by one swap (of yellows, which
                // the refill never brings).
                string level = Level(run, "jobs3a", NoYellowRefill,
                    "B Y G R B V G R", "G Y B V G R Y V", "B V Y Y B Y G Y", "Y Y B V G R Y V", "B Y G R B V Y R", "Y R B V G Y B V", "Y V G Y Y V Y Y");
                string[] prints = Prints(run.Play("wait 3;" + Swap(0, 2, 1, 2) + Swap(1, 3, 1, 4) + Swap(6, 5, 6, 4) + Swap(5, 1, 5, 0), level));
                Assert.Equal('|', Board(prints[0])[0, 0][0]);
                Assert.Equal('+', Board(prints[1])[1, 4][0]);
                Assert.Equal('#', Board(prints[2])[6, 2][0]);
                Assert.Equal('*', Board(prints[3])[5, 0][0]);
                Assert.Contains("TurnsText: 16", prints[3]);

                // A big T; then placed bonuses: a tap selects, the second tap fires (and costs a
                // turn). The row lightning clears row 3; the cross clears row 1 and column 5 and
                // hits the boom at (1,1), which hits the column lightning at (2,2); the colour
                // bomb asks for a colour and clears every gem of it.
                level = Level(run, "jobs3b", string.Empty,
                    "G R B Y G R B V", "B Y Y R Y Y G R", "G R B Y G R B V", "B V G Y B V G R", "G R B V G R - V", "B V | R B V G R", "G # B V G + B V", "B V G R B V * R");
                prints = Prints(run.Play("wait 3;" + Swap(3, 7, 3, 6) + Tap(6, 3) + Tap(6, 3) + "print;wait 10;" + Tap(5, 1) + Tap(5, 1) + "print;wait 10;print;" +
                    Tap(6, 0) + "print;" + Tap(7, 0) + "print", level));
                Assert.Contains(Cells(Board(prints[0])), c => c[0] == '@');
                Assert.Contains("TurnsText: 19", prints[0]);
                Assert.Equal("........", Rows(Board(prints[1]))[7 - 3]);
                Assert.Contains("TurnsText: 18", prints[1]);
                string[,] cross = Board(prints[2]);
                Assert.Equal("........", Rows(cross)[7 - 1]);
                for (int y = 0; y < 8; y++)
                {
                    Assert.Equal('.', cross[5, y][0]);
                    Assert.Equal('.', cross[2, y][0]);
                }
                Assert.Equal('.', cross[0, 0][0]);
                Assert.Equal('.', cross[0, 2][0]);
                Assert.Equal('.', cross[1, 3][0]);
                Assert.Contains("ChooseColorText: Choose a colour for the bomb", prints[4]);
                char colour = Board(prints[4])[7, 0][0];
                Assert.DoesNotContain(Cells(Board(prints[5])), c => c[0] == colour);
                Assert.DoesNotContain("ChooseColorText", prints[5]);
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void BoostersActOnTheTappedGemWithoutATurnAndSpendOneFromTheProfile()
        {
            string[] rows = { "Y Y B V G R", "B V Y R B2 V", "G R B V G R", "B V G R B V", "G R2 B V G2 R", "B V G R B V" };
            using (var run = new HostRun())
            {
                // The starting profile's claw (one hit: the double blocker loses a layer), cross
                // lightning (its row and column) and tornado (the board shuffled).
                string level = Level(run, "jobs4", string.Empty, rows);
                string[] prints = Prints(run.Play("wait 3;click Booster1;print;" + Tap(1, 1) + "wait 0.3;print;wait 8;" +
                    "click Booster2;" + Tap(3, 3) + "wait 0.3;print;wait 8;print;click Booster3;" + Tap(0, 0) + "wait 8;print", level));
                Assert.Contains("ChooseBoosterTargetText: Choose a piece for the booster", prints[0]);
                Assert.Contains("BoosterType: CLAW (selected)", prints[0]);
                Assert.Equal("R 1", Board(prints[1])[1, 1]);
                Assert.DoesNotContain("[Booster1]", prints[1]);
                Assert.Equal("......", Rows(Board(prints[2]))[5 - 3]);
                Assert.All(Enumerable.Range(0, 6), y => Assert.Equal('.', Board(prints[2])[3, y][0]));
                Assert.DoesNotContain("[Booster2]", prints[2]);
                Assert.NotEqual(Rows(Board(prints[3])), Rows(Board(prints[4])));
                Assert.DoesNotContain("[Booster3]", prints[4]);
                Assert.All(prints, p => Assert.Contains("TurnsText: 20", p));
                Assert.Contains("\"activeSlotsCounts\":[0,0,0]", run.SavedPrefs());
            }
            using (var run = new HostRun())
            {
                // Silver claw (two hits: the double blocker goes, the gem stays), gold claw (the
                // blocker and the gem go; one of two left) and the row lightning.
                WriteProfile(run, "[1,2,5]", "[1,2,1]");
                string level = Level(run, "jobs4", string.Empty, rows);
                string[] prints = Prints(run.Play("wait 3;print;click Booster1;" + Tap(1, 1) + "wait 0.3;print;wait 8;click Booster2;" + Tap(4, 4) +
                    "print;wait 8;click Booster3;" + Tap(3, 2) + "wait 0.3;print", level));
                Assert.Contains("BoosterType: SILVER_CLAW", prints[0]);
                Assert.Equal("R  ", Board(prints[1])[1, 1]);
                Assert.Equal(".  ", Board(prints[2])[4, 4]);
                Assert.Contains("BoosterType: GOLD_CLAW\nAmount: 1", prints[2].Replace("\r", string.Empty));
                Assert.Equal("......", Rows(Board(prints[3]))[5 - 2]);
                Assert.DoesNotContain("[Booster3]", prints[3]);
                Assert.All(prints, p => Assert.Contains("TurnsText: 20", p));
                Assert.Contains("\"activeSlotsItems\":[111,2,111],\"activeSlotsCounts\":[0,1,0]", run.SavedPrefs());
            }
        }

        [Fact]
        public void MedallionChargesOnItsColourResetsOrBlocksOnOthersAndFiresItsForce()
        {
            using (var run = new HostRun())
            {
                // Written over level 5, whose map entry gives the rune medallion (forces.json: 5
                // runes of its colour at charge 2). Medallion colours: yellow and blue; the refill
                // brings neither, so only the player's lines touch the medallion.
                // Its tutorial, which sets the medallion, is off.
                run.SetConfig("\"TutorialEnabled\": false");
                string level = Level(run, "005", "\"possibilities\":[0,0,100,100,100,0,0],\"medallionActive\":true," +
                    "\"medallionColors\":[true,true,false,false,false,false,false],\"medallionStartColor\":0,\"mainWinConditionType01\":3,\"mainWinConditionValue01\":20",
                    "B V B R B G B", "G B V G R V G", "V G R V G R V", "R Y G B V Y R", "Y R B G Y V G", "Y G B V Y R V");
                string[] prints = Prints(run.Play("wait 8;click Medallion;wait 0.1;print;" + Swap(1, 2, 0, 2) + Swap(3, 2, 2, 2) +
                    "key Ctrl+M;key Ctrl+M;print;" + Swap(5, 2, 4, 2) + "key Ctrl+M;print;click Medallion;wait 0.1;print;wait 8;" +
                    "key Ctrl+M;key Ctrl+M;key Ctrl+M;key Ctrl+M;print", "/Levels/005.json"));

                Assert.Contains("MedallionState: Yellow, charge 0/3", prints[0]);
                Assert.Contains("The medallion is not charged", prints[0]);
                Assert.Contains("MedallionState: Yellow, charge 1/3", prints[1]);
                // A blue line by the player at charge 1: back to 0 with a new colour.
                Assert.Contains("MedallionState: Blue, charge 0/3", prints[2]);
                Assert.Contains("MedallionState: Blue, charge 2/3", prints[3]);
                Assert.Contains("Medallion charged", prints[3]);
                // A yellow line at charge 2 blocks it: no more charging.
                Assert.Contains("MedallionState: Blue, charge 2/3", prints[4]);
                Assert.Contains("MedallionState: Blue, charge 2/3", prints[5]);
                // The tap spends the charge: five blue runes go.
                string[,] fired = Board(prints[6]);
                Assert.Contains("MedallionState: Blue, charge 0/3", prints[6]);
                Assert.Contains("MedEffect apllied: RuneRemoveEffect", prints[6]);
                Assert.Equal(5, Cells(fired).Count(c => c[0] == '.'));
                Assert.DoesNotContain(Cells(fired), c => c[0] == 'B');
                Assert.Contains("GoalMain1Count: 8/20", prints[6]);
                Assert.Contains("MedallionState: Blue, charge 3/3", prints[7]);
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void AMarkMedallionAddsItsMarksToTheField()
        {
            using (var run = new HostRun())
            {
                // Written over level 11, whose map entry gives the firefly medallion (forces.json: 2
                // fireflies at charge 2); the level keeps one firefly.
                string level = Level(run, "011", "\"medallionActive\":true,\"firefliesActive\":true,\"firefliesMinValue\":1,\"firefliesMaxValue\":1",
                    "B V B R B G", "G B V G R V", "V G R V G R", "R Y G B V Y", "Y R B G Y V", "Y G B V Y R");
                string[] prints = Prints(run.Play("wait 8;print;key Ctrl+M;key Ctrl+M;click Medallion;wait 3;print", "/Levels/011.json"));
                Assert.Single(Cells(Board(prints[0])), c => c[1] == 'f');
                Assert.Contains("charge 0/3", prints[1]);
                Assert.Equal(3, Cells(Board(prints[1])).Count(c => c[1] == 'f'));
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void MarksAppearOnSpawnTilesMoveAndCountWhenClearedBlockersLoseALayer()
        {
            using (var run = new HostRun())
            {
                // A firefly, a lizard and a button on their spawn tiles (all on yellow, which the
                // refill never brings), a blocker on a yellow; one goal for each.
                string level = Level(run, "jobs6", NoYellowRefill + ",\"firefliesActive\":true,\"firefliesMinValue\":1," +
                    "\"firefliesMaxValue\":1,\"lizardsActive\":true,\"lizardsMinValue\":1,\"lizardsMaxValue\":1,\"marksButtonsActive\":true,\"marksButtonsMinValue\":1," +
                    "\"marksButtonsMaxValue\":1,\"mainWinConditionType01\":23,\"mainWinConditionValue01\":2,\"mainWinConditionType02\":24,\"mainWinConditionValue02\":2," +
                    "\"secondWinConditionType01\":25,\"secondWinConditionValue01\":2,\"secondWinConditionType02\":27,\"secondWinConditionValue02\":2",
                    "B V G Yb B V G", "G R B V G R B", "B V Y R B V G", "Y Yf B V G Yl Y", "B V G R Y V G", "G R B V Y R B", "B V Y Y1 B V G");
                string[] prints = Prints(run.Play("wait 12;print;" + Swap(4, 2, 4, 3, 10) + Swap(2, 4, 2, 3, 10) + Swap(4, 1, 4, 0, 10), level));

                string[,] start = Board(prints[0]);
                Assert.Equal("Yf ", start[1, 3]);
                Assert.Equal("Yl ", start[5, 3]);
                Assert.Equal("Yb ", start[3, 6]);
                Assert.Equal("Y 1", start[3, 0]);
                // The lizard's line: the lizard counts, and the yellow line clears the button.
                Assert.Contains("GoalMain2Count: 1/2", prints[1]);
                Assert.Contains("GoalSecond1Count: 1/2", prints[1]);
                Assert.DoesNotContain(Cells(Board(prints[1])), c => c[1] == 'b');
                // The firefly's line: it counts, a new firefly comes, the new lizard jumps.
                Assert.Contains("GoalMain1Count: 1/2", prints[2]);
                Assert.Single(Cells(Board(prints[2])), c => c[1] == 'f');
                Assert.NotEqual(Cells(Board(prints[1])).ToList().FindIndex(c => c[1] == 'l'), Cells(Board(prints[2])).ToList().FindIndex(c => c[1] == 'l'));
                // The blocked yellow in a line loses its layer and stays.
                Assert.Equal("Y  ", Board(prints[3])[3, 0]);
                Assert.Contains("GoalSecond2Count: 1/2", prints[3]);
                Assert.All(prints, p => Assert.Single(Cells(Board(p)), c => c[1] == 'l'));
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void NoMovesReshufflesWinWithTurnsLeftPlaysTheFinishingMoveButtonsGonePassTheForest()
        {
            string[] noMoves = { "G R B V G R", "B V G R B V", "G R B V G R", "B V G R B V", "G R B V G R", "B V G R B V" };
            using (var run = new HostRun())
            {
                run.SetConfig("\"ShowDebugControls\": true");
                string level = Level(run, "jobs7a", "\"mainWinConditionType01\":2,\"mainWinConditionValue01\":30", noMoves);
                string[] prints = Prints(run.Play("wait 2;print;wait 6;print;key Ctrl+W;click Booster1;" + Tap(0, 0) + "wait 2.5;print;wait 8;print", level));
                Assert.Equal(noMoves.Select(r => r.Replace(" ", string.Empty)), Rows(Board(prints[0])));
                Assert.NotEqual(Rows(Board(prints[0])), Rows(Board(prints[1])));
                Assert.Contains("MovesInfoText: ход [0]", prints[1]);
                Assert.Contains("TurnsText: 20", prints[1]);
                // Goals met by the claw's gem with 20 turns left: the finishing move pays 20 dust
                // and spends the turns on bonuses, then the win popup.
                Assert.Contains("Finishing move: 20", prints[2]);
                Assert.Contains("Dust: 20", prints[2]);
                Assert.Contains("TurnsText: 0", prints[3]);
                Assert.Contains("WinTitle: Level complete", prints[3]);
            }
            using (var run = new HostRun())
            {
                // The only button goes with the yellow line; the next turn passes the forest.
                string level = Level(run, "jobs7b", NoYellowRefill + ",\"marksButtonsActive\":true,\"marksButtonsMinValue\":1," +
                    "\"marksButtonsMaxValue\":1,\"forestPassCount\":1,\"mainWinConditionType01\":36,\"mainWinConditionValue01\":2",
                    "G R B Yb G R", "B V G R B V", "G R B V G R", "B V G R B V", "G R Y V G R", "Y Y B R B V");
                string[] prints = Prints(run.Play("wait 12;print;" + Swap(2, 1, 2, 0, 3) + "wait 10;print", level));
                Assert.Equal("Yb ", Board(prints[0])[3, 5]);
                Assert.Contains("GoalMain1Count: 0/2", prints[0]);
                Assert.Contains("Deeper into the forest", prints[1]);
                Assert.Contains("GoalMain1Count: 1/2", prints[1]);
                Assert.Single(Cells(Board(prints[2])), c => c[1] == 'b');
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void WinAndLossPopupsRecordRestartOrLeaveAndTheSettingsPopupToo()
        {
            const string win = "key Ctrl+W;" + YellowSwap + "wait 12;print;";
            const string lose = "key Ctrl+Q;" + YellowSwap + "wait 8;print;";
            using (var run = new HostRun())
            {
                // From the map: a win shows the popup (level 1's one goal in the centre), is
                // recorded and opens level 2; Restart plays the level again, Next goes back to the
                // map.
                string[] prints = Prints(run.Play("wait 1;click StartButton;wait 2.5;mousedown;wait 2;mouseup;wait 1.5;print;click PlayButton;" + SkipTutorial +
                    win + "click WinRestartButton;wait 4;print;click TutorialSkipButton;wait 1;" + win + "click WinNextButton;wait 4;print"));
                Assert.Contains("Level 2 locked", prints[0]);
                Assert.Matches(@"WinTitle: Level complete\nCenterDoneMark: done\nCenterCount: \d+/10\n\[WinNextButton\]\n\[WinRestartButton\]\n\[WinExitButton\]", prints[1]);
                Assert.Contains("TurnsText: 15", prints[2]);
                Assert.Contains("GoalMain1Count: 0/10", prints[2]);
                Assert.DoesNotContain("WinTitle", prints[2]);
                Assert.Contains("WinTitle: Level complete", prints[3]);
                Assert.Contains("[PlayButton]", prints[4]);
                Assert.Contains("LevelTitle: Level 2", prints[4]);
                Assert.DoesNotContain("Level 2 locked", prints[4]);
                Assert.DoesNotContain("Board ", prints[4]);
                Assert.Matches("\"crystalsValue\":2,.*\"levelsProgress\":\\[1,3\\]", run.SavedPrefs());
                Assert.Equal(string.Empty, run.Errors);
            }
            using (var run = new HostRun())
            {
                // Level 2 lost: its two goals show left and centre.
                run.SetConfig("\"TutorialEnabled\": false");
                string lost = run.Play("wait 8;key Ctrl+Q;drag \"Tile [2:5]\" \"Tile [3:5]\";wait 8;print", "/Levels/002.json").Replace("\r", string.Empty);
                Assert.Matches(@"LoseTitle: Level failed\nLeftNotDoneMark: not done\nLeftCount: \d+/80\nCenterNotDoneMark: not done\nCenterCount: \d+/12\n\[LoseRestartButton\]", lost);
            }
            using (var run = new HostRun())
            {
                // Settings: the level, sound off, music off and on again, restart; turns run out:
                // the fail popup, restart; a win, exit; then from the map the settings' exit and
                // the fail popup's exit.
                string[] prints = Prints(run.Play(SkipTutorial + "click BoardSettingsButton;click SoundToggle;click MusicToggle;click MusicToggle;print;" +
                    "click SettingsRestartButton;wait 4;print;" + SkipTutorial + lose + "click LoseRestartButton;wait 4;print;" + SkipTutorial + win +
                    "click WinExitButton;wait 3;print;" +
                    "click PlayButton;" + SkipTutorial + "click BoardSettingsButton;click SettingsExitButton;wait 3;print;click PlayButton;" + SkipTutorial + lose +
                    "click LoseExitButton;wait 3;print", "/Levels/001.json"));
                Assert.Contains("SettingsLevelText: Level 1", prints[0]);
                Assert.Contains("SoundState: SoundOff", prints[0]);
                Assert.Contains("MusicState: MusicOn", prints[0]);
                Assert.Contains("TurnsText: 15", prints[1]);
                Assert.DoesNotContain("SettingsTitle", prints[1]);
                Assert.Contains("LoseTitle: Level failed", prints[2]);
                Assert.Contains("CenterNotDoneMark: not done", prints[2]);
                Assert.Contains("TurnsText: 0", prints[2]);
                Assert.Contains("TurnsText: 15", prints[3]);
                Assert.Contains("WinTitle: Level complete", prints[4]);
                Assert.Contains("LoseTitle: Level failed", prints[7]);
                Assert.DoesNotContain("LoseTitle", prints[8]);
                foreach (int map in new[] { 5, 6, 8 })
                {
                    Assert.Contains("[PlayButton]", prints[map]);
                    Assert.DoesNotContain("Board ", prints[map]);
                }
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void DebugKeysAndTheCheatPanelWorkOnTheBoard()
        {
            using (var run = new HostRun())
            {
                run.SetConfig("\"ShowDebugControls\": true");
                string[] prints = Prints(run.Play(SkipTutorial + "print;key Ctrl+D;click CheatPiece12;" + Tap(0, 0) + "wait 0.5;print;click CheatPiece7;" +
                    "key Ctrl+D;key Ctrl+Q;key Ctrl+W;print;" + YellowSwap + "wait 12;print", "/Levels/001.json"));
                Assert.DoesNotContain("[CheatPiece12]", prints[0]);
                Assert.Contains("[CheatPiece12]", prints[1]);
                Assert.Contains("SelectedPieceText: Boom", prints[1]);
                Assert.Equal('#', Board(prints[1])[0, 0][0]);
                Assert.Contains("TurnsText: 15", prints[1]);
                Assert.DoesNotContain("[CheatPiece12]", prints[2]);
                Assert.Contains("TurnsText: 1", prints[2]);
                Assert.Contains("GoalMain1Count: 10/10", prints[2]);
                Assert.Contains("WinTitle: Level complete", prints[3]);
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void MendedRulesTutorialsOffRefuseNoButtonAndAFullLengthLineClears()
        {
            using (var run = new HostRun())
            {
                // With tutorials off in the config, the booster, settings, bag and medallion
                // buttons answer (they used to report "blocked").
                run.SetConfig("\"TutorialEnabled\": false");
                string level = Level(run, "jobsm", "\"medallionActive\":true", "Y Y B V G R", "B V Y R B V", "G R B V G R", "B V G R B V");
                string screens = run.Play("wait 6;click Booster1;print;click Booster1;click BoardSettingsButton;print;click BoardSettingsButton;" +
                    "click BagButton;wait 0.3;click BagButton;click Medallion;wait 0.3;print", level);
                Assert.Contains("ChooseBoosterTargetText", screens);
                Assert.Contains("SettingsTitle: Settings", screens);
                Assert.Contains("The medallion is not charged", screens);
                Assert.DoesNotContain("not available now", screens);
                Assert.DoesNotContain("The medallion is blocked", screens);
            }
            using (var run = new HostRun())
            {
                // On a 3x3 board a line is the board's full length: found from its end tile too,
                // so the board keeps its one move (no reshuffle) and the swap clears the line.
                string[] board = { "G Y B", "Y R G", "Y B R" };
                string level = Level(run, "jobsm3", "\"turnsLimit\":5,\"mainWinConditionType01\":2,\"mainWinConditionValue01\":9", board);
                string[] prints = Prints(run.Play("wait 3;print;" + Swap(0, 2, 1, 2, 3), level));
                Assert.Equal(board.Select(r => r.Replace(" ", string.Empty)), Rows(Board(prints[0])));
                Assert.Contains("TurnsText: 4", prints[1]);
                Assert.Matches("GoalMain1Count: [3-9]/9", prints[1]);
            }
        }

        /// <summary>
        /// A drag from one tile to another, then time for the board to settle, then a print.
        /// </summary>
        private static string Swap(int x1, int y1, int x2, int y2, int settle = 8)
        {
            return "drag \"Tile [" + x1 + ":" + y1 + "]\" \"Tile [" + x2 + ":" + y2 + "]\";wait " + settle + ";print;";
        }

        private static string Tap(int x, int y)
        {
            return "click \"Tile [" + x + ":" + y + "]\";";
        }

        /// <summary>
        /// Writes a level into the run's own copy of the data files and returns its path. Rows go
        /// top first, one token a cell: a gem letter or bonus sign (as the board prints them) or '.'
        /// for a random gem, then 1/2 for blocker layers and f/l/b for a firefly, lizard or button
        /// spawn tile. extra adds level keys; turnsLimit, possibilities and the goal have defaults.
        /// </summary>
        private static string Level(HostRun run, string name, string extra, params string[] rows)
        {
            if (!Directory.Exists(run.DataDir))
                run.SetConfig();
            var tiles = new List<string>();
            int width = 0;
            for (int row = 0; row < rows.Length; row++)
            {
                string[] tokens = rows[row].Split(' ');
                width = tokens.Length;
                for (int x = 0; x < tokens.Length; x++)
                {
                    string flags = tokens[x].Substring(1);
                    int spawn = (flags.Contains('f') ? 100 : 0) + (flags.Contains('l') ? 10 : 0) + (flags.Contains('b') ? 1 : 0);
                    tiles.Add("{\"x\":" + x + ",\"y\":" + (rows.Length - 1 - row) + ",\"value\":" + (tokens[x][0] == '.' ? 7 : Letters.IndexOf(tokens[x][0])) +
                        (flags.Contains('1') ? ",\"blocker\":1" : flags.Contains('2') ? ",\"blocker\":2" : string.Empty) +
                        (spawn > 0 ? ",\"spawn\":" + spawn : string.Empty) + "}");
                }
            }
            string json = "{\"levelName\":\"" + name + "\",\"width\":" + width + ",\"height\":" + rows.Length;
            foreach (string member in new[] { "\"turnsLimit\":20", "\"possibilities\":[100,100,100,100,100,0,0]", "\"mainWinConditionType01\":1", "\"mainWinConditionValue01\":999" })
            {
                if (!extra.Contains(member.Substring(0, member.IndexOf(':'))))
                    json += "," + member;
            }
            json += (extra.Length > 0 ? "," + extra : string.Empty) + ",\"tiles\":[" + string.Join(",", tiles) + "]}";
            File.WriteAllText(Path.Combine(run.DataDir, "Levels", name + ".json"), json);
            return "/Levels/" + name + ".json";
        }

        /// <summary>
        /// A saved profile whose three booster slots hold the given items and counts.
        /// </summary>
        private static void WriteProfile(HostRun run, string items, string counts)
        {
            run.SaveProfile("{\"dustValue\":0,\"crystalsValue\":0,\"activeSlotsItems\":" + items + ",\"activeSlotsCounts\":" + counts + ",\"saveSlotsItems\":[],\"saveSlotsCounts\":[]}");
        }


        /// <summary>
        /// The print's board as cells [x, y] (y = 0 the bottom row) of three characters: gem
        /// letter or bonus sign ('.' for an empty tile), mark f/l/b, blocker layers 1/2.
        /// </summary>
        private static string[,] Board(string print)
        {
            Match head = Regex.Match(print, @"Board (\d+)x(\d+)[^\n]*\n");
            Assert.True(head.Success, "no board on screen");
            int width = int.Parse(head.Groups[1].Value), height = int.Parse(head.Groups[2].Value);
            string[] lines = print.Substring(head.Index + head.Length).Split('\n');
            var cells = new string[width, height];
            for (int row = 0; row < height; row++)
            {
                string line = lines[row].PadRight(3 + 4 * width);
                for (int x = 0; x < width; x++)
                    cells[x, height - 1 - row] = line.Substring(3 + 4 * x, 3).Replace(" . ", ".  ");
            }
            return cells;
        }

        private static IEnumerable<string> Cells(string[,] board)
        {
            return board.Cast<string>();
        }

        /// <summary>
        /// The gem letters row by row, top row first.
        /// </summary>
        private static string[] Rows(string[,] board)
        {
            int height = board.GetLength(1);
            return Enumerable.Range(0, height).Select(row => new string(Enumerable.Range(0, board.GetLength(0)).Select(x => board[x, height - 1 - row][0]).ToArray())).ToArray();
        }

        /// <summary>
        /// True if three plain gems of one colour stand in a row or a column.
        /// </summary>
        private static bool HasLine(string[,] board)
        {
            int width = board.GetLength(0), height = board.GetLength(1);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    char gem = board[x, y][0];
                    if ("YBVGRCP".IndexOf(gem) < 0)
                        continue;
                    if (x + 2 < width && board[x + 1, y][0] == gem && board[x + 2, y][0] == gem)
                        return true;
                    if (y + 2 < height && board[x, y + 1][0] == gem && board[x, y + 2][0] == gem)
                        return true;
                }
            }
            return false;
        }
    }
}
