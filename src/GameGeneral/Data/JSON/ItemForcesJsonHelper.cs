using LitJson;
using static GameGeneral.MedDecorTypes;

namespace GameGeneral.Data.JSON
{
    /// <summary>
    /// Parses forces.json: "decors" holds one medallion decor entry per item type.
    /// </summary>
    public class ItemForcesJsonHelper
    {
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
                decorsData.Decors[desc.MedItemTypeId] = desc;
            }

            return decorsData;
        }
    }
}
