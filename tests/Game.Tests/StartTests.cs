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
                run.SetConfig("\"Lang\": \"ru\"", "\"ShowDebugControls\": true");
                string screen = run.Play("wait 1;print;click StartButton;wait 0.6;print;wait 0.03;print;wait 0.03;print;wait 0.03;print;wait 0.03;print;wait 1");

                Assert.Contains("=== TitleScreen", screen);
                Assert.Contains("BuildInfoText: 0048", screen);
                // Russian loading phrase climbing to 100%, then the main scene.
                Assert.Matches(@"LoadingText: (Зажигаем фонари|Будим светлячков|Открываем старую книгу)\.\.\. 33%", screen);
                Assert.Contains("... 66%", screen);
                Assert.Contains("... 100%", screen);
                Assert.Contains("=== Main", screen);
                Assert.Equal(string.Empty, run.Errors);
                // A new profile was made and saved with the intro clip marked as seen.
                Assert.Contains("10001", File.ReadAllText(Path.Combine(run.PersistentDir, "PlayerPrefs.json")));
            }
        }
    }
}
