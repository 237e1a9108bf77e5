// Stand-in for UnityEngine.SceneManagement. There are no scene files: the host registers each
// scene by name as a builder that creates its objects in code. Loading tears down the objects of
// the old scene, runs the builder and then activates what it made (Awake/OnEnable), as a scene
// load would; LoadSceneAsync does it over a few frames.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string mName;

        public string name { get { return mName; } }

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in FrameLoop.sObjects)
            {
                if (!go.mDestroyed && go.transform.parent == null && go.mSceneName == mName)
                    roots.Add(go);
            }
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> sBuilders = new Dictionary<string, Action>();
        private static string sActiveScene = string.Empty;
        private static AsyncOperation sPendingOp;
        private static string sPendingScene;
        private static int sPendingFrames;

        /// <summary>
        /// Registers the builder that creates a scene's objects.
        /// </summary>
        public static void RegisterScene(string sceneName, Action builder)
        {
            sBuilders[sceneName] = builder;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { mName = sActiveScene };
        }

        public static void LoadScene(string sceneName)
        {
            Action builder;
            if (!sBuilders.TryGetValue(sceneName, out builder))
                throw new ArgumentException("Scene '" + sceneName + "' is not registered.");

            foreach (GameObject go in FrameLoop.sObjects.ToArray())
            {
                if (!go.mDestroyed && go.transform.parent == null && go.mSceneName == sActiveScene)
                    go.DestroyNow();
            }

            sActiveScene = sceneName;
            var before = new HashSet<GameObject>(FrameLoop.sObjects);
            FrameLoop.sDeferActivation = true;
            try
            {
                builder();
            }
            finally
            {
                FrameLoop.sDeferActivation = false;
            }
            foreach (GameObject go in FrameLoop.sObjects.ToArray())
            {
                if (!before.Contains(go) && go.transform.parent == null)
                    FrameLoop.ActivateTree(go);
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            sPendingOp = new AsyncOperation();
            sPendingScene = sceneName;
            sPendingFrames = 0;
            return sPendingOp;
        }

        internal static void StepLoading()
        {
            if (sPendingOp == null)
                return;
            sPendingFrames++;
            // Progress stops at 0.9 until the scene activates, as Unity's does.
            sPendingOp.mProgress = Math.Min(0.9f, sPendingFrames * 0.3f);
            if (sPendingFrames < 4)
                return;
            AsyncOperation op = sPendingOp;
            sPendingOp = null;
            LoadScene(sPendingScene);
            op.mProgress = 1f;
            op.mIsDone = true;
        }

        internal static void Reset()
        {
            sBuilders.Clear();
            sActiveScene = string.Empty;
            sPendingOp = null;
        }
    }
}
