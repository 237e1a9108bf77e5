using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ToolBox
{
    /// <summary>
    /// Reads the game's data files. Paths start with "/" and are relative to the streaming-assets
    /// folder (the external source) or the Resources folder beside the game (the built-in source).
    /// </summary>
    public static class FileRoutines
    {
        private static string ResourcesPath { get { return Path.Combine(Application.dataPath, "Resources"); } }

        private static string Combine(string root, string relPath)
        {
            return Path.Combine(root, relPath.TrimStart('/', '\\'));
        }

        /// <summary>
        /// The file's text from the streaming assets, else from the resources; null when neither has it.
        /// </summary>
        public static string LoadTextFromExistentSource(string path)
        {
            string external = Combine(Application.streamingAssetsPath, path);
            if (File.Exists(external))
            {
                return File.ReadAllText(external);
            }

            string builtIn = Combine(ResourcesPath, path);
            return File.Exists(builtIn) ? File.ReadAllText(builtIn) : null;
        }

        /// <summary>
        /// The texts of every file in the streaming-assets folder, in name order; empty when there is none.
        /// </summary>
        public static List<string> LoadAllTextFromSourceFolder(string folder)
        {
            return LoadAllText(Combine(Application.streamingAssetsPath, folder));
        }

        public static List<string> LoadAllTextFromResources(string folder)
        {
            return LoadAllText(Combine(ResourcesPath, folder));
        }

        private static List<string> LoadAllText(string dir)
        {
            List<string> texts = new List<string>();
            if (!Directory.Exists(dir))
            {
                return texts;
            }

            List<string> files = new List<string>(Directory.GetFiles(dir));
            files.Sort(System.StringComparer.Ordinal);
            foreach (string file in files)
            {
                texts.Add(File.ReadAllText(file));
            }
            return texts;
        }

        /// <summary>
        /// Creates a folder under the persistent data path.
        /// </summary>
        public static void CreateDir(string relPath)
        {
            Directory.CreateDirectory(Combine(Application.persistentDataPath, relPath));
        }
    }
}
