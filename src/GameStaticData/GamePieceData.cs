/*
 * Unity asset, creatable from the Assets menu, holding prefab arrays for horizontally and
 * vertically moving pieces, their trails and dust effects.
 */
using UnityEngine;
using Utils;

namespace GameStaticData
{
    [CreateAssetMenu]
    public class GamePieceData : ScriptableObject
    {
        [Header("Combine Motion Pieces")]
        public GameObject[] MotionPiecesPrefabsHorz;
        public GameObject[] MotionPiecesPrefabsVert;
        public GameObject[] MotionPiecesTrailsPrefabs;
        public GameObject[] DisappearDustPrefabs;
    }
}
