/*
 * Rolls the rewards for opening a foliant of one of three tiers and reports them through four
 * public delegates: dust amount, crystal amount, booster type and force type. SetType chooses the
 * tier and SetBlock sets an index that picks which weighted table string and dust multiplier each
 * roll uses. Start builds the three tier tables once, so OpenFoliant depends on Start having run.
 * Each open rolls dust, then crystals capped by how little dust fell, then one or more weighted
 * item picks. It invokes only the delegates that are set, logs the result and resets the roll
 * fields to zero or NONE.
 */
using System.Collections.Generic;
using UnityEngine;

public class MysteryFoliant : MonoBehaviour
{
    /// <summary>
    /// Each handler field may be null. Every invoke is guarded, so with no subscriber a roll only
    /// reaches the log.
    /// </summary>
    public delegate void IsAddDustHandler(int dust);
    public IsAddDustHandler IsAddDust;

    public delegate void IsAddCrystalHandler(int crystal);
    public IsAddCrystalHandler IsAddCrystal;

    public delegate void IsAddBoosterHandler(ItemType booster);
    public IsAddBoosterHandler IsAddBooster;

    public delegate void IsAddForceHandler(ItemType force);
    public IsAddForceHandler IsAddForce;

    /// <summary>
    /// Tier chosen by SetType. OpenFoliant acts only on the three foliant types and does nothing
    /// for any other value.
    /// </summary>
    private ItemType type;

    /// <summary>
    /// Index into every per-block table string and dust multiplier array, so it must be in range
    /// for the tier being opened.
    /// </summary>
    private int currentBlock;

    private LowFoliant lFoliant;
    private MiddleFoliant mFoliant;
    private HightFoliant hFoliant;

    private bool isInitComplete;

    /// <summary>
    /// Per-open results are kept in fields so the log line can report them. They are reset at the
    /// end of each open.
    /// </summary>
    private float dustValue;
    private int crystalValue;
    private int crystal2Value;
    private ItemType boosterValue = ItemType.NONE;
    private ItemType booster2Value = ItemType.NONE;
    private ItemType forceValue = ItemType.NONE;
    private ItemType force2Value = ItemType.NONE;

    private void Start()
    {
        Init();
    }

    public void SetType(ItemType t)
    {
        type = t;
    }

    public void SetBlock(int b)
    {
        currentBlock = b;
    }

    /// <summary>
    /// An unset type fails all three tests, and so does any type other than the three tiers, so
    /// nothing is rolled.
    /// </summary>
    public void OpenFoliant()
    {
        if(type==ItemType.LOW_FOLIANT)
        {
            OpenLowFoliant();
        }
        if(type==ItemType.MIDDLE_FOLIANT)
        {
            OpenMiddleFoliant();
        }
        if(type==ItemType.HIGHT_FOLIANT)
        {
            OpenHightFoliant();
        }
    }

    /// <summary>
    /// Each tier table is created and initialised here. Calling OpenFoliant before Start would find
    /// them null.
    /// </summary>
    private void Init()
    {
        if (!isInitComplete)
        {
            lFoliant = new LowFoliant();
            lFoliant.Init();

            mFoliant = new MiddleFoliant();
            mFoliant.Init();

            hFoliant = new HightFoliant();
            hFoliant.Init();

            isInitComplete = true;
        }
    }

