/*
 * Unity asset pairing an audio clip with a playback volume (default 1.0) and a text description.
 */
using UnityEngine;

namespace GameStaticData
{
    [CreateAssetMenu]
    public class MysteryAudioClip : ScriptableObject
    {
        public AudioClip ClipFile;
        public float Volume = 1.0f;
        public string Description = string.Empty;
    }
}
