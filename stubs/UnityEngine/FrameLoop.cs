// Stand-in for Unity's player loop, Time, Application and Debug. FrameLoop.Step is the one entry
// a host calls to advance the game by one frame; messages are found on behaviours by name, and an
// exception from any of them is logged as LogType.Exception while the frame goes on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Behaviours that GameObject registers are driven in a fixed order on each Step: pending
    /// Starts, the physics hook, Update, the tween and component hooks, coroutine steps and
    /// LateUpdate. Input reset and queued destruction follow, and OnApplicationQuit is sent after a
    /// quit request. Activation walks the hierarchy to send Awake once, and OnEnable or OnDisable
    /// as the state changes. Message lookups are cached per type, name and argument count, and
    /// misses are cached too.
    /// </summary>
    public static class FrameLoop
    {
        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        private static readonly List<Object> sDestroyQueue = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> sMessageCache = new Dictionary<string, MethodInfo>();
        private static bool sQuitRequested;

        // While a scene builder runs, objects wait to be activated until it returns.
        internal static bool sDeferActivation;

        /// <summary>
        /// False once Application.Quit has been handled.
        /// </summary>
        public static bool Running { get; private set; } = true;

        /// <summary>
        /// Advances the game by one frame of deltaTime seconds.
        /// </summary>
        public static void Step(float deltaTime)
        {
            if (!Running)
                return;
            Time.Advance(deltaTime);
            SceneManagement.SceneManager.StepLoading();
            RunPendingStarts();
            // Physics runs once per Step with no fixed timestep, unlike Unity's FixedUpdate, which
            // may run zero or several times in a frame.
            EngineHooks.PhysicsStep();

            foreach (MonoBehaviour b in sBehaviours.ToArray())
            {
                if (b.mStarted && !b.mDestroyed && b.isActiveAndEnabled)
                    SendMessage(b, "Update");
            }

            EngineHooks.TweenStep(deltaTime);
            EngineHooks.ComponentStep(deltaTime);

            foreach (MonoBehaviour b in sBehaviours.ToArray())
            {
                if (b.mDestroyed)
                    continue;
                foreach (Coroutine co in b.mCoroutines.ToArray())
                    co.Step();
            }

            foreach (MonoBehaviour b in sBehaviours.ToArray())
            {
                if (b.mStarted && !b.mDestroyed && b.isActiveAndEnabled)
                    SendMessage(b, "LateUpdate");
            }

            Input.EndFrame();
            ProcessDestroyQueue();

            if (sQuitRequested)
            {
                foreach (MonoBehaviour b in sBehaviours.ToArray())
                {
                    if (!b.mDestroyed)
                        SendMessage(b, "OnApplicationQuit");
                }
                Running = false;
            }
        }

        /// <summary>
        /// Destroys every object and clears the loop, time, input, tweens and scenes, as a fresh start.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                if (go.transform.parent == null)
                    go.DestroyNow();
            }
            sObjects.Clear();
            sBehaviours.Clear();
            sDestroyQueue.Clear();
            sQuitRequested = false;
            sDeferActivation = false;
            Running = true;
            Time.Reset();
            Input.EndFrame();
            PlayerPrefs.Unload();
            SceneManagement.SceneManager.Reset();
            EngineHooks.Reset();
        }

        internal static void RequestQuit()
        {
            sQuitRequested = true;
        }

        #region registry
        internal static void RegisterObject(GameObject go)
        {
            go.mSceneName = SceneManagement.SceneManager.GetActiveScene().name;
            sObjects.Add(go);
        }

        internal static void UnregisterObject(GameObject go)
        {
            sObjects.Remove(go);
            foreach (Component c in go.mComponents)
            {
                if (c is MonoBehaviour)
                    sBehaviours.Remove((MonoBehaviour)c);
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!sDestroyQueue.Contains(obj))
                sDestroyQueue.Add(obj);
        }

        private static void ProcessDestroyQueue()
        {
            while (sDestroyQueue.Count > 0)
            {
                Object obj = sDestroyQueue[0];
                sDestroyQueue.RemoveAt(0);
                obj.DestroyNow();
            }
        }
        #endregion

        #region activation
        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (!wasActive && isActive)
                ActivateTree(go);
            else if (wasActive && !isActive)
                DeactivateTree(go);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (sDeferActivation || go.mDestroyed || !go.activeInHierarchy)
                return;
            foreach (Component c in go.mComponents.ToArray())
                ActivateComponent(c);
            foreach (Transform child in go.transform.mChildren.ToArray())
                ActivateTree(child.gameObject);
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
                DeactivateComponent(c);
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                if (child.gameObject.activeSelf)
                    DeactivateTree(child.gameObject);
            }
        }

        // Awake on first activation, then OnEnable when the behaviour is enabled.
        internal static void ActivateComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || sDeferActivation || b.mDestroyed || !b.gameObject.activeInHierarchy)
                return;
            if (!b.mAwoken)
            {
                b.mAwoken = true;
                SendMessage(b, "Awake");
            }
            if (b.enabled && !b.mEnabledState && b.gameObject.activeInHierarchy && !b.mDestroyed)
            {
                b.mEnabledState = true;
                SendMessage(b, "OnEnable");
            }
        }

        internal static void DeactivateComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null)
                return;
            if (b.mEnabledState)
            {
                b.mEnabledState = false;
                SendMessage(b, "OnDisable");
            }
            if (b is MonoBehaviour && !b.gameObject.activeInHierarchy)
                ((MonoBehaviour)b).StopAllCoroutines();
        }

        private static void RunPendingStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour b in sBehaviours.ToArray())
                {
                    if (b.mStarted || !b.mAwoken || b.mDestroyed || !b.isActiveAndEnabled)
                        continue;
                    b.mStarted = true;
                    any = true;
                    SendMessage(b, "Start");
                }
            }
        }
        #endregion

        #region messages
        /// <summary>
        /// Calls a message method by name (public or not, declared on the type or a base type);
        /// returns false when the behaviour has none.
        /// </summary>
        public static bool SendMessage(Component target, string methodName, params object[] args)
        {
            MethodInfo m = FindMessage(target.GetType(), methodName, args.Length);
            if (m == null)
                return false;
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        private static MethodInfo FindMessage(Type type, string methodName, int argCount)
        {
            string key = type.AssemblyQualifiedName + ":" + methodName + ":" + argCount;
            MethodInfo found;
            if (sMessageCache.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            sMessageCache[key] = found;
            return found;
        }
        #endregion
    }

    /// <summary>
    /// Per-frame work of the other stand-in systems (tweens, 2D triggers, animators, video).
    /// </summary>
    internal static partial class EngineHooks
    {
        static partial void OnPhysicsStep();
        static partial void OnTweenStep(float deltaTime);
        static partial void OnComponentStep(float deltaTime);
        static partial void OnComponentReset();
        static partial void OnTweenReset();

        internal static void PhysicsStep() { OnPhysicsStep(); }
        internal static void TweenStep(float deltaTime) { OnTweenStep(deltaTime); }
        internal static void ComponentStep(float deltaTime) { OnComponentStep(deltaTime); }
        internal static void Reset() { OnComponentReset(); OnTweenReset(); }
    }

    public static class Time
    {
        internal static double sTime;

        public static float deltaTime { get; private set; }
        public static float time { get { return (float)sTime; } }
        /// <summary>
        /// This returns the stepped game time, so it only moves with Step, unlike Unity, where it
        /// reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)sTime; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            sTime += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            sTime = 0;
            deltaTime = 0;
            frameCount = 0;
        }
    }

    /// <summary>
    /// There is no Assert member here, while Unity has Assert = 1 between Error and Warning.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static string sPersistentDataPath;
        private static string sStreamingAssetsPath;

        /// <summary>
        /// This is the folder of the running binaries, not Unity's game data folder.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory; } }

        /// <summary>
        /// Settable here: PlayerPrefs and the game's logs live under it.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (sPersistentDataPath == null)
                    sPersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(sPersistentDataPath);
                return sPersistentDataPath;
            }
            set { sPersistentDataPath = value; }
        }

        /// <summary>
        /// Settable here; by default the StreamingAssets folder beside the binaries.
        /// </summary>
        public static string streamingAssetsPath
        {
            get { return sStreamingAssetsPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
            set { sStreamingAssetsPath = value; }
        }

        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            FrameLoop.RequestQuit();
        }

        internal static void Log(string message, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers != null)
                handlers(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Log(message == null ? "Null" : message.ToString(), string.Empty, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Log(message == null ? "Null" : message.ToString(), string.Empty, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Log(message == null ? "Null" : message.ToString(), string.Empty, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
        }
    }
}