    /// <summary>
    /// Low tier: one dust roll, then either crystals or a single booster, never both.
    /// </summary>
    private void OpenLowFoliant()
    {
        dustValue = Random.Range(lFoliant.DustAmountMin, lFoliant.DustAmountMax);

        // Integer roll in 0..99, because the int overload of Random.Range excludes its upper
        // bound. A roll below CrystalOrBoosterProbability gives crystals; any other roll gives a
        // booster.
        int probabilityAddC = Random.Range(0, 100);  // Попадание в кристалы или в самоцвет
        if (probabilityAddC < lFoliant.CrystalOrBoosterProbability)
        {
            float percentDust = dustValue / lFoliant.DustAmountMax * 100;  // Процент сколько упало сажи от максимальное возможное количество
            float currentChance = 100 - percentDust;   // Текущий шанс выпадания кристалов после открытия
            
            // Пропорциональный коэффициент выпадания кристалов зубля текущего шанса
            float step = ((float)lFoliant.CrystalAmountMax - lFoliant.CrystalAmountMin) / 100 * currentChance + lFoliant.CrystalAmountMin;
            // Less dust raises the crystal cap, and the step is truncated toward zero. For
            // example, with dust 10 to 100 a roll of 25 is 25 percent, leaving a chance of 75.
            // With crystals 2 to 10 the step is 8 / 100 * 75 + 2 = 8. A maximum dust roll leaves a
            // chance of 0, and the step equals the minimum.
            int currentStep = (int)step;

            // When the cap equals the minimum, Random.Range returns the minimum.
            crystalValue = Random.Range(lFoliant.CrystalAmountMin, currentStep);
            if (IsAddCrystal != null)
            {
                IsAddCrystal.Invoke(crystalValue);
            }
        }
        else // Добавляется случайный самоцвет
        {
            //Разбираем данные
            string[] boosters = lFoliant.Boosters[currentBlock].Split(';');
            // The block's table string is a list of id-weight pairs separated by semicolons. Ids
            // are kept as text, and weights are summed into running totals.
            List<string> ids = new List<string>();
            List<string> chances = new List<string>();
            int maxAll = 0;
            List<int> allChances = new List<int>();
            for (int i = 0; i < boosters.Length; i++)
            {
                // Each pair must contain a dash and integer parts; otherwise the index on the
                // split result or int.Parse throws.
                string[] info = boosters[i].Split('-');
                ids.Add(info[0]);
                chances.Add(info[1]);
                maxAll += int.Parse(chances[i]);
                // Running totals turn weights into bands. Weights 30 and 70 give totals 30 and
                // 100, so the two ids own rolls 0..29 and 30..99.
                allChances.Add(maxAll);
            }

            // Вычисляем какой самоцвет выдать
            int current = Random.Range(0, maxAll);
            // Walks the bands to find the one that holds current. With the totals above, a roll of
            // 45 is not below 30 but is below 100, so the second id is chosen.
            for (int i = 0; i < allChances.Count; i++)
            {
                int ii = i + 1;
                if (ii <= allChances.Count)
                {
                    if (i == 0)
                    {
                        if ((current >= 0) && (current < allChances[i]))
                        {
                            // The id text is parsed and cast to ItemType, so ids are numeric
                            // ItemType values.
                            boosterValue = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                    else
                    {
                        // old and ii index the previous and current totals, so the band tested
                        // runs from the previous total up to, but not including, this total.
                        int old = i-1;
                        ii--;
                        if ((current >= allChances[old]) && (current < allChances[ii]))
                        {
                            boosterValue = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                }
            }

            // If every weight is zero the roll is 0 and no band contains it, so NONE is passed on.
            if (IsAddBooster != null)
            {
                IsAddBooster.Invoke(boosterValue);
            }
        }

        // The multiplier is applied after the crystal cap, so the cap depends only on the raw dust
        // roll. The value passed on is truncated to an int.
        dustValue = dustValue * lFoliant.DustMultipliers[currentBlock];
        if (IsAddDust != null)
        {
            IsAddDust.Invoke((int)dustValue);
        }

        Debug.Log("Little Foliant Add Dust: " + dustValue + " Add Crystals: " + crystalValue + " Add buster: " + boosterValue.ToString());

        // Resetting makes the next open, and its log line, start from zero and NONE.
        dustValue = 0;
        crystalValue = 0;
        boosterValue = ItemType.NONE;
    }

    /// <summary>
    /// Middle tier: dust and crystals are always rolled and reported, then exactly one of three
    /// outcomes follows: a booster, a force, or a second crystal grant.
    /// </summary>
    private void OpenMiddleFoliant()
    {
        dustValue = Random.Range(mFoliant.DustAmountMin, mFoliant.DustAmountMax);

        float percentDust = dustValue / mFoliant.DustAmountMax * 100;  // Процент сколько упало сажи от максимальное возможное количество
        float currentChance = 100 - percentDust;   // Текущий шанс выпадания кристалов после открытия

        // Пропорциональный коэффициент выпадания кристалов зубля текущего шанса
        float step = ((float)mFoliant.CrystalAmountMax - mFoliant.CrystalAmountMin) / 100 * currentChance + mFoliant.CrystalAmountMin;
        int currentStep = (int)step;

        crystalValue = Random.Range(mFoliant.CrystalAmountMin, currentStep);
        if (IsAddCrystal != null)
        {
            IsAddCrystal.Invoke(crystalValue);
        }

        // One roll in 0..99 picks the outcome against running totals of BoosterOrForcesOrCrystals.
        int probability = Random.Range(0, 100);

        List<int> chances = new List<int>();
        int max = 0;
        // Weights 50, 30 and 20 give totals 50, 80 and 100. Rolls 0..49 give a booster, 50..79 a
        // force, and every other roll the extra crystals. The array needs at least two entries for
        // the band tests below.
        for(int i=0; i < mFoliant.BoosterOrForcesOrCrystals.Length; i++)
        {
            max += mFoliant.BoosterOrForcesOrCrystals[i];
            chances.Add(max);
        }

        if ((probability >= 0) && (probability < chances[0]))
        {
            // Booster

            //Разбираем данные
            string[] boosters = mFoliant.Boosters[currentBlock].Split(';');
            // Same id-weight parsing and band search as the low tier, run against this block's
            // booster table.
            List<string> ids = new List<string>();
            List<string> chances2 = new List<string>();
            int maxAll = 0;
            List<int> allChances = new List<int>();
            for (int i = 0; i < boosters.Length; i++)
            {
                string[] info = boosters[i].Split('-');
                ids.Add(info[0]);
                chances2.Add(info[1]);
                maxAll += int.Parse(chances2[i]);
                allChances.Add(maxAll);
            }

            // Вычисляем какой самоцвет выдать
            int current = Random.Range(0, maxAll);
            for (int i = 0; i < allChances.Count; i++)
            {
                int ii = i + 1;
                if (ii <= allChances.Count)
                {
                    if (i == 0)
                    {
                        if ((current >= 0) && (current < allChances[i]))
                        {
                            boosterValue = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                    else
                    {
                        int old = i - 1;
                        ii--;
                        if ((current >= allChances[old]) && (current < allChances[ii]))
                        {
                            boosterValue = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                }
            }

            if (IsAddBooster != null)
            {
                IsAddBooster.Invoke(boosterValue);
            }
        }
        else if ((probability >= chances[0]) && (probability < chances[1]))
        {
            // Force

            //Разбираем данные
            string[] forces = mFoliant.Forces[currentBlock].Split(';');
            // The force table uses the same format. Its pick goes to forceValue and is reported
            // through IsAddForce.
            List<string> ids = new List<string>();
            List<string> chances2 = new List<string>();
            int maxAll = 0;
            List<int> allChances = new List<int>();
            for (int i = 0; i < forces.Length; i++)
            {
                string[] info = forces[i].Split('-');
                ids.Add(info[0]);
                chances2.Add(info[1]);
                maxAll += int.Parse(chances2[i]);
                allChances.Add(maxAll);
            }

            // Вычисляем какой самоцвет выдать
            int current = Random.Range(0, maxAll);
            for (int i = 0; i < allChances.Count; i++)
            {
                int ii = i + 1;
                if (ii <= allChances.Count)
                {
                    if (i == 0)
                    {
                        if ((current >= 0) && (current < allChances[i]))
                        {
                            forceValue = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                    else
                    {
                        int old = i - 1;
                        ii--;
                        if ((current >= allChances[old]) && (current < allChances[ii]))
                        {
                            forceValue = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                }
            }

            if (IsAddForce != null)
            {
                IsAddForce.Invoke(forceValue);
            }
        }
        else                                                       // Это если выпало три кристала
        {
            // Uses the same dust percentage as the first crystal roll, so a low dust roll also
            // raises the cap of this second grant, which is computed with the Crystal2 bounds.
            float currentChance2 = 100 - percentDust;   // Текущий шанс выпадания кристалов после открытия

            // Пропорциональный коэффициент выпадания кристалов зубля текущего шанса
            float step2 = ((float)mFoliant.Crystal2AddAmountMax - mFoliant.Crystal2AddAmountMin) / 100 * currentChance2 + mFoliant.Crystal2AddAmountMin;
            int currentStep2 = (int)step2;

            // The second grant is reported through IsAddCrystal as its own call, after the first
            // grant.
            crystal2Value = Random.Range(mFoliant.Crystal2AddAmountMin, currentStep2);
            if (IsAddCrystal != null)
            {
                IsAddCrystal.Invoke(crystal2Value);
            }
        }
        
        // Dust is reported last, after the crystal and item callbacks.
        dustValue = dustValue * mFoliant.DustMultipliers[currentBlock];
        if (IsAddDust != null)
        {
            IsAddDust.Invoke((int)dustValue);
        }

        Debug.Log("Middle Foliant Add Dust: " + dustValue + " Add Crystals: " + crystalValue + " Add Crystals2: " + crystal2Value + " Add buster: " + boosterValue.ToString() + " Add force: " + forceValue.ToString());

        // Resetting makes every field start from zero or NONE on the next open.
        dustValue = 0;
        crystalValue = 0;
        crystal2Value = 0;
        boosterValue = ItemType.NONE;
        forceValue = ItemType.NONE;
    }

    /// <summary>
    /// High tier: dust and crystals work as in the middle tier. Two independent rolls follow: one
    /// chooses among a mid booster, a strong booster or extra crystals, and the other chooses force
    /// level 2 or level 1. Each open therefore reports exactly one force pick.
    /// </summary>
    private void OpenHightFoliant()
    {
        dustValue = Random.Range(hFoliant.DustAmountMin, hFoliant.DustAmountMax);

        float percentDust = dustValue / hFoliant.DustAmountMax * 100;  // Процент сколько упало сажи от максимальное возможное количество
        float currentChance = 100 - percentDust;   // Текущий шанс выпадания кристалов после открытия

        // Пропорциональный коэффициент выпадания кристалов зубля текущего шанса
        float step = ((float)hFoliant.CrystalAmountMax - hFoliant.CrystalAmountMin) / 100 * currentChance + hFoliant.CrystalAmountMin;
        int currentStep = (int)step;

        crystalValue = Random.Range(hFoliant.CrystalAmountMin, currentStep);
        if (IsAddCrystal != null)
        {
            IsAddCrystal.Invoke(crystalValue);
        }

        // Same banding as the middle tier, this time over MidBoosterOrStrongBoosterOrCrystals.
        int probability = Random.Range(0, 100);
        List<int> chances = new List<int>();
        int max = 0;
        for (int i = 0; i < hFoliant.MidBoosterOrStrongBoosterOrCrystals.Length; i++)
        {
            max += hFoliant.MidBoosterOrStrongBoosterOrCrystals[i];
            chances.Add(max);
        }

        if ((probability >= 0) && (probability < chances[0]))
        {
            // Mid Booster

            //Разбираем данные
            string[] boosters = hFoliant.MidBoosters[currentBlock].Split(';');
            // Mid boosters are stored in boosterValue and strong ones in booster2Value, so the log
            // shows which band was hit. Both are reported through IsAddBooster.
            List<string> ids = new List<string>();
            List<string> chances2 = new List<string>();
            int maxAll = 0;
            List<int> allChances = new List<int>();
            for (int i = 0; i < boosters.Length; i++)
            {
                string[] info = boosters[i].Split('-');
                ids.Add(info[0]);
                chances2.Add(info[1]);
                maxAll += int.Parse(chances2[i]);
                allChances.Add(maxAll);
            }

            // Вычисляем какой самоцвет выдать
            int current = Random.Range(0, maxAll);
            for (int i = 0; i < allChances.Count; i++)
            {
                int ii = i + 1;
                if (ii <= allChances.Count)
                {
                    if (i == 0)
                    {
                        if ((current >= 0) && (current < allChances[i]))
                        {
                            boosterValue = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                    else
                    {
                        int old = i - 1;
                        ii--;
                        if ((current >= allChances[old]) && (current < allChances[ii]))
                        {
                            boosterValue = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                }
            }

            if (IsAddBooster != null)
            {
                IsAddBooster.Invoke(boosterValue);
            }
        }
        else if ((probability >= chances[0]) && (probability < chances[1]))
        {
            //Hight Booster

            //Разбираем данные
            string[] boosters = hFoliant.StrongBoosters[currentBlock].Split(';');
            // Strong booster table for the block, parsed and searched the same way.
            List<string> ids = new List<string>();
            List<string> chances2 = new List<string>();
            int maxAll = 0;
            List<int> allChances = new List<int>();
            for (int i = 0; i < boosters.Length; i++)
            {
                string[] info = boosters[i].Split('-');
                ids.Add(info[0]);
                chances2.Add(info[1]);
                maxAll += int.Parse(chances2[i]);
                allChances.Add(maxAll);
            }

            // Вычисляем какой самоцвет выдать
            int current = Random.Range(0, maxAll);
            for (int i = 0; i < allChances.Count; i++)
            {
                int ii = i + 1;
                if (ii <= allChances.Count)
                {
                    if (i == 0)
                    {
                        if ((current >= 0) && (current < allChances[i]))
                        {
                            booster2Value = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                    else
                    {
                        int old = i - 1;
                        ii--;
                        if ((current >= allChances[old]) && (current < allChances[ii]))
                        {
                            booster2Value = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                }
            }

            if (IsAddBooster != null)
            {
                IsAddBooster.Invoke(booster2Value);
            }
        }
        else                                                       // Это если выпало три кристала
        {
            // Second crystal grant with the Crystal2 bounds, capped by the same dust percentage as
            // the first.
            float currentChance2 = 100 - percentDust;   // Текущий шанс выпадания кристалов после открытия

            // Пропорциональный коэффициент выпадания кристалов зубля текущего шанса
            float step2 = ((float)hFoliant.Crystal2AddAmountMax - hFoliant.Crystal2AddAmountMin) / 100 * currentChance2 + hFoliant.Crystal2AddAmountMin;
            int currentStep2 = (int)step2;

            crystal2Value = Random.Range(hFoliant.Crystal2AddAmountMin, currentStep2);
            if (IsAddCrystal != null)
            {
                IsAddCrystal.Invoke(crystal2Value);
            }
        }

        // This roll is independent of the first. A value in 0..99 below Forces2OrForces1 selects
        // the level 2 table, so for example 25 gives level 2 on rolls 0..24.
        int probability2 = Random.Range(0, 100);
        if (probability2 < hFoliant.Forces2OrForces1)
        {
            //Force Level 2

            //Разбираем данные
            string[] forces = hFoliant.Forces2[currentBlock].Split(';');
            // The level 2 pick goes to force2Value and the level 1 pick to forceValue. Both are
            // reported through IsAddForce.
            List<string> ids = new List<string>();
            List<string> chances2 = new List<string>();
            int maxAll = 0;
            List<int> allChances = new List<int>();
            for (int i = 0; i < forces.Length; i++)
            {
                string[] info = forces[i].Split('-');
                ids.Add(info[0]);
                chances2.Add(info[1]);
                maxAll += int.Parse(chances2[i]);
                allChances.Add(maxAll);
            }

            // Вычисляем какой самоцвет выдать
            int current = Random.Range(0, maxAll);
            for (int i = 0; i < allChances.Count; i++)
            {
                int ii = i + 1;
                if (ii <= allChances.Count)
                {
                    if (i == 0)
                    {
                        if ((current >= 0) && (current < allChances[i]))
                        {
                            force2Value = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                    else
                    {
                        int old = i - 1;
                        ii--;
                        if ((current >= allChances[old]) && (current < allChances[ii]))
                        {
                            force2Value = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                }
            }

            if (IsAddForce != null)
            {
                IsAddForce.Invoke(force2Value);
            }
        }
        else
        {
            //Force Level 1

            //Разбираем данные
            string[] forces = hFoliant.Forces1[currentBlock].Split(';');
            // Level 1 table for the block, parsed and searched the same way.
            List<string> ids = new List<string>();
            List<string> chances2 = new List<string>();
            int maxAll = 0;
            List<int> allChances = new List<int>();
            for (int i = 0; i < forces.Length; i++)
            {
                string[] info = forces[i].Split('-');
                ids.Add(info[0]);
                chances2.Add(info[1]);
                maxAll += int.Parse(chances2[i]);
                allChances.Add(maxAll);
            }

            // Вычисляем какой самоцвет выдать
            int current = Random.Range(0, maxAll);
            for (int i = 0; i < allChances.Count; i++)
            {
                int ii = i + 1;
                if (ii <= allChances.Count)
                {
                    if (i == 0)
                    {
                        if ((current >= 0) && (current < allChances[i]))
                        {
                            forceValue = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                    else
                    {
                        int old = i - 1;
                        ii--;
                        if ((current >= allChances[old]) && (current < allChances[ii]))
                        {
                            forceValue = (ItemType)int.Parse(ids[i]);
                            break;
                        }
                    }
                }
            }

            if (IsAddForce != null)
            {
                IsAddForce.Invoke(forceValue);
            }
        }

        // The multiplier comes after all other rolls, so it changes only the dust that is
        // reported.
        dustValue = dustValue * hFoliant.DustMultipliers[currentBlock];
        if (IsAddDust != null)
        {
            IsAddDust.Invoke((int)dustValue);
        }

        Debug.Log("Hight Foliant Add Dust: " 
            + dustValue + 
            " Add Crystals: " + crystalValue + 
            " Add Crystals2: " + crystal2Value + 
            " Add booster: " + boosterValue.ToString() + 
            " Add booster2: " + booster2Value.ToString() +
            " Add force1: " + forceValue.ToString() +
            " Add force2: " + force2Value.ToString());

        // All seven roll fields are reset, including the second booster and second force, which
        // only this tier sets.
        dustValue = 0;
        crystalValue = 0;
        crystal2Value = 0;
        boosterValue = ItemType.NONE;
        booster2Value = ItemType.NONE;
        forceValue = ItemType.NONE;
        force2Value = ItemType.NONE;
    }

    /// <summary>
    /// These context menu entries set the tier or the block from the inspector.
    /// </summary>
    [ContextMenu("Set low type")]
    public void SetLowType()
    {
        SetType(ItemType.LOW_FOLIANT);
    }
    
    
    [ContextMenu("Set middle type")]
    public void SetMiddleType()
    {
        SetType(ItemType.MIDDLE_FOLIANT);
    }

    [ContextMenu("Set hight type")]
    public void SetHightType()
    {
        SetType(ItemType.HIGHT_FOLIANT);
    }

    [ContextMenu("Set block 1")]
    public void TestSetBlock_1()
    {
        // The block entries set indices 0 and 1, so every per-block table needs entries at those
        // indices before opening.
        SetBlock(0);
    }

    [ContextMenu("Set block 2")]
    public void TestSetBlock_2()
    {
        SetBlock(1);
    }
}
