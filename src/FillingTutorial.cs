/// <summary>
/// Data holder pairing a turn number with tooltip and dialog texts.
/// </summary>
public class FillingTutorial
{
    public int TurnNumber;
    public TextHelpJson[] Tooltips;
    public TextHelpJson[] Dialogs;
}
