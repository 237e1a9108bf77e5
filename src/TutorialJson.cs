/*
 * Serializable record of one tutorial: its level and id, where it runs, what starts a map or shop
 * tutorial, its filling entries, a button delay, and fade durations for the panel, base, doll,
 * girl and text.
 */
using System.Collections.Generic;

[System.Serializable]
public class TutorialJson
{
    public int LevelId;
    public int TutorialID;
    public TutorialType TypeTutorial;
    public TutorialMapShopType MapShopType;
    
    public int NumberCompleteLevel;
    public int NumberCompleteBlock;
    public string NameCompleteMovie;
    
    public ItemType ShopActionType;

    public List<FillingTutorial> Filling = new List<FillingTutorial>();

    public float ShowButtonDelayMs;

    public float TimeToLoadPanel;
    public float TimeToLoadBase;
    public float TimeToLoadDoll;
    public float TimeToLoadGirl;
    public float TimeToLoadText;

    public float TimeToOffPanel;
    public float TimeToOffBase;
    public float TimeToOffDoll;
    public float TimeToOffGirl;
    public float TimeToOffText;
}
