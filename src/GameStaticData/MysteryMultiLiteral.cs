/*
 * Unity asset binding a literal name to a list of string values.
 */
using UnityEngine;
using Utils;

namespace GameStaticData
{
    [CreateAssetMenu]
    public class MysteryMultiLiteral : ScriptableObject
    {
        public string LiteralName;
        public string[] Values;
    }
}
