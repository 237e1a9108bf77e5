/*
 * Declares the decor and aura kinds and turns one JSON item into a MedDecorDesc. The constructor
 * reads "itemTypeId" and the "auras" and "inside" arrays. Any entry that fails to parse becomes
 * AURA_EMPTY or DECOR_EMPTY. The index getters return those same empty values instead of throwing.
 * MedDecorsData holds descriptors in a dictionary keyed by item type id, and GetMedDecor returns
 * null for an id that has no entry.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Utils;

namespace GameGeneral
{
    public class MedDecorTypes 
    {
        /// <summary>
        /// Colored kinds come in blocks of four that share the order 0 to 3, so the color index is
        /// the value minus the block start. For example, DECOR_LIZARD_2 is 10 - 8 = 2. DECOR_EMPTY
        /// is the fallback both for an unparsed name and for an out-of-range index.
        /// </summary>
        public enum MedDecorType
        {
            DECOR_BUTTON_0  = 0,    //  red button   
            DECOR_BUTTON_1  = 1,    //  yellow button
            DECOR_BUTTON_2  = 2,    //  blue button  
            DECOR_BUTTON_3  = 3,    //  green button

            DECOR_FIREFLY_0 = 4,    //  red firefly
            DECOR_FIREFLY_1 = 5,    //  yellow firefly
            DECOR_FIREFLY_2 = 6,    //  blue firefly
            DECOR_FIREFLY_3 = 7,    //  green firefly

            DECOR_LIZARD_0  = 8,    //  red lizard
            DECOR_LIZARD_1  = 9,    //  yellow lizard
            DECOR_LIZARD_2  = 10,   //  blue lizard
            DECOR_LIZARD_3  = 11,   //  green lizard

            DECOR_FORCE_EMPTY = 12, //  force fail
            DECOR_FORCE_01_LIGHTNING = 13,        //  lighning rocket
            DECOR_FORCE_01_BOOM = 14,        //  boom square bomb
            DECOR_FORCE_02 = 15,    //  flying rock
            DECOR_FORCE_03 = 16,    //  adga alien

            DECOR_BLOCKER_0 = 17,    //  red blocker
            DECOR_BLOCKER_1 = 18,    //  yellow blocker
            DECOR_BLOCKER_2 = 19,    //  blue blocker
            DECOR_BLOCKER_3 = 20,    //  green blocker

            DECOR_RUNE_0 = 21,    //  crystal red
            DECOR_RUNE_1 = 22,    //  crystal yellow
            DECOR_RUNE_2 = 23,    //  crystal blue
            DECOR_RUNE_3 = 24,    //  crystal green

            DECOR_EMPTY = 25,
        }

        /// <summary>
        /// AURA_EMPTY is the fallback both for an unparsed aura name and for an out-of-range index.
        /// </summary>
        public enum MedAuraType
        {
            AURA_ADD        = 0,        //  0 adding effect
            AURA_CHANGE     = 1,        //  1 swap effect
            AURA_REMOVE     = 2,        //  2 remove def
            AURA_GATHER     = 3,        //  3 gather effect 
            AURA_MOVE       = 4,        //  4 changing place
            AURA_NULL       = 5,        //  5 slow cycle
            AURA_EMPTY      = 6,        //  6 for empty
        }

        public class MedDecorDesc
        {
            public int MedItemTypeId;
            public MedDecorType[] InsideDecors;
            public MedAuraType[] Auras;

            /// <summary>
            /// All three keys must be present. Enum.TryParse takes member names such as
            /// "AURA_GATHER". It also accepts numeric strings, including numbers with no named
            /// member.
            /// </summary>
            public MedDecorDesc (JsonData item)
            {
                MedItemTypeId = (int)item["itemTypeId"];

                JsonData jsonAuras = item["auras"];
                Auras = new MedAuraType[jsonAuras.Count];

                for(int i = 0; i < jsonAuras.Count; i++)
                {
                    // On failure TryParse still writes default(MedAuraType), which is AURA_ADD
                    // (0). The explicit reset stops a bad name from silently becoming an adding
                    // aura.
                    if(!Enum.TryParse((string)jsonAuras[i],out Auras[i]))
                        Auras[i] = MedAuraType.AURA_EMPTY;
                }

                JsonData jsonDecors = item["inside"];
                InsideDecors = new MedDecorType[jsonDecors.Count];

                for(int i = 0; i < jsonDecors.Count; i++)
                {
                    // Here the failure default would be DECOR_BUTTON_0, so the reset to
                    // DECOR_EMPTY is what marks the slot as unparsed.
                    if(!Enum.TryParse((string)jsonDecors[i],out InsideDecors[i]))
                        InsideDecors[i] = MedDecorType.DECOR_EMPTY;
                }
            }

            /// <summary>
            /// Out-of-range indexes are treated as empty slots. For example, index 2 on a
            /// two-element list returns DECOR_EMPTY.
            /// </summary>
            public MedDecorType GetInsideDecor(int index)
            {
                if(index < 0 || index >= InsideDecors.Length)
                              return MedDecorType.DECOR_EMPTY;

                return InsideDecors[index];
            }

            public MedAuraType GetAuraType(int index)
            {
                if(index < 0 || index >= Auras.Length)
                              return MedAuraType.AURA_EMPTY;

                return Auras[index];
            }
     
        }

        public class MedDecorsData
        {
            /// <summary>
            /// Keyed by MedItemTypeId. Adding a second descriptor under an existing key throws,
            /// while the indexer replaces it.
            /// </summary>
            public readonly Dictionary<int, MedDecorDesc> Decors = new Dictionary<int, MedDecorDesc>();

            public MedDecorsData ()
            {
                Decors.Clear();
            }

            /// <summary>
            /// Returns null, not an exception, for an unknown itemTypeId, so callers must
            /// null-check.
            /// </summary>
            public MedDecorDesc GetMedDecor (int itemTypeId)
            {
                MedDecorDesc result;
                return Decors.TryGetValue(itemTypeId, out result) ? result : null;
            }
        }
    }
}
