using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Does Unity's part: sets the folders, registers the scenes, starts the title scene, runs the
    /// frame loop at 30 frames a second of game time and feeds it the commands read from standard
    /// input (see CommandRunner). At the end of input the game quits.
    /// The persistent data folder (PlayerPrefs, output.log, Logs/) is GAME_PERSISTENT_DATA when
    /// set, else PersistentData beside the binary; the data files are GAME_STREAMING_ASSETS when
    /// set, else StreamingAssets beside the binary. GAME_RANDOM_SEED makes the random draws repeatable. A level file named on the command line
    /// (e.g. /Levels/001.json) opens that level; "--preview NAME" opens a preview scene instead
    /// of the title (PreviewScenes.Names).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Application.streamingAssetsPath = Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS")
                ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA")
                ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
            string seed = Environment.GetEnvironmentVariable("GAME_RANDOM_SEED");
            if (seed != null)
                UnityEngine.Random.InitState(int.Parse(seed));
            Application.logMessageReceived += (message, stackTrace, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                    Console.Error.WriteLine(type + ": " + message + "\n" + stackTrace);
                // Warnings too, as the console shows them: one line each.
                if (type == LogType.Warning)
                    Console.Error.WriteLine("Warning: " + message.Replace("\n", " / "));
            };

            Scenes.Register();
            if (args.Length > 1 && args[0] == "--preview")
            {
                PreviewScenes.Load(args[1]);
            }
            else
            {
                SceneManager.LoadScene(MysteryMatch.GameScreensController.TITLE_SCREEN_NAME);
                CommandRunner.Step();
            }

            var runner = new CommandRunner(Console.Out);
            string line;
            while (FrameLoop.Running && (line = Console.ReadLine()) != null)
            {
                try
                {
                    runner.Execute(line);
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException)
                {
                    Console.Out.WriteLine("! " + e.Message);
                }
            }

            Application.Quit();
            CommandRunner.Step();
            return 0;
        }
    }
}
