/// <summary>
/// What every tome's tables hold: the dust and crystal ranges, and the dust multiplier of each
/// map block.
/// </summary>
public class FoliantTable
{
    public float DustAmountMin;
    public float DustAmountMax;
    public int CrystalAmountMin;
    public int CrystalAmountMax;
    public float[] DustMultipliers;
}

/// <summary>
/// Reward tables of the low tome, one entry per map block in the per-block arrays. Item tables
/// are "id-weight;id-weight" with ItemType ids.
/// </summary>
public class LowFoliant : FoliantTable
{
    /// <summary>
    /// Chance out of 100 of crystals instead of a booster.
    /// </summary>
    public int CrystalOrBoosterProbability;
    public string[] Boosters;

    public void Init()
    {
        DustAmountMin = 5f;
        DustAmountMax = 10f;
        CrystalAmountMin = 1;
        CrystalAmountMax = 5;
        CrystalOrBoosterProbability = 50;
        Boosters = new string[] { "0-50;3-30;4-20", "0-40;3-30;4-20;1-10", "1-40;3-20;4-20;5-10;6-10" };
        DustMultipliers = new float[] { 1f, 1.5f, 2f };
    }
}

/// <summary>
/// Reward tables of the middle tome: dust and crystals, then a booster, a medallion or more
/// crystals by BoosterOrForcesOrCrystals weights out of 100.
/// </summary>
public class MiddleFoliant : FoliantTable
{
    public int Crystal2AddAmountMin;
    public int Crystal2AddAmountMax;
    public int[] BoosterOrForcesOrCrystals;
    public string[] Boosters;
    public string[] Forces;

    public void Init()
    {
        DustAmountMin = 10f;
        DustAmountMax = 20f;
        CrystalAmountMin = 3;
        CrystalAmountMax = 8;
        Crystal2AddAmountMin = 2;
        Crystal2AddAmountMax = 5;
        BoosterOrForcesOrCrystals = new int[] { 50, 30 };
        Boosters = new string[] { "1-40;4-30;5-30", "1-30;4-30;5-20;6-20", "2-20;4-30;5-25;6-25" };
        Forces = new string[] { "10-50;11-50", "10-30;11-30;12-40", "12-40;13-30;14-30" };
        DustMultipliers = new float[] { 1f, 1.5f, 2f };
    }
}

/// <summary>
/// Reward tables of the high tome: dust and crystals, a mid or strong booster or more crystals,
/// and always a medallion from the level 2 table (Forces2OrForces1 out of 100) or the level 1 one.
/// </summary>
public class HightFoliant : FoliantTable
{
    public int Crystal2AddAmountMin;
    public int Crystal2AddAmountMax;
    public int[] MidBoosterOrStrongBoosterOrCrystals;
    public string[] MidBoosters;
    public string[] StrongBoosters;
    public int Forces2OrForces1;
    public string[] Forces1;
    public string[] Forces2;

    public void Init()
    {
        DustAmountMin = 20f;
        DustAmountMax = 40f;
        CrystalAmountMin = 5;
        CrystalAmountMax = 12;
        Crystal2AddAmountMin = 3;
        Crystal2AddAmountMax = 8;
        MidBoosterOrStrongBoosterOrCrystals = new int[] { 50, 30 };
        MidBoosters = new string[] { "1-50;5-50", "1-40;5-30;6-30", "1-30;5-35;6-35" };
        StrongBoosters = new string[] { "2-60;3-40", "2-50;3-50", "2-40;3-60" };
        Forces2OrForces1 = 30;
        Forces1 = new string[] { "10-50;11-50", "10-30;11-30;12-40", "11-30;12-30;13-40" };
        Forces2 = new string[] { "13-50;14-50", "13-30;14-30;15-40", "14-40;15-60" };
        DustMultipliers = new float[] { 1f, 1.5f, 2f };
    }
}
