using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts every test from a fresh engine with its own persistent-data and streaming-assets folders.
    /// </summary>
    public abstract class EngineTestBase : IDisposable
    {
        protected const float FrameTime = 1f / 30f;

        protected readonly string TempDir;
        protected readonly string DataDir;

        protected EngineTestBase()
        {
            FrameLoop.Reset();
            TempDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            DataDir = Path.Combine(TempDir, "StreamingAssets");
            Directory.CreateDirectory(DataDir);
            Application.persistentDataPath = Path.Combine(TempDir, "Persistent");
            Application.streamingAssetsPath = DataDir;
            UnityEngine.Random.InitState(1234);
        }

        public void Dispose()
        {
            FrameLoop.Reset();
            Directory.Delete(TempDir, true);
        }

        protected void WriteDataFile(string relPath, string text)
        {
            string path = Path.Combine(DataDir, relPath.TrimStart('/'));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Runs the frame loop for the given seconds of game time at 30 frames per second.
        /// </summary>
        protected static void Wait(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++)
                FrameLoop.Step(FrameTime);
        }
    }
}
