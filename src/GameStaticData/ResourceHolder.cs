/*
 * Unity asset grouping the item type, audio clip and multi-literal assets into one referenceable
 * holder.
 */
using UnityEngine;
using Utils;

namespace GameStaticData
{
    [CreateAssetMenu]
    public class ResourceHolder : ScriptableObject
    {
        public MysteryItemType[] ItemTypes;
        public MysteryAudioClip[] AudioClips;
        public MysteryMultiLiteral[] MultiLiterals;
    }
}
