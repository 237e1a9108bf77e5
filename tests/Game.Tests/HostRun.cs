using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Game.Tests
{
    /// <summary>
    /// Runs the game's start (host/) as a player would: a process fed with commands on standard
    /// input, with its own persistent-data folder and, when asked, its own copy of the data files.
    /// </summary>
    public sealed class HostRun : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-host-" + Guid.NewGuid().ToString("N"));

        public string PersistentDir { get { return Path.Combine(Dir, "Persistent"); } }
        public string DataDir { get { return Path.Combine(Dir, "StreamingAssets"); } }

        private bool mOwnData;

        /// <summary>
        /// The seed of the game's random draws, so that a run repeats.
        /// </summary>
        public int Seed = 1;

        /// <summary>
        /// A copy of the shipped data files with config.json's keys replaced, e.g. "\"Lang\": \"ru\"".
        /// </summary>
        public void SetConfig(params string[] keyValues)
        {
            CopyDir(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), DataDir);
            mOwnData = true;
            string path = Path.Combine(DataDir, "config.json");
            string config = File.ReadAllText(path);
            foreach (string kv in keyValues)
            {
                string key = kv.Substring(0, kv.IndexOf(':'));
                config = Regex.Replace(config, Regex.Escape(key) + @"\s*:\s*[^,\n}]+", kv);
            }
            File.WriteAllText(path, config);
        }

        /// <summary>
        /// Runs the game with the commands; returns what it printed. Errors it logged go to Errors.
        /// </summary>
        public string Play(string commands, string levelFile = null)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            if (levelFile != null)
                info.ArgumentList.Add(levelFile);
            info.Environment["GAME_PERSISTENT_DATA"] = PersistentDir;
            info.Environment["GAME_RANDOM_SEED"] = Seed.ToString();
            if (mOwnData)
                info.Environment["GAME_STREAMING_ASSETS"] = DataDir;

            using (Process p = Process.Start(info))
            {
                var stderr = p.StandardError.ReadToEndAsync();
                p.StandardInput.Write(commands.Replace(";", "\n") + "\n");
                p.StandardInput.Close();
                string stdout = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(120000))
                {
                    p.Kill();
                    throw new TimeoutException("the game did not end");
                }
                // Warnings come one a line; the rest are errors.
                string[] lines = stderr.Result.Split('\n');
                Warnings = string.Join("\n", Array.FindAll(lines, l => l.StartsWith("Warning: ")));
                Errors = string.Join("\n", Array.FindAll(lines, l => !l.StartsWith("Warning: ")));
                return stdout;
            }
        }

        public string Errors { get; private set; }

        public string Warnings { get; private set; }

        /// <summary>
        /// The screens of the output, each from its time on ("3.0s ===\n...").
        /// </summary>
        public static string[] Prints(string output)
        {
            return output.Replace("\r", string.Empty).Split("=== Main at ").Skip(1).ToArray();
        }

        /// <summary>
        /// Starts the run from a saved profile (its JSON text), as the game stores it in the prefs.
        /// </summary>
        public void SaveProfile(string profile)
        {
            Directory.CreateDirectory(PersistentDir);
            File.WriteAllText(Path.Combine(PersistentDir, "PlayerPrefs.json"),
                JsonSerializer.Serialize(new { Ints = new { }, Floats = new { }, Strings = new { PlayerProfile = profile } }));
        }

        /// <summary>
        /// The saved prefs file with the profile's quoting undone, for matching as plain text.
        /// </summary>
        public string SavedPrefs()
        {
            return File.ReadAllText(Path.Combine(PersistentDir, "PlayerPrefs.json")).Replace("\\u0022", "\"").Replace("\\\"", "\"");
        }

        private static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(from))
                CopyDir(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            if (Directory.Exists(Dir))
                Directory.Delete(Dir, true);
        }
    }
}
