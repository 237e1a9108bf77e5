namespace GameGeneral.Managers
{
    /// <summary>
    /// Interface languages; the value indexes MysteryMultiLiteral.Values.
    /// </summary>
    public enum MuiLanguage
    {
        ML_ENGLISH = 0,
        ML_RUSSIAN = 1
    }
}
