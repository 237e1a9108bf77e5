using UnityEngine;

namespace Utils
{
    /// <summary>
    /// The game's log: messages go to the engine log, where GameScreensController's handler also
    /// writes them to output.log when the config asks for a file log.
    /// </summary>
    public static class MyLog
    {
        /// <summary>
        /// Set from the config's AndroidFileLogEnabled.
        /// </summary>
        public static bool AndroidLogEnabled = false;

        public static void AddLog(string message)
        {
            Debug.Log(message);
        }

        public static void AddWarning(string message)
        {
            Debug.LogWarning(message);
        }
    }
}
