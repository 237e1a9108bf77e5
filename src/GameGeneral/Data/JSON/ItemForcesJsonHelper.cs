/*
 * Turns forces.json text into lookup tables. ParseItemForcesData builds an ItemForcesData keyed by
 * item type id, where each force holds its effect lists keyed by charge value and each effect is
 * read by ParseEffectDesc. ParseMedDecorsData builds a MedDecorsData keyed by MedItemTypeId, and
 * the MedDecorDesc constructor reads each entry. Both public parsers read the whole text with
 * LitJson and return an empty container when their top-level key is missing.
 */
using System;
using System.Collections.Generic;
using LitJson;
using MysteryMatch.MedForces;
using static GameGeneral.MedDecorTypes;

namespace GameGeneral.Data.JSON
{
    /// <summary>
    /// Parses forces.json: "forces" holds one medallion force per item type and "decors" holds one
    /// medallion decor entry per item type.
    /// </summary>
    public class ItemForcesJsonHelper
    {
        /// <summary>
        /// Reads the top-level "forces" array. Each force has "itemTypeId" and "charges", a list of
        /// {"charge": 1..3, "effects": [effect, ...]}.
        /// </summary>
        public static ItemForcesData ParseItemForcesData(string rawText)
        {
            JsonData rootNode = JsonMapper.ToObject(rawText);
            ItemForcesData forcesData = new ItemForcesData();

            // Text without a "forces" key gives an empty table rather than an error.
            if (!rootNode.Keys.Contains("forces"))
            {
                return forcesData;
            }

            JsonData forceNodes = rootNode["forces"];
            for (int i = 0; i < forceNodes.Count; i++)
            {
                JsonData forceNode = forceNodes[i];
                ItemForceDesc force = new ItemForceDesc();
                // Unlike the optional effect keys, "itemTypeId", "charges", "charge" and "effects"
                // are read without a Keys check.
                force.ItemTypeId = (int)forceNode["itemTypeId"];

                JsonData chargeNodes = forceNode["charges"];
                for (int j = 0; j < chargeNodes.Count; j++)
                {
                    JsonData chargeNode = chargeNodes[j];
                    JsonData effectNodes = chargeNode["effects"];
                    List<MedEffectDesc> effects = new List<MedEffectDesc>(effectNodes.Count);
                    for (int k = 0; k < effectNodes.Count; k++)
                    {
                        effects.Add(ParseEffectDesc(effectNodes[k]));
                    }

                    // If one force repeats a charge value, the later list replaces the earlier
                    // one. GetEffectsList gives an empty list for any charge that is not listed.
                    force.ChargeEffects[(int)chargeNode["charge"]] = effects;
                }

                // Forces that share an itemTypeId keep only the last one.
                forcesData.Forces[force.ItemTypeId] = force;
            }

            return forcesData;
        }

        /// <summary>
        /// Expects "effectId" as a MedEffectType name; a name that fails to parse becomes
        /// ME_UNKNOWN. "strength" is an int or an int array; the other keys are optional.
        /// </summary>
        protected static MedEffectDesc ParseEffectDesc(JsonData effectNode)
        {
            MedEffectDesc desc = new MedEffectDesc();

            // TryParse writes straight into EffectId, and on failure it leaves the enum's default
            // value there, so the reset is needed. The field's ME_EMPTY initializer never survives
            // this method.
            if (!Enum.TryParse((string)effectNode["effectId"], out desc.EffectId))
            {
                desc.EffectId = MedEffectType.ME_UNKNOWN;
            }

            if (effectNode.Keys.Contains("strength"))
            {
                JsonData strengthNode = effectNode["strength"];
                // A scalar 3 becomes {3}, and an array [1,2,4] keeps its order. Without the key,
                // Strength stays the empty array.
                if (strengthNode.IsArray)
                {
                    desc.Strength = new int[strengthNode.Count];
                    for (int i = 0; i < strengthNode.Count; i++)
                    {
                        desc.Strength[i] = (int)strengthNode[i];
                    }
                }
                else
                {
                    desc.Strength = new int[] { (int)strengthNode };
                }
            }

            // Missing keys give 0 or false. The && evaluates the bool cast only when the key
            // exists.
            desc.Mode = effectNode.Keys.Contains("mode") ? (int)effectNode["mode"] : 0;
            desc.Option = effectNode.Keys.Contains("option") ? (int)effectNode["option"] : 0;
            desc.ChooseColor = effectNode.Keys.Contains("chooseColor") && (bool)effectNode["chooseColor"];
            desc.OutOfQueue = effectNode.Keys.Contains("outOfQueue") && (bool)effectNode["outOfQueue"];

            return desc;
        }

        public static MedDecorsData ParseMedDecorsData(string rawText)
        {
            JsonData rootNode = JsonMapper.ToObject(rawText);
            MedDecorsData decorsData = new MedDecorsData();

            if (!rootNode.Keys.Contains("decors"))
            {
                return decorsData;
            }

            JsonData decorNodes = rootNode["decors"];
            for (int i = 0; i < decorNodes.Count; i++)
            {
                MedDecorDesc desc = new MedDecorDesc(decorNodes[i]);
                // Decors that share an item type id keep only the last one.
                decorsData.Decors[desc.MedItemTypeId] = desc;
            }

            return decorsData;
        }
    }
}
