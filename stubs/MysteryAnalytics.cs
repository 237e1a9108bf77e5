// Stand-in for the game's analytics wrapper (Facebook app events and DevToDev): the services are
// not rebuilt; each event is only written to the log.
using UnityEngine;

namespace MysteryMatch
{
    /// <summary>
    /// Awake makes the latest instance the shared one, and each event method only passes its event
    /// name and values to LogEvent.
    /// </summary>
    public class MysteryAnalytics : MonoBehaviour
    {
        public static MysteryAnalytics Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private static void LogEvent(string name, object a, object b = null)
        {
            Debug.Log("ANALYTICS " + name + ": " + a + (b == null ? string.Empty : ", " + b));
        }

        public void DTDLevelCompleteEvent(int levelId) { LogEvent("DTDLevelComplete", levelId); }
        public void DTDLevelLoseEvent(int levelId) { LogEvent("DTDLevelLose", levelId); }
        public void DTDSkipClipEvent(string clipName) { LogEvent("DTDSkipClip", clipName); }
        public void DTDSoftBuyItemEvent(int itemType, int success) { LogEvent("DTDSoftBuyItem", itemType, success); }
        public void DTDSoundSwitchEvent(int on, int kind) { LogEvent("DTDSoundSwitch", on, kind); }
        public void DTDStartLevelEvent(int levelId) { LogEvent("DTDStartLevel", levelId); }
        public void DTDTutorialStartEvent(int levelId) { LogEvent("DTDTutorialStart", levelId); }
        public void DTDTutorialFinishEvent(int levelId) { LogEvent("DTDTutorialFinish", levelId); }
        public void FBLogAchievedLevelEvent(string levelId) { LogEvent("FBLogAchievedLevel", levelId); }
        public void FBLogCompletedTutorialEvent(string id, bool success) { LogEvent("FBLogCompletedTutorial", id, success); }
    }
}
