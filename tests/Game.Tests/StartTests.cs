/*
 * Each test drives the game through HostRun: it starts the host process, feeds it
 * semicolon-separated commands, then checks the printed screens, the logged errors and the files
 * left in the run's persistent-data folder. Where a test calls Play twice on one run, the second
 * process sees the prefs the first one saved.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The start: the host builds the scenes and runs the game as a player drives it.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void BootAppliesConfigAndStartLoadsTheMainScene()
        {
            using (var run = new HostRun())
            {
                // SetConfig copies the shipped data files into the run's folder before editing
                // config.json, and from then on Play points the host at that copy.
                run.SetConfig("\"Lang\": \"ru\"", "\"ShowDebugControls\": true");
                // The four short waits between prints let the 33%, 66% and 100% loading steps each
                // land in some print.
                string screen = run.Play("wait 1;print;click StartButton;wait 0.6;print;wait 0.03;print;wait 0.03;print;wait 0.03;print;wait 0.03;print;wait 1");

                Assert.Contains("=== TitleScreen", screen);
                Assert.Contains("[StartButton]", screen);
                Assert.Contains("BuildInfoText: 0048", screen);
                // Russian loading phrase climbing to 100%, then the main scene.
                Assert.Matches(@"LoadingText: (Зажигаем фонари|Будим светлячков|Открываем старую книгу)\.\.\. 33%", screen);
                Assert.Contains("... 66%", screen);
                Assert.Contains("... 100%", screen);
                Assert.Contains("=== Main", screen);
                // Errors keeps every stderr line that does not start with "Warning: ", so an empty
                // string means nothing else was logged.
                Assert.Equal(string.Empty, run.Errors);
                Assert.DoesNotContain("ErrorText", screen);
                // A new profile was made and saved with the intro clip marked as seen.
                Assert.Contains("10001", File.ReadAllText(Path.Combine(run.PersistentDir, "PlayerPrefs.json")));
            }
        }

        [Fact]
        public void IntroClipPlaysOncePerProfileAndHoldingTheMouseSkipsIt()
        {
            using (var run = new HostRun())
            {
                string first = run.Play("wait 1;click StartButton;wait 2.5;print;mousedown;wait 2;mouseup;wait 1.5;print");
                // Splitting on "=== Main" leaves everything before the first main screen in
                // prints[0], so prints[1] is the first print after start.
                string[] prints = first.Split("=== Main");
                Assert.Contains("Video: b01", prints[1]);
                // Skipped long before the clip's 10 s: the map is there.
                Assert.DoesNotContain("Video:", prints[2]);
                Assert.Contains("LevelTitle: Level 1", prints[2]);

                // This second process reads the profile saved by the first, which marked the intro
                // clip as seen.
                string second = run.Play("wait 1;click StartButton;wait 2.5;print");
                Assert.DoesNotContain("Video:", second);
                Assert.Contains("LevelTitle: Level 1", second);
            }
        }

        [Fact]
        public void AnErrorShowsInTheErrorBoxAndGoesToTheFileLog()
        {
            using (var run = new HostRun())
            {
                run.SetConfig("\"AndroidFileLogEnabled\": true");
                // The second argument goes to the host as a level file to open at start.
                string screen = run.Play("wait 3;print", "/Levels/missing.json");

                Assert.Contains("ErrorText: ArgumentNullException", screen);
                Assert.Contains("[ErrorOkButton]", screen);
                string log = File.ReadAllText(Path.Combine(run.PersistentDir, "output.log"));
                Assert.Contains("COMMAND LINE ARG: /Levels/missing.json", log);
                Assert.Contains("ArgumentNullException", log);

                // A malformed map.json: the host starts, the game's own parse shows the error.
                string map = Path.Combine(run.DataDir, "map.json");
                // Turning a file name into a number gives the game's own parse a value of the
                // wrong type.
                File.WriteAllText(map, File.ReadAllText(map).Replace("\"fileName\": \"001\"", "\"fileName\": 2"));
                Assert.Contains("ErrorText: InvalidCastException", run.Play("wait 1;click StartButton;wait 4;print"));
            }
        }

        [Fact]
        public void ProfileIsSavedOnQuitAndCtrlTTogglesTheDebugPanel()
        {
            using (var run = new HostRun())
            {
                // The 14 s wait outlasts the intro clip, so the map is showing; each Ctrl+T
                // toggles the debug panel, which makes three main-screen prints.
                string first = run.Play("wait 1;click StartButton;wait 14;print;key Ctrl+T;print;click CheatAddDust;key Ctrl+T;print");
                string[] prints = first.Split("=== Main");
                // The intro clip played to its end by itself: the map goes on.
                Assert.Contains("LevelTitle: Level 1", prints[1]);
                Assert.DoesNotContain("[CheatAddDust]", prints[1]);
                Assert.Contains("[CheatAddDust]", prints[2]);
                Assert.DoesNotContain("[CheatAddDust]", prints[3]);

                string second = run.Play("wait 1;click StartButton;wait 3;print");
                // 10000 dust here shows the cheat's dust was saved when the first process quit.
                Assert.Contains("DustValueText: 10000", second);
            }
        }
    }
}
